using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The IO cards of a device, one entry per card slot (null for an empty slot), with the keys
    /// of each card's processing object and of its buddy object.
    /// </summary>
    public class IOCardConfiguration : IIOCardConfiguration
    {
        private const string XML_ELEMENT = "IOCards";
        private const string XML_CARD = "Card";

        private List<KnownProcessingObjectTypes?> _types;
        private List<IVenueElementKey> _keys;
        private List<IVenueElementKey> _buddyKeys;

        public IOCardConfiguration(IEnumerable<KnownProcessingObjectTypes?> types)
        {
            _types = (types ?? Enumerable.Empty<KnownProcessingObjectTypes?>()).ToList();
            _keys = _types.Select(t => (IVenueElementKey)null).ToList();
            _buddyKeys = _types.Select(t => (IVenueElementKey)null).ToList();
        }

        public ReadOnlyCollection<KnownProcessingObjectTypes?> Types { get { return _types.AsReadOnly(); } }
        public ReadOnlyCollection<IVenueElementKey> Keys { get { return _keys.AsReadOnly(); } }
        public ReadOnlyCollection<IVenueElementKey> BuddyKeys { get { return _buddyKeys.AsReadOnly(); } }

        /// <summary>
        /// Gives every card new keys, as a new device's cards get.
        /// </summary>
        public void CreateKeysForCurrentDevice()
        {
            for (int i = 0; i < _types.Count; i++)
            {
                ShowKeysUniqueToThisIndex(i);
            }
        }

        /// <summary>
        /// Gives the card in the slot keys of its own (none for an empty slot).
        /// </summary>
        public void ShowKeysUniqueToThisIndex(int index)
        {
            bool hasCard = _types[index].HasValue;
            _keys[index] = hasCard ? VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.ObjectKey) : null;
            _buddyKeys[index] = hasCard ? VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.ObjectKey) : null;
        }

        public bool TypesAreEqual(IIOCardConfiguration otherConfiguration)
        {
            return otherConfiguration != null && Types.SequenceEqual(otherConfiguration.Types);
        }

        public XElement ToXml()
        {
            return new XElement(XML_ELEMENT, _types.Select((type, i) => new XElement(XML_CARD,
                new XAttribute("Type", type.HasValue ? type.Value.ToString() : string.Empty),
                new XAttribute("Key", _keys[i] == null ? string.Empty : _keys[i].ToXmlAttributeString()),
                new XAttribute("BuddyKey", _buddyKeys[i] == null ? string.Empty : _buddyKeys[i].ToXmlAttributeString()))));
        }

        public void FromXml(XElement r)
        {
            var cards = r.Elements(XML_CARD).ToList();
            _types = cards.Select(c => ParseType((string)c.Attribute("Type"))).ToList();
            _keys = cards.Select(c => ParseKey((string)c.Attribute("Key"))).ToList();
            _buddyKeys = cards.Select(c => ParseKey((string)c.Attribute("BuddyKey"))).ToList();
        }

        private static KnownProcessingObjectTypes? ParseType(string text)
        {
            KnownProcessingObjectTypes type;
            return Enum.TryParse(text, out type) ? type : (KnownProcessingObjectTypes?)null;
        }

        private static IVenueElementKey ParseKey(string text)
        {
            return string.IsNullOrEmpty(text) ? null : VenueElementKeyFactory.Instance.MakeKeyFromString(text, VenueElementKeyType.ObjectKey);
        }
    }

    /// <summary>
    /// The IO card settings of a device whose cards are as they were found, not chosen.
    /// </summary>
    public class NonConfigurableIOCardSettings : IDeviceIOCardSettings
    {
        public NonConfigurableIOCardSettings(IIOCardConfiguration cardConfiguration)
        {
            CardConfiguration = cardConfiguration;
        }

        public IIOCardConfiguration CardConfiguration { get; private set; }

        public string Name { get; set; }

        public bool Successful
        {
            get { return CardConfiguration != null; }
        }

        public bool LaunchDevice { get; set; }
    }
}
