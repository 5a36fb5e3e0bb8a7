/*
 * Pairs a rack-side bandpass with one amplifier output, passing device key, channel number and
 * linked channels through to the ChannelData it wraps. Each new instance gets a fresh GUID and a
 * polarity value. ToXml writes the index, circuit, type text, channel and GUID, plus the device
 * key and preset info when present. FromXml rebuilds the channel and bandpass from these and then
 * puts the saved GUID in place of the new one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A rack-side bandpass: one output channel of an amplifier, which a speaker bandpass is
    /// paired with.
    /// </summary>
    public class RackBandpass : Bandpass, IChannelData
    {
        public const string XmlTag = "RackBandpass";

        private readonly ChannelData _channel;

        public RackBandpass(IVenueItem parentContainer, int circuitId, int bandpassIndex, string type, ChannelData channel, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
            : base(parentContainer, type, bandpassAssociated, bandpassUnassociated)
        {
            CircuitId = circuitId;
            Index = bandpassIndex;
            _channel = channel;
            GuidId = Guid.NewGuid();
            // The polarity is looked up last, so circuit, index and channel are already set on
            // this bandpass when it is passed in.
            PolaritySv = GetPolaritySv(this);
        }

        public IVenueElementKey DeviceKey
        {
            get { return _channel.DeviceKey; }
        }

        public int ChannelNumber
        {
            get { return _channel.ChannelNumber; }
        }

        public bool HasLinkedChannels
        {
            get { return _channel.HasLinkedChannels; }
        }

        public List<int> LinkedChannels
        {
            get { return _channel.LinkedChannels; }
        }

        public override string ToString()
        {
            // The type is shown as its description text from the enum cache rather than the raw
            // enum name.
            return _enumDescrCache.EnumToString<BandpassChannelTypes>(Type);
        }

        public XElement ToXml()
        {
            // Type is saved as description text, and FromXml passes that same text back to the
            // constructor as the type, so both must use one form.
            var element = new XElement(XmlTag,
                new XAttribute("Id", Index),
                new XAttribute("CircuitId", CircuitId),
                new XAttribute("Type", _enumDescrCache.EnumToString<BandpassChannelTypes>(Type)),
                new XAttribute("Channel", ChannelNumber),
                new XAttribute("Guid", GuidId));
            if (DeviceKey != null)
            {
                element.Add(new XElement("DeviceKey", DeviceKey.ToXml()));
            }
            if (PresetInfo != null)
            {
                element.Add(PresetInfo.ToXml());
            }
            return element;
        }

        public static RackBandpass FromXml(XElement element, IVenueItem parentContainer, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            // A null element or one with another tag gives null instead of throwing.
            if (element == null || element.Name.LocalName != XmlTag)
            {
                return null;
            }
            IVenueElementKey deviceKey = null;
            XElement keyElement = element.Element("DeviceKey");
            if (keyElement != null && keyElement.Elements().Any())
            {
                deviceKey = VenueElementKeyFactory.Instance.MakeKeyFromXml(keyElement.Elements().First());
            }
            // The Channel, CircuitId, Id, Type and Guid attributes are all required; a missing one
            // throws when its Value is read.
            var channel = new ChannelData(deviceKey, Convert.ToInt32(element.Attribute("Channel").Value, CultureInfo.InvariantCulture));
            var bandpass = new RackBandpass(parentContainer,
                Convert.ToInt32(element.Attribute("CircuitId").Value, CultureInfo.InvariantCulture),
                Convert.ToInt32(element.Attribute("Id").Value, CultureInfo.InvariantCulture),
                element.Attribute("Type").Value, channel, bandpassAssociated, bandpassUnassociated)
            {
                // The initializer runs after the constructor, replacing the freshly made GUID with
                // the saved one so the bandpass keeps its identity across a save and load.
                GuidId = new Guid(element.Attribute("Guid").Value)
            };
            XElement presetInfo = element.Element("PresetInfo");
            if (presetInfo != null)
            {
                // Preset info is optional here, matching ToXml, which writes it only when it is
                // set.
                bandpass.PresetInfo = PresetInfo.CreateFromXml(presetInfo);
            }
            return bandpass;
        }
    }
}
