using System;
using System.Data.SqlClient;
using System.IO;
using Foundation.Interfaces;
using AccessControl;
using Foundation;
using TELTANEX.VALRIBEX.Networking;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The SystemArchitect Engine holds the venue's nodes and provides functionality required by the SystemArchitect.
    /// </summary>
    class SAEngine
    {
        private DiscoveryManager _discoveryManager;
        private RootNodeCollection _venueNodes = new RootNodeCollection();

        #region NodeAddressChanged event

        public event LegacyNodeAddressChangedHandler LegacyNodeAddressChanged;
        public event NodeAddressChangedHandler NodeAddressChanged;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dm">DiscoveryManager that can communicate with QNetBrowseServer.</param>
        internal SAEngine(DiscoveryManager dm)
        {
            _discoveryManager = dm;
        }

        #endregion

        #region Eventing

        /// <summary>
        /// This method raises the LegacyNodeAddressChanged event.
        /// </summary>
        /// <param name="addressOld"></param>
        /// <param name="addressNew"></param>
        private void FireLegacyNodeAddressChanged(ushort addressOld, ushort addressNew)
        {
            // Every venue node still holding the old address is marked offline before listeners
            // hear of the change; SetNodeConnectionInactive looks the node up again by address, so
            // the loop only decides whether that lookup runs.
            foreach (Node node in _venueNodes.AllNodes)
            {
                if (node.Address == addressOld) SetNodeConnectionInactive(addressOld);
            }

            if (null != LegacyNodeAddressChanged)
            {
                LegacyNodeAddressChanged(addressOld, addressNew);
            }
        }

        /// <summary>
        /// This method raises the NodeAddressChanged event.
        /// </summary>
        /// <param name="addressOld"></param>
        /// <param name="addressNew"></param>
        internal void FireOnlineNodeAddressChanged(ushort addressOld, ushort addressNew)
        {
            if (null != GetNodeByAddress(addressNew))
            {
                // The new address already resolves to a node, so the change is reported by that
                // node's key; when no node owns the new address yet, only the address pair is
                // reported through the legacy event.
                FireNodeAddressChanged(GetNodeByAddress(addressNew).Key, addressOld, addressNew);
            }
            else
            {
                FireLegacyNodeAddressChanged(addressOld, addressNew);
            }
        }

        /// <summary>
        /// This method raises the NodeAddressChanged event.
        /// </summary>
        /// <param name="nodeKey"></param>
        /// <param name="addressOld"></param>
        /// <param name="addressNew"></param>
        internal void FireNodeAddressChanged(IVenueElementKey nodeKey, ushort addressOld, ushort addressNew)
        {
            // The key may not resolve to a node, for example when the item is a group or is
            // missing, and the legacy event then falls back to the addresses that were passed in.
            IVenueItem venueItem = GetByElementKey(nodeKey);

            INode changedNode = venueItem as INode;

            if (null != changedNode)
            {
                // The node's current address is used instead of addressNew, so listeners keeping
                // address maps get the value the node actually holds.
                ushort address = changedNode.Address;

                //Allows the AddressToAddressMap to be correct when a node has changed address.
                FireLegacyNodeAddressChanged(addressOld, address);

            }
            else
            {
                //Allows the AddressToAddressMap to be correct when a node is full on visible.
               FireLegacyNodeAddressChanged(addressOld, addressNew);

            }

            // NodeAddressChanged is raised only after the legacy event, so anything updated by the
            // legacy handlers is already consistent when key-based listeners run.
            if (null != NodeAddressChanged)
            {
                NodeAddressChanged(nodeKey);
            }
        }

        #endregion // Eventing

        #region VenueNodes property
        /// <summary>
        /// This property gets the collection of the root NodeCollections in the venue.
        /// </summary>
        internal NodeCollection VenueNodes
        {
            get { return _venueNodes; }
        }

        #endregion // VenueNodes property

        #region Methods

        /// <summary>
        /// This method finds the NodeCollection at the passed path.
        /// </summary>
        /// <param name="path">The NodeCollection path to find.</param>
        internal NodeCollection FindNodeCollectionByPath(string path)
        {
            return FindNodeCollectionByPath(_venueNodes, path);
        }

        /// <summary>
        /// This method finds the NodeCollection at the passed path.
        /// </summary>
        internal NodeCollection FindNodeCollectionByPath(NodeCollection nc, string path)
        {
            // Trailing backslashes are ignored on both sides, so "Venue\Group" and "Venue\Group\"
            // match the same collection.
            string trimmedColPath = nc.Path.TrimEnd('\\');
            if (trimmedColPath == path.TrimEnd('\\'))
            {
                return nc;
            }
            else
            {
                NodeCollection tempNodeCollection;
                // The search is depth first and returns the first match; only NodeCollection
                // children are visited, and null means no collection in the tree has that path.
                foreach (object o in nc.Collection)
                {
                    if (o is NodeCollection)
                    {
                        tempNodeCollection = FindNodeCollectionByPath((NodeCollection)o, path);
                        if (tempNodeCollection != null) return tempNodeCollection;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// This method returns the Node with the passed Address.
        /// </summary>
        /// <param name="nodeID">The Node address to search for.</param>
        internal Node GetNodeByAddress(ushort nodeID)
        {
            return NodeCollectionManager.Instance.GetNodeByAddress(nodeID);
        }

        /// <summary>
        /// This method checks to see if the passed address is available in the venue.
        /// </summary>
        internal bool IsHiQnetAddressAvailable(ushort address)
        {
            Node nodeWithAddress = GetNodeByAddress(address);

            if (nodeWithAddress != null)
            {
                // Address already in use.
                return false;
            }
            else
            {
                // HiQnet Address seems to be available.
                return true;
            }
        }

        /// <summary>
        /// This method checks with the DiscoveryManager to see if the device is
        /// in a locked state and if accessControl is enabled, if that user has a
        /// matching user password or not.
        /// </summary>
        /// <param name="nodeAddress">The Node address to search for.</param>
        internal bool IsDeviceLocked(ushort nodeAddress, bool loadingVenueView)
        {
            IDetectedNode detectedNode = _discoveryManager.GetOnlineNode(nodeAddress);

            if (null == detectedNode)
            {
                return false;
            }

            // A device with no admin password is never locked, whatever the access control state.
            if (MD5HashPassword.IsEmpty(detectedNode.AdminPassword))
            {
                return false;
            }

            // When access control is off there is no session user to compare against, so any
            // password-protected device counts as locked.
            if (!CheckPoint.IsAccessControlEnabled())
            {
                return true;
            }

            ISessionUser adminSessionUser = AccessControlManager.CurrentSession.AdminUser;

            TelnetLog.Assert(null != adminSessionUser);

            // A missing admin session user is treated as locked in release builds, where the
            // assert above does not stop execution.
            if (null == adminSessionUser)
            {
                return true;
            }

            // The device is unlocked only when the current admin's password hash matches the one
            // the device reports.
            if (adminSessionUser.UserPassword.CompareHash(detectedNode.AdminPassword))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// This method will locate a matching node and flag it as inactive.
        /// </summary>
        /// <param name="ConnectionNum">Node address.</param>
        internal void SetNodeConnectionInactive(ushort ConnectionNum)
        {
            Node destinationNode = GetNodeByAddress(ConnectionNum);

            if (destinationNode != null)
            {
                destinationNode.Online = false;
            }
        }

        /// <summary>
        /// This method adds the passed NodeCollection at the path passed
        /// </summary>
        /// <param name="nc">The NodeCollection to add.</param>
        /// <param name="parentPath">The path to add us at.</param>
        internal void AddNodeCollectionAtPath(INodeCollection nc, string parentPath)
        {
            NodeCollection parentCollection = FindNodeCollectionByPath(parentPath);
            // An unknown parent path is ignored without an error, and the collection is not added
            // anywhere.
            if (parentCollection != null) parentCollection.Add(nc);
        }

        /// <summary>
        /// The name is returned unchanged when nc is null or has no sibling group with that display
        /// name; otherwise numbers are appended, as in "Group", then "Group 1", "Group 2".
        /// excludeNC lets a group being renamed keep its own name. The comparison is case
        /// sensitive.
        /// </summary>
        internal static string FindUniqueNameForGroup(string nameRoot, NodeCollection nc, NodeCollection excludeNC)
        {
            bool increment = false;
            int incrementValue = 1;
            string groupName = nameRoot;

            if (nc != null)
            {
                // Each candidate name triggers a fresh scan of the whole collection, because
                // "Group 1" may itself already be taken.
                do
                {
                    increment = false;

                    foreach (IVenueItem item in nc.Collection)
                    {
                        if ((item is NodeCollection) && (item != excludeNC))
                        {
                            if (groupName == ((NodeCollection)item).DisplayName)
                            {
                                increment = true;
                                break;
                            }
                        }
                    }

                    if (increment)
                    {
                        // Suffixes are always built from nameRoot rather than the previous
                        // candidate, which avoids names like "Group 1 2".
                        groupName = nameRoot + " " + incrementValue++;
                    }
                } while (increment);
            }

            return groupName;
        }

        internal static string FindUniqueNameForGroup(string nameRoot, NodeCollection nc)
        {
            return FindUniqueNameForGroup(nameRoot, nc, null);
        }

        #endregion //Methods

        internal IVenueItem GetByElementKey(IVenueElementKey key)
        {
            return _venueNodes.GetByElementKey(key);
        }
    }
}
