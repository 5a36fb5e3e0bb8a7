/*
 * Adapts the shared NodeCollectionManager singleton to the IPMNodeCollectionManager and
 * speaker/amplifier-count interfaces, mostly by forwarding calls to it, its DiscoveryManager or
 * its Products catalogue. Removing an online node sends that node a set-attributes message that
 * blanks its zones, version words and RACMODE, then optionally a goodbye, and logs rather than
 * throws on failure. The venue counts classify each venue device by looking up its class name in
 * the product catalogue. The firmware check compares the node's reported version with the newest
 * bundle version for its class, except for London-type nodes, which the RALRAREX helper decides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using Storage.Models;
using System.Linq;


namespace Storage
{
    public class PMNodeCollectionManager : IPMNodeCollectionManager, IHaveSpeakerAndAmplifierCount
    {
        /// <summary>
        /// Anything that is not an OnlineNode, including null, falls through the as cast and
        /// nothing is sent.
        /// </summary>
        public void PMRemoveOnlineNodeFromContainer(object node, bool sendGoodbye = true)
        {
            var onlineNode = node as OnlineNode;
            if (onlineNode != null)
            {
                try
                {
                    // Zones and RACMODE are cleared with empty byte arrays and the three version
                    // words are set to zero, all in one set-attributes message to the node's own
                    // address.
                    var attribData = new ATTRIB_DATA[]
                    {
                        new ATTRIB_DATA(eNmAttributes.AoNmZones, eSvValueTypes.BYTE_ARRAY, new byte[0]),
                        new ATTRIB_DATA(eNmAttributes.AoNmVerMajor, eSvValueTypes.WORD, (ushort)0),
                        new ATTRIB_DATA(eNmAttributes.AoNmVerMinor, eSvValueTypes.WORD, (ushort)0),
                        new ATTRIB_DATA(eNmAttributes.AoNmVerBuild, eSvValueTypes.WORD, (ushort)0),
                        new ATTRIB_DATA(eNmAttributes.AoNmRACMODE, eSvValueTypes.BYTE_ARRAY, new byte[0]),
                    };

                    // The set-attributes message always goes out before the goodbye, and both use
                    // the same messaging instance and the same node address.
                    IIQMessaging messaging = NodeCollectionManager.Instance.DiscoveryManager.Messaging;
                    messaging.SendSetAttributes(attribData, new Utilities.IQNetAddress(onlineNode.NodeAddress));

                    // Send Goodbye if not overriden
                    if (sendGoodbye)
                    {
                        messaging.SendGoodbye(new Utilities.IQNetAddress(onlineNode.NodeAddress));
                    }
                }
                catch (Exception e)
                {
                    // The exception is swallowed here, so callers never see a send failure; if the
                    // set-attributes send throws, the goodbye is skipped too.
                    ExceptionTracker.Send(e);
                    EventLog.TeltaNexLog.Log(onlineNode.NodeAddress, EventLog.logType.Debug, EventLog.logCategory.Managed, EventLog.logPriority.Low, DateTime.Now, "RemoveOnlineNodeFromContainer", e.ToString());
                }
            }
        }

        public FirmwareStatus CheckFirmwareVersion(ushort nodeAddress)
        {
            return NodeCollectionManager.Instance.CheckFirmwareVersion(nodeAddress);
        }

        public ISynchronizeInvoke Synchronizer
        {
            get
            {
                return NodeCollectionManager.Synchronizer;
            }
        }

        public bool PMResetDPDAData(ushort nodeID)
        {
            return NodeCollectionManager.Instance.DiscoveryManager.ResetVenueData(nodeID);
        }

        public IGenericSpeaker GetGenericSpeakerFromProductName(string productName)
        {
            // Checking Contains first means an unknown product name yields null instead of
            // reaching the indexer.
            if (NodeCollectionManager.Instance.Products.Contains(productName))
            {
                IProductInfo prodInfo = NodeCollectionManager.Instance.Products[productName];
                return prodInfo.DeviceInfo.GenericSpeaker;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The result is typed as object but is always a List of PMRackModel. It is empty when the
        /// parent is not a NodeCollection, and only direct children of the collection are examined.
        /// </summary>
        public object GetAllPMRackModels(object parent)
        {
            List<PMRackModel> list = new List<PMRackModel>();
            NodeCollection container = parent as NodeCollection;
            if (container == null)
            {
                return list;
            }
            foreach (object node in container.Collection)
            {
                PMRackModel rack = node as PMRackModel;
                if (rack != null)
                {
                    list.Add(rack);
                }
            }
            return list;
        }

        public IProductInfo GetProdInfoFromClassName(string className)
        {
            return NodeCollectionManager.Instance.Products.GetProdInfoFromClassName(className);
        }

        public int VenueAmplifierCount
        {
            get
            {
                int count = 0;
                // With no manager instance the count is zero rather than an exception.
                if (NodeCollectionManager.Instance == null)
                    return count;

                // Iterate all venue devices and find all amplifiers
                foreach (var device in NodeCollectionManager.Instance.RootNodeCollection.AllVenueDevices)
                {
                    // Devices with blank class names, and class names the catalogue cannot
                    // resolve, are left out of the count.
                    if (!string.IsNullOrWhiteSpace(device.ClassName))
                    {
                        IProductInfo prodInfo = NodeCollectionManager.Instance.Products.FindProductClassName(device.ClassName);
                        // Only the SoundWeb category counts as an amplifier; for venue devices
                        // classed SoundWeb, GenericSpeaker and Beamforming this count is 1.
                        if (prodInfo != null && prodInfo.Category == DeviceCategory.SoundWeb)
                        {
                            ++count;
                        }
                    }
                }
                return count;
            }
        }

        public int VenueSpeakerCount
        {
            get
            {
                int count = 0;
                if (NodeCollectionManager.Instance == null)
                    return count;

                // Iterate all venue devices and find all speakers
                foreach (var device in NodeCollectionManager.Instance.RootNodeCollection.AllVenueDevices)
                {
                    if (!string.IsNullOrWhiteSpace(device.ClassName))
                    {
                        IProductInfo prodInfo = NodeCollectionManager.Instance.Products.FindProductClassName(device.ClassName);
                        if (prodInfo != null)
                        {
                            // Both GenericSpeaker and Beamforming count as speakers, so the same
                            // three devices give a speaker count of 2.
                            if (prodInfo.Category == DeviceCategory.GenericSpeaker || prodInfo.Category == DeviceCategory.Beamforming)
                            {
                                ++count;
                            }
                        }
                    }
                }
                return count;
            }
        }


        public bool IsFirmwareUpdateRequired(ushort nodeAddress)
        {
            var manager = NodeCollectionManager.Instance;
            var online = manager.DiscoveryManager.GetOnlineNode(nodeAddress);
            // Nodes that are not currently online never report that an update is needed.
            if (online == null)
                return false;

            var node = NodeCollectionManager.Instance.GetNodeByAddress(nodeAddress);
            var lc = node as ISoundwebLondonNode;

            // London-type nodes are decided solely by the RALRAREX helper when it exists; the
            // bundle comparison below is then skipped.
            if (lc != null && manager.RALRAREXFirmwareHelper != null)
            {
                if (manager.RALRAREXFirmwareHelper.NeedsFirmwareUpdate(online, lc))
                {
                    return true;
                }
                return false;
            }

            // Get bundles available in current firmware for the online deviceData
            var bundles = manager.FirmwareUpdateHelper.FindDevicesBundles(online.ClassName);
            // The versions array is sized by enumerating the bundles once, then filled by a second
            // pass over them.
            var versions = new string[bundles.Count()];
            var i = 0;
            foreach (var bundle in bundles)
            {
                versions[i++] = bundle.version;
            }

            // A class with no bundles in the current firmware never needs an update.
            if (i > 0)
            {
                // Find the newest deviceData in the versions listed, then 
                // find the newest of that and the current online deviceData
                var newest = manager.FirmwareUpdateHelper.FindNewestVersion(versions);
                var newestList = new string[] { newest, online.SoftwareVersion };
                // The newest bundle version is compared against the online version. With bundles
                // 1.2 and 1.5 and online 1.3, the newest of 1.5 and 1.3 is 1.5, which differs from
                // 1.3, so this returns true. With online 1.5, the newest equals the online
                // version, so it returns false.
                if (online.SoftwareVersion != manager.FirmwareUpdateHelper.FindNewestVersion(newestList))
                {
                    // It can be upgraded
                    return true;
                }
            }
            return false;
        }


    }
}
