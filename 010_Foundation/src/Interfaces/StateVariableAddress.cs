/*
 * Names a state variable by its object address and SV ID. It is written to and read from XML with
 * invariant-culture numbers. Equality and hashing agree with each other, and CompareTo adds an
 * ordering, so it can key dictionaries and sorted collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Where a state variable lives: the HiQnet address of its object and its SV ID. Two
    /// addresses are equal when both parts are; they sort by object address, then SV ID.
    /// </summary>
    public class StateVariableAddress : IComparable
    {
        private const string ELEMENT = "STATE_VARIABLE_ADDRESS";
        private const string OBJECT_ADDRESS = "OBJECT_ADDRESS";
        private const string SV_ID = "SV_ID";

        public StateVariableAddress(IQNetAddress objectAddress, ushort svid)
        {
            ObjectAddress = objectAddress;
            SVID = svid;
        }

        /// <summary>
        /// A missing child element throws NullReferenceException; an SV_ID that is not a number
        /// from 0 to 65535 throws from ushort.Parse.
        /// </summary>
        public StateVariableAddress(XElement element)
            : this(new IQNetAddress(element.Element(OBJECT_ADDRESS).Value),
                   ushort.Parse(element.Element(SV_ID).Value, CultureInfo.InvariantCulture))
        {
        }

        public IQNetAddress ObjectAddress { get; private set; }

        public ushort SVID { get; private set; }

        public XElement ToXml()
        {
            return new XElement(ELEMENT,
                new XElement(OBJECT_ADDRESS, ObjectAddress.ToString()),
                new XElement(SV_ID, SVID.ToString(CultureInfo.InvariantCulture)));
        }

        public override bool Equals(object obj)
        {
            var other = obj as StateVariableAddress;
            // The static Equals treats two null object addresses as equal.
            return other != null && SVID == other.SVID && Equals(ObjectAddress, other.ObjectAddress);
        }

        public int CompareTo(object obj)
        {
            var other = obj as StateVariableAddress;
            // Any address sorts after null or a non-StateVariableAddress.
            if (other == null) return 1;
            int result = Comparer<IQNetAddress>.Default.Compare(ObjectAddress, other.ObjectAddress);
            return result != 0 ? result : SVID.CompareTo(other.SVID);
        }

        public override int GetHashCode()
        {
            // SVID widens to int; with a null address and SVID 5 the hash is 0 ^ 5 = 5. Equal
            // addresses give equal hashes.
            return (ObjectAddress == null ? 0 : ObjectAddress.GetHashCode()) ^ SVID;
        }
    }
}
