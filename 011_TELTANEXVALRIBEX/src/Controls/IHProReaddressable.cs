namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using Foundation.Interfaces;
    using global::Utilities;

    /// <summary>
    /// A widget whose bindings can be moved to other devices or objects by an address map.
    /// </summary>
    public interface IHProReaddressable
    {
        bool IsLooseReaddressable();
        HashSet<IVenueElementKey> GetReaddressableDeviceKeys();
        HashSet<IVenueElementKey> GetReaddressableSubconfigKeys();
        void Readdress(Dictionary<IQNetAddress, IQNetAddress> addressMap);
        void Readdress(Dictionary<ushort, ushort> addressMap);
    }
}
