using Foundation.Interfaces;
using Utilities;

namespace Foundation
{
    /// <summary>
    /// Builds the labels the link explorer and menus show for devices, objects and state
    /// variables: the name, led by its owner's name and by its address where asked, e.g.
    /// "7.1.300 : Amp : Input".
    /// </summary>
    public static class HiQnetThingLabelBuilder
    {
        public static string GetLabel(INode node, bool includeAddress)
        {
            if (node == null) return string.Empty;
            return includeAddress
                ? HexOrDecimalAddressConverter.ConvertNodeAddress(node.GetNodeAddress(), false) + " : " + node.Name
                : node.Name;
        }

        /// <summary>
        /// An object (or link) led by the name of its device where includeNode is set.
        /// </summary>
        public static string GetLabel(IHiQnetObject hqObject, bool includeAddress, bool includeNode)
        {
            if (hqObject == null) return string.Empty;
            string label = hqObject.Name;
            if (includeNode && hqObject.INode != null) label = hqObject.INode.Name + " : " + label;
            return includeAddress && hqObject.IQAddress != null
                ? HexOrDecimalAddressConverter.ConvertObjectAddress(hqObject.IQAddress, false) + " : " + label
                : label;
        }

        /// <summary>
        /// A state variable led by its object's label (device and object names) where includeOwner
        /// is set.
        /// </summary>
        public static string GetLabel(IDeviceStateVariable stateVariable, bool includeAddress, bool includeOwner)
        {
            if (stateVariable == null) return string.Empty;
            string label = stateVariable.Name;
            var owner = stateVariable.Parent as IHiQnetObject;
            if (includeOwner && owner != null) label = GetLabel(owner, false, true) + " : " + label;
            var address = stateVariable.Address;
            return includeAddress && address != null && address.ObjectAddress != null
                ? HexOrDecimalAddressConverter.ConvertObjectAddress(address.ObjectAddress, false) + "." + HexOrDecimalAddressConverter.ConvertSVID(address.SVID) + " : " + label
                : label;
        }
    }
}
