/*
 * Central registry of the venue: a root node collection plus methods to insert, move and remove
 * devices, collections and simple items, look them up by element key or HiQnet address, and
 * allocate new node addresses. It also tracks matching between online nodes and venue devices,
 * counts devices, raises network state changes and checks firmware.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Foundation;

namespace Foundation.Interfaces
{
    public interface INodeAggregator
    {
        INodeCollection Root { get; }
        Boolean DoesAnyVenueBuildingExist { get; }

        /// <summary>
        /// parentKey and location default to null, so a device can be inserted without naming
        /// either.
        /// </summary>
        void InsertNode(IVenueDevice device, IVenueElementKey parentKey = null, Point? location = null);
        void RemoveNode(IVenueDevice device);
        void MoveNode(IVenueItem item, INodeCollection source, INodeCollection destination, Point location);
        int MatchedDeviceCount { get; }
        bool AreThereAnyMatchableDevices();
        bool AreAllWasMatchedDevicesIsMatched();

        void AddCollection(INodeCollection collection);
        void RemoveCollection(INodeCollection collection);

        void AddSimpleItem(IVenueItem item);
        void RemoveSimpleItem(IVenueItem item);

        UInt16 GetNewNodeAddress();
        int CollectionCount { get; }
        int VenueDeviceCount { get; }
        int OnlineDeviceCount { get; }
        List<INode> VenueNodes { get; }
        IVenueItem GetByElementKey(IVenueElementKey key);
        INode GetByHiQnetAddress(UInt16 address);
        INode GetNodeByKey(IVenueElementKey key);

        /// <summary>
        /// The Func receives a string and answers whether the node address may be reassigned, so
        /// the caller decides before any reassignment.
        /// </summary>
        bool AddMatchedDevice(UInt16 onlineNodeAddress, IAddressableDevice nodeToMatch, Func<String, bool> okToReassignNodeAddress);

        bool MatchDevice(UInt16 nodeAddress, Boolean match);
        bool IsMatched(UInt16 nodeAddress);
        bool IsMatched(IVenueElementKey key);
        UInt16 GetAddressFromKey(IVenueElementKey key);

        Boolean ChangeElementName(IVenueItem element, String newName);
        IDetectedNode GetDiscoveredNode(ushort nodeID);
        void SendSubscribeAllToVDs(INode node, IIQMessaging mess);
        void SendUnSubscribeAllToVDs(INode node, IIQMessaging mess);
        bool IsDeviceLocked(UInt16 nodeAddress);
        void RequestSyncForLoadXml(UInt16 nodeAddress);

        event NetworkStateChangedDelegate NetworkStateChanged;

        /// <summary>
        /// The out parameter returns a node ID along with the firmware status.
        /// </summary>
        FirmwareStatus CheckFirmware(out ushort nodeID);

        bool GetIsMatchedAddress(ushort ID);
        bool IsEquivalentClassName(string className1, string className2);
        bool PMUpdateVenueNodeAddress(ushort addressOld, ushort addressNew);
    }
}
