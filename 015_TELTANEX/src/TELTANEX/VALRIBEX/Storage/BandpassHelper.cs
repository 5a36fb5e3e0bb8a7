using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Foundation;
using Foundation.Interfaces;
using Caliburn.Micro;
using System.Linq;
using System.Xml.Linq;
namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// bp helper
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BandpassHelper
    {
        #region Xml tags

        /// <summary>
        /// Xml tags used for bandpass associations.
        /// </summary>
        public static class AssociationXmlTags
        {
            public const string BandpassAssociations = "BandpassAssociations";
            public const string Association = "Association";
            public const string RackId = "RackId";
            public const string RackCircuitId = "RackCircuitId";
            public const string RackBandpassIndex = "RackBandpassIndex";
            public const string ContainerId = "ContainerId";
            public const string ContainerCircuitId = "ContainerCircuitId";
            public const string ContainerBandpassIndex = "ContainerBandpassIndex";
        }

        /// <summary>
        /// Xml tags used for bandpasses.
        /// </summary>
        public static class XmlTags
        {
            public const string RackBandpass = "RackBandpass";
            public const string Bandpass = "SpeakerBandpass";
            public const string PoweredSpeakerBandpass = "PoweredSpeakerBandpass";
            public const string CircuitId = "CircuitId";
            public const string Type = "Type";
            public const string Guid = "Guid";
            public const string DeviceId = "DeviceId";
            public const string LinkedChannels = "LinkedChannels";
            public const string Channel = "Channel";
            public const string Id = "Id";
            public const string PresetInfo = "PresetInfo";
        }

        #endregion Xml tags

        #region Associate/Unassociate Speaker and Rack Bandpasses

        ///<summary>
        /// Tries to associate two bandpasses together.
        /// </summary>
        /// <param name="speakerBandpass">
        /// The speaker bandpass to Associate.
        /// </param>
        /// <param name="rackBandpass">
        /// The rack bandpass to associate.
        /// </param>
        /// <returns>
        /// True if successful, false otherwise.
        /// </returns>
        public static bool AssociateBandpasses(IBandpass speakerBandpass, IBandpass rackBandpass)
        {
            // type checks
            if (!(speakerBandpass is SpeakerBandpass) || !(rackBandpass is RackBandpass))
            {
                // The first argument must be the speaker band and the second the rack band;
                // swapping them always fails.
                return false;
            }

            // do the association, if possible
            if (!speakerBandpass.IsAssociated && BandpassTypesTests.IsCompatible(speakerBandpass.Type, rackBandpass.Type))
            {
                rackBandpass.AssociatedBandpass = speakerBandpass;
                speakerBandpass.AssociatedBandpass = rackBandpass;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears bandpass association.
        /// </summary>
        /// <param name="bandpass">
        /// The bandpass.
        /// </param>
        /// <param name="events">
        /// The events.
        /// </param>
        public static void ClearBandpassAssociation(IBandpass bandpass, IEventAggregator events = null)
        {
            bandpass.Unselect();
            // Clearing one side is assumed to be mirrored by the AssociatedBandpass setter.
            bandpass.AssociatedBandpass = null;
            // Marks the project as modified even when no association existed.
            Caretaker.Instance.SetIsDirtyManually();

            if (events != null)
            {
                events.Publish(
                    new Foundation.Events.PMAmplifyEvent { State = Foundation.Events.AmplificationState.Normal });
            }
        }

        #endregion // Associate/Unassociate Speaker and Rack Bandpasses

        #region Factory method

        /// <summary>
        /// From xml.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <param name="parentContainer">
        /// Parent.
        /// </param>
        /// <param name="bandpassAssociated">
        /// The bandpass Associated.
        /// </param>
        /// <param name="bandpassUnassociated">
        /// The bandpass Unassociated.
        /// </param>
        /// <returns>
        /// SpeakerBandpass from xml.
        /// </returns>
        public static SpeakerBandpass FromXml(
            XElement element,
            IVenueItem parentContainer,
            BandpassStateChangedDelegate bandpassAssociated, 
            BandpassStateChangedDelegate bandpassUnassociated)
        {
            // Order of the element names is as important
            // as the element name itslef.
            // 1. First call FromXml on the elements that will containt 
            //    PoweredSpeakerBandpass objects
            // 2. Then call FromXml on the elements that will contain
            //    lese derived types of SpeakerBandpass.
            //    In this case - SpeakerBandpass
            SpeakerBandpass bp = null;
            // Unknown element names, and a null element, return null.
            if (element != null)
            {
                if (element.Name.LocalName.Equals(XmlTags.Bandpass))
                {
                    // Tag names are compared exactly, so the order of these two checks does not
                    // change which branch is taken.
                    return SpeakerBandpass.FromXml(
                        element, parentContainer, bandpassAssociated, bandpassUnassociated);
                }
                else if (element.Name.LocalName.Equals(XmlTags.PoweredSpeakerBandpass))
                {
                    return PoweredSpeakerBandpass.PoweredSpeakerBandpassFromXml(
                        element, parentContainer, bandpassAssociated, bandpassUnassociated);
                }
            }

            return bp;
        }

        #endregion

        #region Association serialization and deserialization
        /// <summary>
        /// Seriliaze the association of Speaker Bandpass and Model Rack Bandpass 
        /// For Example: Model Bandpass is associated with AMP : Lowpass and LAP SPKR : Lowpass
        /// </summary>
        /// <param name="itemList">Speaker and Model Rack Item To Be Stored</param>
        /// <returns>Seriliaze xml element for storing association information of speaker Bandpass and Model Rack Bandpass</returns>
        public static XElement SerializeAssociations(List<IHaveICircuits> itemList)
        {
            var bandpassAssociations = new XElement(AssociationXmlTags.BandpassAssociations);
            foreach (var item in itemList)
            {
                foreach (var circuit in item.GetCircuits())
                {
                    // This is not the best structure for performance,
                    // but should be fine for up-front, one-time serialization
                    foreach (var bp in circuit.Bandpasses)
                    {
                        // Each association is reached from both of its bands, so it can be written
                        // twice. Loading tolerates this because bands that are already linked are
                        // skipped.
                        var association = SerializeAssociation(bp);
                        if (association != null)
                        {
                            bandpassAssociations.Add(association);
                        }
                    }
                }
            }

            return bandpassAssociations;
        }
        
        /// <summary>
        /// Serialize a single association between Speaker Bandpass and Model Rack Bandpass 
        /// For Example: if Model Bandpass is associated with AMP : Lowpass and LAP SPKR : Lowpass
        /// </summary>
        /// <param name="bandpass">Lowpass Bandpass of AMP or LAP SPKR</param>
        /// <returns>AMP : Lowpass bandpass and LAP SPKR :Lowpass bandpass Association </returns>
        private static XElement SerializeAssociation(IBandpass bandpass)
        {
            XElement retval = null;
            if (bandpass != null && bandpass.IsAssociated)
            {
                // Speaker bandpasses are 'keys'
                // Find the Rack Bandpass 
                RackBandpass rackbp = bandpass as RackBandpass;
                SpeakerBandpass speakerbp = bandpass as SpeakerBandpass;
                // Whichever side is given, find the partner so the element is always written rack
                // first and speaker second.
                if (rackbp != null)
                {
                    speakerbp = bandpass.AssociatedBandpass as SpeakerBandpass;   
                }
                else if (speakerbp != null)
                {
                    rackbp = bandpass.AssociatedBandpass as RackBandpass;
                }

                TelnetLog.Assert(
                    (speakerbp != null) || (rackbp != null));

                if ((speakerbp != null) && (rackbp != null))
                {
                    retval = new XElement(BandpassHelper.AssociationXmlTags.Association);
                    // Both parents must implement INodeCollectionId; otherwise the ID access
                    // throws.
                    INodeCollectionId rackContainer = (rackbp.ParentContainer as INodeCollectionId);
                    retval.SetAttributeValue(BandpassHelper.AssociationXmlTags.RackId, rackContainer.ID);
                    retval.SetAttributeValue(BandpassHelper.AssociationXmlTags.RackCircuitId, rackbp.CircuitId);
                    retval.SetAttributeValue(BandpassHelper.AssociationXmlTags.RackBandpassIndex, rackbp.Index);

                    INodeCollectionId spkrContainer = (speakerbp.ParentContainer as INodeCollectionId);
                    retval.SetAttributeValue(BandpassHelper.AssociationXmlTags.ContainerId, spkrContainer.ID);
                    retval.SetAttributeValue(BandpassHelper.AssociationXmlTags.ContainerCircuitId, speakerbp.CircuitId);
                    retval.SetAttributeValue(BandpassHelper.AssociationXmlTags.ContainerBandpassIndex, speakerbp.Index);
                }
            }

            return retval;
        }
        /// <summary>
        /// Deserialize passed association element into bandpass association
        /// An association consists of references between a rack bandpass 
        /// and a speaker bandpass
        /// </summary>
        /// <param name="element">Xml element to deserialize</param>
        public static void DeSerializeAndMakeAssociations(XElement element)
        {
            if ((element != null) && element.Name.LocalName.Equals(AssociationXmlTags.BandpassAssociations))
            {
                foreach (XElement associationElem in element.Elements(AssociationXmlTags.Association))
                {
                    DeSerializeAndMakeAssociation(associationElem);
                }
            }
        }

        /// <summary>
        /// Deserialize single association and reinstates BP relationship.
        /// </summary>
        /// <param name="element">Xml element to deserialize</param>
        private static void DeSerializeAndMakeAssociation(XElement element)
        {
            if (element != null && element.Name.LocalName.Equals(AssociationXmlTags.Association))
            {
                // Get the rack data from the xml.
                ushort rackKey = System.Convert.ToUInt16(element.Attribute(AssociationXmlTags.RackId).Value);
                int rackCircuitIndex = System.Convert.ToInt32(element.Attribute(AssociationXmlTags.RackCircuitId).Value);
                int rackBandpassIndex = System.Convert.ToInt32(element.Attribute(AssociationXmlTags.RackBandpassIndex).Value);

                // Get the speaker data from the xml.
                ushort speakerKey = System.Convert.ToUInt16(element.Attribute(AssociationXmlTags.ContainerId).Value);
                int speakerCircuitIndex = System.Convert.ToInt32(element.Attribute(AssociationXmlTags.ContainerCircuitId).Value);
                int speakerBandpassIndex = System.Convert.ToInt32(element.Attribute(AssociationXmlTags.ContainerBandpassIndex).Value);

                // Find the rack component
                IHaveICircuits rackContainer = NodeCollectionManager.Instance.FindContainerById(rackKey) as IHaveICircuits;
                TelnetLog.Assert(rackContainer != null);
                // The rack circuit id is cast to ushort, but the speaker id is passed as an int;
                // the call overloads may differ. A circuit that is not found throws.
                var rackBandpass = rackContainer.GetCircuitById((ushort)rackCircuitIndex).Bandpasses.Find(
                    (IBandpass bp) =>
                    {
                        return bp.Index == rackBandpassIndex;
                    }) as RackBandpass;

                // Find the speaker component
                IHaveICircuits speakerContainer = 
                    NodeCollectionManager.Instance.FindContainerById(speakerKey) as IHaveICircuits;
                TelnetLog.Assert(speakerContainer != null);
                var speakerBandpass = speakerContainer.GetCircuitById(speakerCircuitIndex).Bandpasses.Find(
                    (IBandpass bp) =>
                    {
                        return bp.Index == speakerBandpassIndex;
                    }) as SpeakerBandpass;

                // At this point
                TelnetLog.Assert((rackBandpass != null) && (speakerBandpass != null));
                // Make sure BPs are not already used before making association
                if (rackBandpass != null && rackBandpass.AssociatedBandpass == null 
                    && speakerBandpass != null && speakerBandpass.AssociatedBandpass == null)
                {
                    // Do the association
                    rackBandpass.AssociatedBandpass = speakerBandpass;
                    // Both back references are set, matching what AssociateBandpasses does. The
                    // type compatibility check is not repeated when loading.
                    speakerBandpass.AssociatedBandpass = rackBandpass;
                }

            }
        }        
        #endregion // parsing
    }
}
