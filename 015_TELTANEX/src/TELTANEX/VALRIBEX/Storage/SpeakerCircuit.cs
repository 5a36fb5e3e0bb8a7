/*
 * A speaker circuit holds one SpeakerBandpass per label, along with its speaker model and
 * amplifier side. The public constructor builds the bandpasses, using the powered subclass for
 * powered models. The protected constructor only sets the id and model, leaving FromXml to fill
 * the list from saved elements through BandpassHelper. ToXml writes the id, the model name and a
 * Bandpasses child holding each bandpass's XML in list order; AmplifierSide is not written.
 */
using System;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

using DeviceContainerType = global::Foundation.DeviceContainerType;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The circuit of one speaker model: its bandpasses (CircuitBase) and the amplifier side
    /// that drives it.
    /// </summary>
    public class SpeakerCircuit : CircuitBase<SpeakerBandpass>, ISpeakerCircuit
    {
        #region XML Tags

        /// <summary>
        /// ToXml and FromXml share these names, so renaming one stops previously saved circuits
        /// from loading.
        /// </summary>
        public static class XmlTags
        {
            public const string SpeakerCircuit = "SpeakerCircuit";
            public const string Id = "Id";
            public const string SpeakerModelName = "SpeakerModelName";
            public const string Bandpasses = "Bandpasses";
        }

        #endregion

        #region Constructors and dtor
        /// <summary>
        /// Bandpass index i is the label's position, so a two-label array gives indexes 0 and 1,
        /// all tagged with circuitId. An empty array gives a circuit with no bandpasses, and a null
        /// array throws.
        /// </summary>
        public SpeakerCircuit(IVenueItem parentContainer, int circuitId, SpeakerModel speaker, IVenueElementKey deviceKey, string[] bandpassLabels, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            //create speaker bandpasses
            for (int i = 0; i < bandpassLabels.Length; i++)
            {
                SpeakerBandpass bp;

                if (speaker.IsPowered)
                {
                    // The powered subclass also receives the device key and the speaker model.
                    bp = new PoweredSpeakerBandpass(deviceKey, speaker, parentContainer, circuitId, i, bandpassLabels[i], bandpassAssociated, bandpassUnassociated);
                }
                else
                {
                    bp = new SpeakerBandpass(parentContainer, circuitId, i, bandpassLabels[i], bandpassAssociated, bandpassUnassociated);
                }

                _bandpasses.Add(bp);
            }

            Id = circuitId;
            SpeakerModel = speaker;
        }

        /// <summary>
        /// Leaves _bandpasses empty for FromXml to fill, and AmplifierSide keeps its default value.
        /// </summary>
        protected SpeakerCircuit(int circuitId, string modelName)
        {
            Id = circuitId;
            SpeakerModel = new SpeakerModel(modelName);
        }
        #endregion

        #region Public members

        public SpeakerModel SpeakerModel
        {
            get;
            set;
        }

        public HouseOrientation AmplifierSide
        {
            get;
            set;
        }

        #region IXmlData Members
        public override XElement ToXml()
        {
            XElement circuitElement = new XElement(XmlTags.SpeakerCircuit);

            circuitElement.SetAttributeValue(XmlTags.Id, Id);
            // The model is stored as its ToString text, and FromXml passes that text back to the
            // SpeakerModel constructor.
            circuitElement.SetAttributeValue(XmlTags.SpeakerModelName, SpeakerModel.ToString());
            XElement bandpasses = new XElement(XmlTags.Bandpasses);

            circuitElement.Add(bandpasses);
            foreach (SpeakerBandpass sb in _bandpasses)
            {
                bandpasses.Add(sb.ToXml());
            }

            return circuitElement;
        }

        /// <summary>
        /// Returns null for a null or misnamed element. A missing Bandpasses child leaves
        /// bpassElement null, so the loop throws.
        /// </summary>
        public static SpeakerCircuit FromXml(XElement element, IVenueItem parentContainer, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            SpeakerCircuit circuit = null;

            if (element != null && element.Name.LocalName.Equals(XmlTags.SpeakerCircuit))
            {
                int id = Convert.ToInt32(element.Attribute(XmlTags.Id).Value);
                string modelName = element.Attribute(XmlTags.SpeakerModelName).Value;
                circuit = new SpeakerCircuit(id, modelName);

                XElement bpassElement = element.Element(XmlTags.Bandpasses);

                foreach (XElement bpElement in bpassElement.Elements())
                {
                    // Bandpasses are appended in document order, which restores the saved list
                    // order.
                    SpeakerBandpass bandpass = BandpassHelper.FromXml(bpElement, parentContainer, bandpassAssociated, bandpassUnassociated);

                    TelnetLog.Assert(bandpass != null);
                    circuit._bandpasses.Add(bandpass);
                }
            }

            return circuit;
        }
        #endregion
        #endregion
    }
}
