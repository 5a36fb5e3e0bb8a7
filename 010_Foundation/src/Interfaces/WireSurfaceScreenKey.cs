/*
 * Names one wire surface screen by a venue element key and a surface type. Equality and hashing
 * use both parts, while Keys exposes them separately for partial-key lookup. ToXml and FromXml
 * store the surface type as an attribute around the nested element key.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The key of a wire surface screen: the element that owns the surface and the surface type.
    /// Both are in Keys, so a partial key of the element alone finds all of its surfaces.
    /// </summary>
    public class WireSurfaceScreenKey : IWireSurfaceScreenKey, IMultiKey
    {
        private const string XML_ELEMENT = "WireSurfaceScreenKey";
        private const string XML_SURFACE_TYPE = "surfaceType";

        /// <summary>
        /// Audio is the surface type when none is given.
        /// </summary>
        public WireSurfaceScreenKey(IVenueElementKey key)
            : this(key, WireSurfaceType.Audio)
        {
        }

        public WireSurfaceScreenKey(IVenueElementKey key, WireSurfaceType surfaceType)
        {
            Key = key;
            SurfaceType = surfaceType;
        }

        public IVenueElementKey Key { get; private set; }

        public WireSurfaceType SurfaceType { get; private set; }

        public HashSet<object> Keys
        {
            // A new set on each call, holding the element key and the surface type.
            get { return new HashSet<object> { Key, SurfaceType }; }
        }

        public bool Equals(IWireSurfaceScreenKey other)
        {
            var key = other as WireSurfaceScreenKey;
            // Only another WireSurfaceScreenKey can match; element keys compare through their own
            // Equals, so VenueElementKeys match by id alone.
            return key != null && key.SurfaceType == SurfaceType && Equals(key.Key, Key);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IWireSurfaceScreenKey);
        }

        public override int GetHashCode()
        {
            // A null element key hashes as 0, leaving only the surface type.
            return (Key == null ? 0 : Key.GetHashCode()) ^ SurfaceType.GetHashCode();
        }

        public XElement ToXml()
        {
            return new XElement(XML_ELEMENT, new XAttribute(XML_SURFACE_TYPE, SurfaceType), Key.ToXml());
        }

        public void FromXml(XElement r)
        {
            SurfaceType = (WireSurfaceType)Enum.Parse(typeof(WireSurfaceType), r.Attribute(XML_SURFACE_TYPE).Value);
            // This child name is the one VenueElementKey.ToXml writes.
            Key = VenueElementKey.FromXml(r.Element("VenueElementKey"));
        }
    }
}
