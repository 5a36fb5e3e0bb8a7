/*
 * Bit flags that choose what an explorer shows and matches; IExplorer.Filter holds one combination
 * of them.
 */
using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Each member is a distinct power of two, bits 0 to 28, so members combine with |. For
    /// example, FilterObjects | Nodes is 0x5, and (filter &amp; Nodes) != 0 tests for one flag.
    /// </summary>
    [Flags]
    public enum ExplorerFilter
    {
        /// <summary>
        /// None is zero and means no flags are set; HasFlag(None) is true for every value.
        /// </summary>
        None = 0,
        FilterObjects = 0x1,
        DiscoveredDevice = 0x2,
        Nodes = 0x4,
        ShowMatched = 0x8,
        IsOffline = 0x10,
        FilterOfflineConfigurationFiles = 0x20,
        FilterOnConnectedStatus = 0x40,
        IsOnlineAndOffline = 0x80,
        IsVenueRootItem = 0x100,
        PresetModel = 0x200,
        IsNonVenueSoftware = 0x400,
        IsLinkRootItem = 0x800,
        Venue = 0x1000,
        ChildItems = 0x2000,
        Documents = 0x4000,
        CombinableRooms = 0x8000,
        DeviceInfo = 0x10000,
        DeviceLink = 0x20000,
        CompositingModel = 0x40000,
        WirableElements = 0x80000,
        StateVariable = 0x100000,
        SettableStateVariable = 0x200000,
        GettableStateVariable = 0x400000,
        SensorStateVariable = 0x800000,
        Matches = 0x1000000,
        Racks = 0x2000000,
        DeviceDiscovered = 0x4000000,
        Apparatus = 0x8000000,
        OnlineExplorer = 0x10000000,
    }
}
