using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

using DeviceContainerType = global::Foundation.DeviceContainerType;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Holds the bandpasses of one speaker circuit, in construction order, and links each to
    /// another bandpass of the same type. Position in the list is the bandpass index used by
    /// GetBandpass, Associate(int, ...) and IndexOf.
    /// </summary>
    public class SpeakerCircuit : ISpeakerCircuit
    {
        #region XML Tags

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
        /// Builds one bandpass per label, using the label's position as its index. An empty label
        /// array gives a circuit with no bandpasses. Powered models get PoweredSpeakerBandpass,
        /// which also receives the device key and the speaker model.
        /// </summary>
        public SpeakerCircuit(IVenueItem parentContainer, int circuitId, SpeakerModel speaker, IVenueElementKey deviceKey, string[] bandpassLabels, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            //create speaker bandpasses
            for (int i = 0; i < bandpassLabels.Length; i++)
            {
                SpeakerBandpass bp;

                if (speaker.IsPowered)
                {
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
        /// Used only by FromXml. It creates no bandpasses, because FromXml adds them as it reads
        /// the saved elements.
        /// </summary>
        protected SpeakerCircuit(int circuitId, string modelName)
        {
            Id = circuitId;
            SpeakerModel = new SpeakerModel(modelName);
        }
        #endregion

        #region Public members

        #region Properties
        #region ICircuitContainer Members
        public List<IBandpass> Bandpasses
        {
            // Returns a new list on every call, so adding to or removing from the result does not
            // change the circuit.
            get { return _bandpasses.ConvertAll(bp => (IBandpass)bp); }
        }

        public event CircuitStateChangedDelegate CircuitChanged
        {
            add { _circuitChanged += value; }
            remove { _circuitChanged -= value; }
        }

        public int Id { get; set; }

        public bool HasAssociatedBandpass
        {
            get { return _bandpasses.Any(bp => bp.IsAssociated); }
        }

        public bool HasUnassociatedBandpass
        {
            get { return _bandpasses.Any(bandpass => !bandpass.IsAssociated); }
        }
        #endregion

        public SpeakerModel SpeakerModel
        {
            get;
            set;
        }

        public int NumberOfBandpasses
        {
            get { return _bandpasses.Count; }
        }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion

        #region Methods

        #region ICircuitContainer Members
        /// <summary>
        /// Builds a fresh list in bandpass order, so the first entry of a given type is always the
        /// one with the lowest index.
        /// </summary>
        public List<IBandpass> UnassociatedBandpasses
        {
            get
            {
                List<IBandpass> ret = new List<IBandpass>();

                foreach (IBandpass bp in _bandpasses)
                {
                    if (!bp.IsAssociated)
                    {
                        ret.Add(bp);
                    }
                }

                return ret;
            }
        }

        public HouseOrientation AmplifierSide
        {
            get;
            set;
        }

        /// <summary>
        ///     Associate the bandpass
        /// </summary>
        /// <param name="bandpass">Bandpass to associate with one of the speaker's bandpasses</param>
        /// <returns>IBandpass that was associated, else null</returns>
        public IBandpass Associate(IBandpass bandpass)
        {
            // find a compatible bandpass that is not already associated
            IBandpass availableBandpass = GetUnassociatedBandpass(bandpass.Type);

            if (availableBandpass != null)
            {
                availableBandpass.AssociatedBandpass = bandpass;
                return availableBandpass;
            }

            return null;
        }

        /// <summary>
        ///     Associate the bandpass at the given index with the given bandpass
        /// </summary>
        /// <param name="index">Index to associate bandpass at</param>
        /// <param name="bandpass">Bandpass to associate with speaker's bandpass</param>
        /// <returns>IBandpass that was associated, else null</returns>
        public IBandpass Associate(int index, IBandpass bandpass)
        {
            IBandpass availableBandpass = GetBandpass(index);

            if (availableBandpass != null && !availableBandpass.IsAssociated && availableBandpass.Type == bandpass.Type)
            {
                availableBandpass.AssociatedBandpass = bandpass;
                return availableBandpass;
            }

            return null;
        }

        /// <summary>
        ///     Associate the bandpass with the given bandpass
        /// </summary>
        /// <param name="bandpass">Bandpass to be associated (must belong to speaker)</param>
        /// <param name="assocBandpass">Bandpass to be associated with speaker's bandpass</param>
        /// <returns>True if bandpass can be associated with the speaker bandpass</returns>
        public bool Associate(IBandpass bandpass, IBandpass assocBandpass)
        {
            if (ContainsBandpass(bandpass) && bandpass.Type == assocBandpass.Type)
            {
                bandpass.AssociatedBandpass = assocBandpass;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Determin if the bandpass belongs to the speaker
        /// </summary>
        /// <param name="bandpass">Bandpass that may belong to the speaker</param>
        /// <returns>True if it belongs to the speaker, else false</returns>
        public bool ContainsBandpass(IBandpass bandpass)
        {
            // The list check works through SpeakerBandpass.Equals, which compares references. A
            // different bandpass of the same type is therefore not counted as contained.
            return bandpass is SpeakerBandpass && _bandpasses.Contains((SpeakerBandpass)bandpass);
        }

        /// <summary>
        ///     Get the speaker's bandpass at the given index
        /// </summary>
        /// <param name="bandpassIndex">Index to retrieved speaker bandpass</param>
        /// <returns>A speaker bandpass if the index is within the speaker's range, else null</returns>
        public IBandpass GetBandpass(int bandpassIndex)
        {
            if (bandpassIndex >= 0 && bandpassIndex < _bandpasses.Count)
            {
                return _bandpasses[bandpassIndex];
            }

            return null;
        }

        /// <summary>
        ///     Get the first bandpass matching the given bandpass type
        /// </summary>
        /// <param name="type">Bandpass type to match</param>
        /// <returns>First bandpass matching type if it exists, else null</returns>
        public IBandpass GetUnassociatedBandpass(BandpassChannelTypes type)
        {
            return UnassociatedBandpasses.FirstOrDefault(bp => bp.Type == type);
        }

        /// <summary>
        ///     Determines if the given bandpass is being used
        /// </summary>
        /// <param name="bandpass">Bandpass to check for association</param>
        /// <returns>True is the bandpass is associated, else false</returns>
        public bool HasAssociation(IBandpass bandpass)
        {
            // A null bandpass counts as not associated.
            return bandpass != null ? bandpass.IsAssociated : false;
        }

        /// <summary>
        ///     Determines whether or not there is a bandpass of the given type that is not associated
        /// </summary>
        /// <param name="type">Bandpass type to determine if it can be used</param>
        /// <returns>True if there's an unused bandpass of the given type, else false</returns>
        public bool HasUnassociatedType(BandpassChannelTypes type)
        {
            return GetUnassociatedBandpass(type) != null;
        }

        /// <summary>
        ///     Makes all speaker bandpasses refer to no device
        /// </summary>
        public void RemoveAllAssociations()
        {
            // Clears every link, including bandpasses that were already free.
            _bandpasses.ForEach(delegate(SpeakerBandpass bandpass) { bandpass.AssociatedBandpass = null; });
        }

        /// <summary>
        ///     Remove the bandpass at the given index if it exists
        /// </summary>
        /// <param name="index">Index to remove the bandpass at</param>
        public void RemoveAssociation(int index)
        {
            IBandpass bandpass = GetBandpass(index);

            if (bandpass != null)
            {
                bandpass.AssociatedBandpass = null;
            }
        }

        /// <summary>
        ///     Mark this speaker as selected
        /// </summary>
        public void Select()
        {
            IsSelected = true;

            if (_circuitChanged != null)
            {
                _circuitChanged(this);
            }
        }

        /// <summary>
        ///     Mark this speaker as unselected
        /// </summary>
        public void Unselect()
        {
            IsSelected = false;

            if (_circuitChanged != null)
            {
                _circuitChanged(this);
            }
        }

        public override string ToString()
        {
            return "Circuit " + Id;
        }

        public int IndexOf(IBandpass bandpass)
        {
            // The cast throws for any IBandpass that is not a SpeakerBandpass. A foreign
            // SpeakerBandpass gives -1, because matching is by reference.
            return _bandpasses.ToList().IndexOf((SpeakerBandpass)bandpass);
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IXmlData Members
        /// <summary>
        /// Writes the Id and model name as attributes and the bandpasses as children of one
        /// Bandpasses element, in list order. FromXml reads this same layout back.
        /// </summary>
        public XElement ToXml()
        {
            XElement circuitElement = new XElement(XmlTags.SpeakerCircuit);

            circuitElement.SetAttributeValue(XmlTags.Id, Id);
            // FromXml passes this string to the SpeakerModel constructor, so the model's ToString
            // must give back a name that rebuilds it.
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
        /// Returns null when the element is missing or has a different name. If the Id,
        /// SpeakerModelName or Bandpasses parts are absent, the calls on them throw instead.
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
                    // Bandpasses are added in file order, so their list positions depend on the
                    // order they were saved in.
                    SpeakerBandpass bandpass = BandpassHelper.FromXml(bpElement, parentContainer, bandpassAssociated, bandpassUnassociated);

                    TelnetLog.Assert(bandpass != null);
                    circuit._bandpasses.Add(bandpass);
                }
            }

            return circuit;
        }
        #endregion
        #endregion
        #endregion
        #endregion

        #region Private members

        #region Events
        private event CircuitStateChangedDelegate _circuitChanged;
        #endregion

        private readonly List<SpeakerBandpass> _bandpasses = new List<SpeakerBandpass>();
        #endregion

        public void Dispose()
        {
            // Goes through the converted copy from Bandpasses, so disposing does not change the
            // list while it is being looped over.
            foreach (SpeakerBandpass bp in Bandpasses)
            {
                bp.Dispose();
            }
        }
    }
}
