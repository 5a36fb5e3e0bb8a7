/*
 * Models a bandpass that carries its own amplifier channel, and saves and restores it as XML. The
 * constructor derives the channel from the bandpass index. ToXml adds the channel, the
 * linked-channel list and the device key to the base element. PoweredSpeakerBandpassFromXml reads
 * these back, letting a stored channel replace the derived one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A bandpass of a powered speaker: the amplifier sits in the speaker, so the bandpass is
    /// itself the amplifier channel that drives it (channel number = bandpass index + 1 of the
    /// speaker device), with the channels of daisy-chained speakers linked to it.
    /// </summary>
    public class PoweredSpeakerBandpass : SpeakerBandpass, IChannelData
    {
        /// <summary>
        /// LinkedChannels hands out this same list, so anything a caller adds changes what
        /// HasLinkedChannels and ToXml report.
        /// </summary>
        private readonly List<int> _linkedChannels = new List<int>();

        public PoweredSpeakerBandpass(IVenueElementKey deviceKey, SpeakerModel speaker, IVenueItem parentContainer, int circuitId, int bandpassIndex, string type, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
            : base(parentContainer, circuitId, bandpassIndex, type, bandpassAssociated, bandpassUnassociated)
        {
            DeviceKey = deviceKey;
            Speaker = speaker;
            // Bandpass index 0 gives channel 1.
            ChannelNumber = bandpassIndex + 1;
        }

        public IVenueElementKey DeviceKey { get; private set; }

        /// <summary>
        /// The speaker model; null for a bandpass read from a venue file.
        /// </summary>
        public SpeakerModel Speaker { get; private set; }

        public int ChannelNumber { get; private set; }

        public bool HasLinkedChannels
        {
            get { return _linkedChannels.Count > 0; }
        }

        public List<int> LinkedChannels
        {
            get { return _linkedChannels; }
        }

        public override XElement ToXml()
        {
            XElement bandpass = base.ToXml();
            bandpass.Name = BandpassHelper.XmlTags.PoweredSpeakerBandpass;
            bandpass.SetAttributeValue(BandpassHelper.XmlTags.Channel, ChannelNumber);
            // Written in invariant culture: links to 3 and 4 give "3,4". No links give an empty
            // string, which the reader skips because empty entries are removed.
            bandpass.SetAttributeValue(BandpassHelper.XmlTags.LinkedChannels, string.Join(",", _linkedChannels.Select(c => c.ToString(CultureInfo.InvariantCulture))));
            // Without a device key no DeviceId element is written, and reading such an element
            // back leaves DeviceKey null.
            if (DeviceKey != null)
            {
                bandpass.Add(new XElement(BandpassHelper.XmlTags.DeviceId, DeviceKey.ToXml()));
            }
            return bandpass;
        }

        /// <summary>
        /// Reads what ToXml writes; null for another element.
        /// </summary>
        public static PoweredSpeakerBandpass PoweredSpeakerBandpassFromXml(XElement element, IVenueItem parentContainer, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            if (element == null || element.Name.LocalName != BandpassHelper.XmlTags.PoweredSpeakerBandpass)
            {
                return null;
            }
            IVenueElementKey deviceKey = null;
            XElement keyElement = element.Element(BandpassHelper.XmlTags.DeviceId);
            // Only the first child of DeviceId is turned into the key.
            if (keyElement != null && keyElement.Elements().Any())
            {
                deviceKey = VenueElementKeyFactory.Instance.MakeKeyFromXml(keyElement.Elements().First());
            }
            // CircuitId, Id, Type and Guid must be present: a missing one makes .Value throw
            // NullReferenceException, and a malformed number or guid throws FormatException.
            // Speaker is always null on this path.
            var bandpass = new PoweredSpeakerBandpass(deviceKey, null, parentContainer,
                Convert.ToInt32(element.Attribute(BandpassHelper.XmlTags.CircuitId).Value, CultureInfo.InvariantCulture),
                Convert.ToInt32(element.Attribute(BandpassHelper.XmlTags.Id).Value, CultureInfo.InvariantCulture),
                element.Attribute(BandpassHelper.XmlTags.Type).Value, bandpassAssociated, bandpassUnassociated)
            {
                GuidId = new Guid(element.Attribute(BandpassHelper.XmlTags.Guid).Value)
            };
            // Optional; without it the channel stays at index + 1 from the constructor.
            XAttribute channel = element.Attribute(BandpassHelper.XmlTags.Channel);
            if (channel != null)
            {
                bandpass.ChannelNumber = Convert.ToInt32(channel.Value, CultureInfo.InvariantCulture);
            }
            XAttribute linked = element.Attribute(BandpassHelper.XmlTags.LinkedChannels);
            if (linked != null)
            {
                // "3,,4" gives 3 and 4; an entry that is not an integer throws FormatException.
                bandpass._linkedChannels.AddRange(linked.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(c => Convert.ToInt32(c, CultureInfo.InvariantCulture)));
            }
            // Read only when the child element exists; otherwise PresetInfo is left as
            // construction set it.
            XElement presetInfo = element.Element(BandpassHelper.XmlTags.PresetInfo);
            if (presetInfo != null)
            {
                bandpass.PresetInfo = PresetInfo.CreateFromXml(presetInfo);
            }
            return bandpass;
        }
    }
}
