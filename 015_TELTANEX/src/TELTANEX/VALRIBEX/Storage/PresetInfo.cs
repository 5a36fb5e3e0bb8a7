/*
 * Records which preset went to one amplifier channel and saves it to XML and reads it back. ToXml
 * writes the name, channel and limiter maximum as attributes. It also nests the node key's own XML
 * under a NodeKey child. CreateFromXml reads back the same shape, so the two methods must change
 * together.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Which preset was sent to which amplifier channel for a bandpass; saved with the bandpass.
    /// </summary>
    public class PresetInfo
    {
        public PresetInfo(IVenueElementKey nodeKey, int channel, string name)
        {
            NodeKey = nodeKey;
            Channel = channel;
            Name = name;
        }

        public IVenueElementKey NodeKey { get; private set; }

        public int Channel { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Highest limiter value the preset allows on this channel.
        /// </summary>
        public double MaxLimiterValue { get; set; }

        /// <summary>
        /// Diagnostic text shown for the bandpass.
        /// </summary>
        public string Text
        {
            // Channel is stored zero-based but shown one-based: channel 0 with name "Sub" reads
            // "Sub (channel 1)".
            get { return string.Format(CultureInfo.CurrentCulture, "{0} (channel {1})", Name, Channel + 1); }
        }

        public XElement ToXml()
        {
            // The limiter maximum is written with the invariant culture so that 2.5 stays "2.5"
            // under comma-decimal cultures, matching the invariant parse on load. A null Name is
            // saved as "" and so reads back as an empty string.
            var element = new XElement("PresetInfo",
                new XAttribute("Name", Name ?? string.Empty),
                new XAttribute("Channel", Channel),
                new XAttribute("MaxLimiterValue", MaxLimiterValue.ToString(CultureInfo.InvariantCulture)));
            if (NodeKey != null)
            {
                element.Add(new XElement("NodeKey", NodeKey.ToXml()));
            }
            return element;
        }

        public static PresetInfo CreateFromXml(XElement element)
        {
            IVenueElementKey nodeKey = null;
            XElement keyElement = element.Element("NodeKey");
            // A NodeKey element with no children counts as no key, and the key stays null. Only
            // the first child is turned into a key.
            if (keyElement != null && keyElement.Elements().Any())
            {
                nodeKey = VenueElementKeyFactory.Instance.MakeKeyFromXml(keyElement.Elements().First());
            }
            // The Channel and Name attributes must both be present; if either is missing, reading
            // its Value throws.
            var info = new PresetInfo(nodeKey, Convert.ToInt32(element.Attribute("Channel").Value, CultureInfo.InvariantCulture), element.Attribute("Name").Value);
            XAttribute max = element.Attribute("MaxLimiterValue");
            // When MaxLimiterValue is absent, it keeps its default of 0.
            if (max != null)
            {
                info.MaxLimiterValue = double.Parse(max.Value, CultureInfo.InvariantCulture);
            }
            return info;
        }
    }
}
