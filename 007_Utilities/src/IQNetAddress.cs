using System;
using System.Globalization;

namespace Utilities
{
    /// <summary>
    /// Address of an object on the device network: the node (device), the virtual device within it
    /// and the object (24 bits). Written as "node.vd.obj".
    /// </summary>
    public class IQNetAddress : IComparable<IQNetAddress>, IComparable
    {
        public ushort node;
        public byte vd;
        public uint Obj;

        public IQNetAddress()
        {
        }

        public IQNetAddress(ushort node)
            : this(node, 0, 0)
        {
        }

        /// <summary>
        /// The virtual device in the top byte of vdAndObject, the object in the lower three.
        /// </summary>
        public IQNetAddress(ushort node, uint vdAndObject)
            : this(node, (byte)(vdAndObject >> 24), vdAndObject & 0xFFFFFF)
        {
        }

        public IQNetAddress(ushort node, byte vd, uint obj)
        {
            this.node = node;
            this.vd = vd;
            Obj = obj;
        }

        public IQNetAddress(IQNetAddress other)
            : this(other.node, other.vd, other.Obj)
        {
        }

        /// <summary>
        /// Reads the text ToString writes.
        /// </summary>
        public IQNetAddress(string text)
        {
            var parts = text.Split('.');
            if (parts.Length != 3)
            {
                throw new FormatException("Not an address: " + text);
            }
            node = ushort.Parse(parts[0], CultureInfo.InvariantCulture);
            vd = byte.Parse(parts[1], CultureInfo.InvariantCulture);
            Obj = uint.Parse(parts[2], CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", node, vd, Obj);
        }

        public override bool Equals(object obj)
        {
            var other = obj as IQNetAddress;
            return other != null && other.GetType() == GetType() && other.node == node && other.vd == vd && other.Obj == Obj;
        }

        public override int GetHashCode()
        {
            return (node << 16) ^ (vd << 24) ^ (int)Obj;
        }

        public int CompareTo(IQNetAddress other)
        {
            if (other == null)
            {
                return 1;
            }
            int result = node.CompareTo(other.node);
            if (result == 0)
            {
                result = vd.CompareTo(other.vd);
            }
            return result != 0 ? result : Obj.CompareTo(other.Obj);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as IQNetAddress);
        }
    }

    /// <summary>
    /// Identity of a panel (form): the address of the device or virtual device it shows, or for
    /// panels of the venue itself node 0 with the kind of panel in vd.
    /// </summary>
    public class FormId : IQNetAddress
    {
        public FormId(ushort node, byte vd, uint obj)
            : base(node, vd, obj)
        {
        }

        public bool IsEmpty
        {
            get { return node == 0 && vd == 0 && Obj == 0; }
        }

        public static bool IsValid(string text)
        {
            FormId id;
            return TryParse(text, out id);
        }

        public static FormId FromString(string text)
        {
            FormId id;
            if (!TryParse(text, out id))
            {
                throw new FormatException("Not a form id: " + text);
            }
            return id;
        }

        private static bool TryParse(string text, out FormId id)
        {
            id = null;
            var parts = (text ?? string.Empty).Split('.');
            ushort node;
            byte vd;
            uint obj;
            if (parts.Length == 3
                && ushort.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out node)
                && byte.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out vd)
                && uint.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out obj))
            {
                id = new FormId(node, vd, obj);
            }
            return id != null;
        }
    }
}
