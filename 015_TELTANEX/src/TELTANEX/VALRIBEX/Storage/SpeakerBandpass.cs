/*
 * Represents one bandpass of a speaker circuit, identified by its index in the circuit, the
 * circuit id and a Guid. The == and != operators compare only Type, but Equals compares
 * references, so two distinct bandpasses of the same type are == yet not Equals. ToXml and FromXml
 * round-trip the index, circuit id, type, Guid and optional preset info.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class SpeakerBandpass : Bandpass
    {
        /// <summary>
        /// Every new instance gets a fresh Guid, which FromXml then overwrites with the saved one.
        /// </summary>
        public SpeakerBandpass(IVenueItem parentContainer, int circuitId, int bandpassIndex, string type, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
         : base(parentContainer, type, bandpassAssociated, bandpassUnassociated)
        {
            Index = bandpassIndex;
            CircuitId = circuitId;
            GuidId = Guid.NewGuid();
        }

        /// <summary>
        /// Skips base.Dispose when Disposed is already set.
        /// </summary>
        public override void Dispose()
        {
            if (Disposed) return;

            base.Dispose();
        }

        public string Name { get { return Type.ToString(); } }

        /// <summary>
        /// A null channel leaves PolaritySv unchanged.
        /// </summary>
        public void SubscribeStateVariableEvents(IChannelData c)
        {
            if (c != null)
            {
                PolaritySv = GetPolaritySv(c);
            }
        }

        /// <summary>
        /// Same reference, including both null, gives true; exactly one null gives false; otherwise
        /// only Type decides.
        /// </summary>
        public static bool operator ==(SpeakerBandpass b1, SpeakerBandpass b2)
        {
            if (ReferenceEquals(b1, b2))
                return true;
            if ((object)b1 == null || (object)b2 == null)
                return false;
            else
                return b1.Type == b2.Type;
        }
        public static bool operator !=(SpeakerBandpass b1, SpeakerBandpass b2)
        {
            if (ReferenceEquals(b1, b2))
                return false;
            if ((object)b1 == null || (object)b2 == null)
                return true;
            else
                return b1.Type != b2.Type;
        }
        /// <summary>
        /// The copy carries this bandpass's own GuidId.
        /// </summary>
        public BandpassCopy Copy()
        {
            return Copy(GuidId);
        }
        /// <summary>
        /// Unlike ==, two bandpasses of the same type are equal here only when they are the same
        /// object.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            return _enumDescrCache.EnumToString<BandpassChannelTypes>(Type);
        }
        [Browsable(false)]
        public Guid ParentGuid { get; set; }

        public virtual XElement ToXml()
        {
            XElement bandpass = new XElement("SpeakerBandpass");

            bandpass.SetAttributeValue("Id", Index);
            bandpass.SetAttributeValue("CircuitId", CircuitId);
            bandpass.SetAttributeValue("Type", Type);
            bandpass.SetAttributeValue("Guid", GuidId);

            if (PresetInfo != null)
            {
                bandpass.Add(PresetInfo.ToXml());
            }

            return bandpass;
        }

        /// <summary>
        /// Returns null for a missing or misnamed element. A missing attribute throws on .Value,
        /// and non-numeric ids or malformed Guid text throw FormatException. The saved Guid
        /// replaces the one the constructor generated.
        /// </summary>
        public static SpeakerBandpass FromXml(XElement element, IVenueItem parentContainer, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            if (element == null || !element.Name.LocalName.Equals("SpeakerBandpass"))
                return null;

            int id = Convert.ToInt32(element.Attribute("Id").Value);
            int circuitId = Convert.ToInt32(element.Attribute("CircuitId").Value);
            string type = element.Attribute("Type").Value;
            Guid parentGuid = new Guid(element.Attribute("Guid").Value);
            var bandpass = new SpeakerBandpass(parentContainer, circuitId, id, type, bandpassAssociated, bandpassUnassociated)
            {
                GuidId = parentGuid
            };

            var xPresetInfo = element.Element("PresetInfo");

            if (xPresetInfo != null)
            {
                bandpass.PresetInfo = PresetInfo.CreateFromXml(xPresetInfo);
            }

            return bandpass;
        }
    }
}
