using System;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Identifies one element of the venue; two keys with the same id are equal.
    /// </summary>
    public interface IVenueElementKey : IComparable<IVenueElementKey>, IEquatable<IVenueElementKey>
    {
        XElement ToXml();
        string ToXmlAttributeString();
    }
}
