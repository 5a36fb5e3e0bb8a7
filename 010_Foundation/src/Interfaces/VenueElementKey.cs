using System;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A venue element key: an id string with the kind of element it names. Equality and hashing
    /// go by the id alone, so a key read back from a file equals the one that was saved.
    /// </summary>
    public class VenueElementKey : IVenueElementKey
    {
        private const string XML_ELEMENT = "VenueElementKey";
        private const string XML_TYPE = "type";
        private const string XML_ID = "id";

        private readonly string _id;

        public VenueElementKey(string id, VenueElementKeyType type)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            _id = id;
            KeyType = type;
        }

        public VenueElementKeyType KeyType { get; private set; }

        public XElement ToXml()
        {
            return new XElement(XML_ELEMENT, new XAttribute(XML_TYPE, KeyType), new XAttribute(XML_ID, _id));
        }

        public string ToXmlAttributeString()
        {
            return _id;
        }

        public static VenueElementKey FromXml(XElement xml)
        {
            var id = xml.Attribute(XML_ID);
            if (id == null)
            {
                throw new FormatException("Venue element key without an id: " + xml);
            }
            VenueElementKeyType type;
            var typeAttribute = xml.Attribute(XML_TYPE);
            if (typeAttribute == null || !Enum.TryParse(typeAttribute.Value, out type))
            {
                type = VenueElementKeyType.NULL_KEY;
            }
            return Make(id.Value, type);
        }

        /// <summary>
        /// A collection's key is a VenueCollectionKey, so that it can be told from a device's.
        /// </summary>
        internal static VenueElementKey Make(string id, VenueElementKeyType type)
        {
            return type == VenueElementKeyType.CollectionKey ? new VenueCollectionKey(id) : new VenueElementKey(id, type);
        }

        public override bool Equals(object obj)
        {
            var other = obj as VenueElementKey;
            return other != null && other._id == _id;
        }

        public bool Equals(IVenueElementKey other)
        {
            return Equals((object)other);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        /// <summary>
        /// Keys sort by their id.
        /// </summary>
        public int CompareTo(IVenueElementKey other)
        {
            return other == null ? 1 : string.CompareOrdinal(_id, other.ToXmlAttributeString());
        }

        public override string ToString()
        {
            return KeyType + ":" + _id;
        }
    }

    /// <summary>
    /// Makes venue element keys and preset keys: new ones get a fresh GUID.
    /// </summary>
    public class VenueElementKeyFactory : IVenueElementKeyFactory, IRalrarexPresetKeyFactory
    {
        private static readonly VenueElementKeyFactory _instance = new VenueElementKeyFactory();

        public static VenueElementKeyFactory Instance
        {
            get { return _instance; }
        }

        public IVenueElementKey MakeNewKey(VenueElementKeyType type)
        {
            return VenueElementKey.Make(Guid.NewGuid().ToString(), type);
        }

        public IVenueElementKey MakeKeyFromString(string keyString, VenueElementKeyType type = VenueElementKeyType.NULL_KEY)
        {
            return VenueElementKey.Make(keyString, type);
        }

        public IVenueElementKey MakeKeyFromXml(XElement xml)
        {
            return VenueElementKey.FromXml(xml);
        }

        IRalrarexPresetKey IRalrarexPresetKeyFactory.MakeKeyFromXml(XElement xml)
        {
            return new RalrarexPresetKey(VenueElementKey.FromXml(xml).ToXmlAttributeString());
        }

        IRalrarexPresetKey IRalrarexPresetKeyFactory.MakeKeyFromString(string stringToParse)
        {
            return new RalrarexPresetKey(stringToParse);
        }

        IRalrarexPresetKey IRalrarexPresetKeyFactory.MakeNewKey()
        {
            return new RalrarexPresetKey(Guid.NewGuid().ToString());
        }
    }
}
