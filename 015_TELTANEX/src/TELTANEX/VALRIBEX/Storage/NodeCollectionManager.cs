/*
 * Keeps the single in-memory venue model in step with network discovery. The model is a tree of
 * node collections owned by the engine, plus a flat key-to-device table. Construction wires the
 * discovery manager, engine and sync facade into static fields. Startup creates messaging and, if
 * preferences allow, StartNetwork takes a machine-wide mutex and subscribes to discovery events.
 * Discovery callbacks are moved onto the synchronizer's thread, looked up by address, and turned
 * into matched, online and conflict state plus this class's events. Matching and readdressing run
 * as undoable commands through Caretaker, and adding or removing devices keeps the flat table, the
 * tree and per-node handlers together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml;
using AccessControl;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage.Exceptions;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{

    /// <summary>
    /// This is the class that holds and maintains all of the open venue files
    /// and the nodes contained therein.
    /// Note that TheApp holds a parameter that points to the Root node of THIS class.
    /// </summary>
    public class NodeCollectionManager : INodeAggregator, INodeEvents, IProductFactory, INetworkInitializer, IQueryDeviceInfo, IHaveDefaultState, IDependency
    {
        #region Private data fields.

        /// <summary>
        /// The engine that handles all of the searching and routing of addresses.
        /// </summary>
        private static SAEngine _engine;

        /// <summary>
        /// Holds all the available DLL products.
        /// </summary>
        private static ProductInfoCollection _products;

        /// <summary>
        /// Static, so it is shared by every path in this class. It is created in the constructor,
        /// and Startup sets it to null when messaging and router creation fails. Shutdown and
        /// GetDiscoveredNode check it for null before use.
        /// </summary>
        private static DiscoveryManager _discoveryManager;
        /// <summary>
        /// The singleton reference. The private constructor sets it, and DestroyInstance clears it.
        /// DiscoveryManager_NodeOffline returns at once when it is null, so late callbacks after
        /// teardown do nothing.
        /// </summary>
        private static NodeCollectionManager _Instance;
        /// <summary>
        /// Window handle taken from the constructor arguments. StartNetwork passes it to
        /// StartNetworkTrace when the tracing preference is on.
        /// </summary>
        private readonly IntPtr _parentHWnd;
        private readonly INetworkPreferences _networkPrefs;
        private DateTime _lastConflictingDevices = DateTime.MinValue;

        /// <summary>
        /// Queue of per-address sync requests over the engine's root collection. CheckDeviceState
        /// sets its Suspended flag around popups, and its OtherPopupNeeded bits record prompts that
        /// had to be deferred. Shutdown and Dispose both shut it down.
        /// </summary>
        private readonly ISyncItemCollection _syncRequestor;
        /// <summary>
        /// One-shot timer. CheckFirmwareVersionTick unhooks, disposes and nulls it after a single
        /// completed pass.
        /// </summary>
        private System.Windows.Forms.Timer _checkFirmwareVersion;
        /// <summary>
        /// Detected nodes whose firmware check is deferred. Setting LoadingXML to false runs
        /// CheckDiscoveredNodeFW on each of them and then empties the list.
        /// </summary>
        private readonly List<IDetectedNode> _delayProcessingList = new List<IDetectedNode>();
        /// <summary>
        /// Backs IsMessageBoxUp and IsModalDialogUp. While it is true, CheckDeviceState records
        /// pending prompts as bits instead of showing them, HandleUnmatchedDevices skips its
        /// dialog, and CheckFirmwareVersionTick postpones its pass.
        /// </summary>
        private bool _isMessageBoxUp;
        /// <summary>
        /// Remembers, per address, whether the flash and reboot prompts were already shown.
        /// CheckDeviceState therefore asks each device at most once per prompt kind.
        /// </summary>
        private readonly UserMessageTracker _messageTracker;
        /// <summary>
        /// Gate for the flash prompt. CheckFirmwareVersionTick sets it to true before its loop.
        /// CheckDeviceState sets it to false when the user declines, which suppresses later flash
        /// prompts and ends that loop early.
        /// </summary>
        private bool m_fAskToLaunchFirmwareUpdate;
        /// <summary>
        /// While true, GetNewNodeAddress skips allocation and returns XMLLoadedAddress unchanged.
        /// </summary>
        private bool m_LoadingXML;
        /// <summary>
        /// Used when _LoadingXML is true
        /// </summary>
        public ushort XMLLoadedAddress;

        /// <summary>
        /// Lifetime issue, until xml loading tied to NodeCollectionManager.
        /// </summary>
        public bool FileRecentlyOpened = false;
        /// <summary>
        /// Placed here to support quick import utility
        /// </summary>
        public bool OverrideSync = false;
        /// <summary>
        /// Firmware helper that CheckFirmwareVersion uses for londonNode devices. The constructor
        /// also hands it to the bundle helper.
        /// </summary>
        private readonly IFirmware _RALRAREXFirmwareHelper;
        /// <summary>
        /// Source of firmware bundles per class name and of newest-version comparisons in
        /// CheckFirmwareVersion.
        /// </summary>
        private readonly IFirmwareUpdateBundle _firmwareBundleHelper;
        /// <summary>
        /// Changed only through the private Status setter, which raises StatusChanged only on a
        /// real change.
        /// </summary>
        private Status _status = Status.Ready;
        /// <summary>
        /// Holds the pairing of a detected node and a venue device chosen in AddMatchedDevice.
        /// AddMatchedDevice clears the map before adding, so it holds at most one pair at a time.
        /// DiscoveryManager_NodeOffline consults it to start the server restart timer.
        /// </summary>
        private Dictionary<IDetectedNode, IAddressableDevice> _onlineAndOfflineNodesUnMatched = new Dictionary<IDetectedNode, IAddressableDevice>();
        #endregion

        #region Private constructors.

        /// <summary>
        /// Leaves the engine, discovery manager and helpers unset. The CreateInstance path uses the
        /// argument overload instead.
        /// </summary>
        private NodeCollectionManager()
        {
        }

        /// <summary>
        /// Order matters here. The discovery manager is built first because the engine takes it,
        /// and the engine must exist before the sync facade reads its root collection. This
        /// instance becomes the IQueryDeviceInfo fallback when the arguments supply none.
        /// </summary>
        private NodeCollectionManager(NodeAggregatorArgs ctor)
        {
            _discoveryManager = new DiscoveryManager(ctor.networkPrefs, ctor.queryDeviceInfo == null ? this : ctor.queryDeviceInfo);
            _engine = new SAEngine(_discoveryManager);
            _parentHWnd = ctor.parentHWnd;
            _simpleApp = ctor.simpleApp;
            _synchronizer = ctor.synchronizeInvoke;
            _app = ctor.simpleApp as IApplication;
            _products = ctor.products;
            _networkPrefs = ctor.networkPrefs;
            _messageTracker = new UserMessageTracker();
            // The sync facade works on the same root collection that RootNodeCollection returns,
            // so sync items and the venue tree describe one model.
            _syncRequestor = new SyncItemCollectionFacade(_engine.VenueNodes, GoOffline, ctor.syncPrefs);
            _RALRAREXFirmwareHelper = ctor.BLUFirmwareHelper;
            _firmwareBundleHelper = ctor.FirmwareBundleHelper;
            // Links the firmware helper into the bundle helper so both share the same package
            // source.
            _firmwareBundleHelper.RalrarexFWUPDT = _RALRAREXFirmwareHelper;
            // Asserts that no instance exists yet, then stores itself. CreateInstance then assigns
            // the same reference again.
            TelnetLog.Assert(_Instance == null);
            _Instance = this;

            // Subscribes the class's own logger, so every start and stop of networking is logged.
            // Dispose clears NetworkStateChanging, which removes this handler too.
            NetworkStateChanging += NodeCollectionManager_NetworkStateChanging;
        }

        /// <summary>
        /// Writes one informational log entry naming the upcoming direction, start or stop.
        /// </summary>
        private void NodeCollectionManager_NetworkStateChanging(bool isStartingNetwork)
        {
            TeltaNexLog.Log(0, logType.INFORMATION, logCategory.SYSTEM, logPriority.LOW, DateTime.Now, "NetworkStateChanging", "Networking is about to " + ((isStartingNetwork) ? "start." : "stop."));
        }
        #endregion
        #region The Singleton Constructors and Destructors.

        /// <summary>
        /// Only the first call constructs anything. Later calls are ignored along with their
        /// arguments until DestroyInstance runs.
        /// </summary>
        public static void CreateInstance(NodeAggregatorArgs ctor)
        {
            if (_Instance == null) {
                _Instance = new NodeCollectionManager(ctor);
            }
        }

        /// <summary>
        /// Disposes and forgets the singleton. Static fields such as _engine, _discoveryManager and
        /// _products are not reset here; Dispose clears only the application and synchronizer
        /// references.
        /// </summary>
        public static void DestroyInstance()
        {
            if (_Instance != null) {
                _Instance.Dispose();
                _Instance = null;
            }
        }

        /// <summary>
        /// Null before CreateInstance and after DestroyInstance. The undo command classes below
        /// call it when they execute.
        /// </summary>
        public static NodeCollectionManager Instance {
            get {
                return (_Instance);
            }
        }

        #endregion

        #region One time initialization and tear-down for networking

        /// <summary>
        /// This method initializes the network services, initializes the router and the messaging objects.
        /// It doesn't assign delegates or start up messaging or routing as this is only done on demand.
        /// </summary>
        /// <param name="firstAppRunning"></param>
        /// <returns>boolean, true on success</returns>
        public bool Startup(bool firstAppRunning)
        {
            // Returns false in two cases: messaging and router creation fails, which also nulls
            // the discovery manager, or an exception escapes. Networking starts only when the
            // go-online preference is set and firstAppRunning is true. Firmware package loading
            // starts only on the paths that reach the end.
            bool startupSuccess = true;

            try {
                // The static synchronizer is passed so discovery work can be marshalled to the
                // same thread this class uses for its events.
                if (!_discoveryManager.CreateJustMessagingAndRouter(Synchronizer)) {
                    _discoveryManager = null;
                    startupSuccess = false;
                    return startupSuccess;
                }
                if (_networkPrefs.GoOnlineCheckedInfo) {
                    if (firstAppRunning) {
                        StartNetwork();
                    }
                }
            } catch (Exception ex) {
                // Any exception is reported, logged and turned into false. On this path the
                // firmware package threads are not started.
                ExceptionTracker.Send(ex);

                TeltaNexLog.Log(0, logType.ERROR, logCategory.SYSTEM, logPriority.HIGH, DateTime.Now, "Startup", ex.Message);

                var dlg = new Dialog<Answer>(DialogType.Message, "Networking Error", "Error starting up the network. Networking will not be available.\nInitNetworkPreferences threw exception, see Event Log.",
                                                                                                                new[] { Answer.OK });
                return false;
            }
            // Reached on success whether or not networking was started, so package loading does
            // not depend on going online.
            StartFWUPDBundleThreads();
            return startupSuccess;
        }

        /// <summary>
        /// Starts the package loads of both firmware helpers.
        /// </summary>
        private void StartFWUPDBundleThreads()
        {
            _RALRAREXFirmwareHelper.ThreadLoadPackages(false);
            _firmwareBundleHelper.ThreadLoadPackages();
        }

        /// <summary>
        /// Lets callers start the same package loads without going through Startup.
        /// </summary>
        public void LoadSimStartFWUPDBundleThreads()
        {
            StartFWUPDBundleThreads();
        }

        /// <summary>
        /// If networking is running, StopNetwork supplies the result and also releases the mutex
        /// and unmatches nodes. Otherwise only router and messaging are cleaned up and the result
        /// stays true. The sync facade is shut down in both cases.
        /// </summary>
        public bool Shutdown()
        {
            var result = true;
            if (_discoveryManager != null) {
                if (_discoveryManager.NetworkingStarted) {
                    result = StopNetwork();
                } else {
                    _discoveryManager.CleanupRouterAndMessaging();
                }
            }
            _syncRequestor.Shutdown();
            return result;
        }
        #endregion
        #region Public Methods (alphabetical ordering please)

        #region Clean up for Dispose

        /// <summary>
        /// Runs the teardown steps in order: stop sync, clear the shared command history, delete
        /// temporary files, then drop static references. After _synchronizer is null, raise helpers
        /// that check for null call handlers directly on the calling thread. Discovery event
        /// subscriptions made by AssignDelegates are not removed here.
        /// </summary>
        public void Dispose()
        {
            if (_syncRequestor != null) {
                _syncRequestor.Shutdown();
            }
            // The command classes in this file call the static Instance, which DestroyInstance
            // sets to null right after Dispose.
            Caretaker.Instance.Clear();
            RemoveTemporaryFiles();

            _app = null;
            _simpleApp = null;
            _synchronizer = null;
            // Removes every NetworkStateChanging subscriber, including the constructor's logging
            // handler.
            NetworkStateChanging = null;
            if (_onlineAndOfflineNodesUnMatched.Any()) {
                // Online Nodes & Offline nodes unmatched list still have items.
                _onlineAndOfflineNodesUnMatched.Clear();
            }
        }

        /// <summary>
        /// Remove all of the temporary files created to support common screens and tools.
        /// </summary>
        void RemoveTemporaryFiles()
        {
            /*
                * NOTE: Do not remove any other files than those that are intended to be temporary.
                * These files match the pattern used elsewhere in this system for these temp files.
                */
            try {
                // Only top-level files in the common application data folder that match this fixed
                // pattern are considered.
                string pattern = "ADLER_TEMP_*.xml";

                var filesInDirPattern = Directory.GetFiles(Application.CommonAppDataPath, pattern, SearchOption.TopDirectoryOnly);

                //Prepend system clipboard check has been added to exclude the files present in the clipboard to ensure, 'such' temporary 'valid' files do not get deleted from the file system  
                var listOfFilesForDeletion = filesInDirPattern.Except(FileHelper.RetrieveTempFilesFromClipboard()).ToArray();

                if (listOfFilesForDeletion.Length > 0) {
                    // Deletion runs in order; an exception on one file ends the loop, so the
                    // remaining files stay on disk.
                    foreach (var file in listOfFilesForDeletion) {
                        File.Delete(file);
                    }
                }
            } catch (Exception ex) {
                // Failures are reported and logged but never thrown, so disposal continues.
                ExceptionTracker.Send(ex);

                string s = string.Format("Removing temporary files failed: {0}", ex);
                TelnetLog.Fail(s);
            }
        }

        #endregion
        #region accessors
        /// <summary>
        /// An associative array with the index being the Venue ID of passive and active devices, which
        /// allows for a very fast lookup of any device given the ID. VenueID is done like this so that the
        /// ID of a passive node (BLU-8, etc) can be offset in the table by, say, +1000 to avoid address
        /// conflicts with nodes.
        /// </summary>
        public Dictionary<IVenueElementKey, IVenueDevice> FlatNodes {
            // Returns the live dictionary, not a copy. AddNodeNoEvent, RemoveNode, Delete(Node)
            // and ClearRootNodeCollection keep it consistent with the collection tree.
            get {
                return _flatNodes;
            }
        }
        /// <summary>
        /// Holds venue devices only, keyed by element key. Collections are not stored here;
        /// GetByElementKey finds them through Root.
        /// </summary>
        private readonly Dictionary<IVenueElementKey, IVenueDevice> _flatNodes = new Dictionary<IVenueElementKey, IVenueDevice>();

        /// <summary>
        /// The count of all devices
        /// </summary>
        public int VenueDeviceCount {
            // In the IsPerformanceManager case every entry counts. Otherwise one entry is
            // subtracted for the application itself: six entries report five.
            get {
                if (ApplicationState.IsPerformanceManager) {
                    return  this._flatNodes.Count;
                }
                //subtract 1 for to exclude the application from the count
                return this.FlatNodes.Count - 1;
            }
        }

        /// <summary>
        /// The count of physical nodes (not passives and not VVs)
        /// </summary>
        public int VenueNodeCount {
            // Scans the whole flat table on every call and counts only INode entries, so passive
            // devices are excluded.
            get {
                var nodeCount = 0;
                foreach (IVenueDevice item in this.FlatNodes.Values) {
                    if (item is INode) {
                        nodeCount++;
                    }
                }
                return nodeCount;
            }
        }

        /// <summary>
        /// Can be null after a failed Startup. Callers such as GetDisplayIPAddress and
        /// GetDiscoveredNode test for that.
        /// </summary>
        public DiscoveryManager DiscoveryManager {
            get {
                return _discoveryManager;
            }
        }

        /// <summary>
        /// Same value as IsMessageBoxUp. Callers set that flag while their dialog is open so this
        /// class holds back its own prompts.
        /// </summary>
        public bool IsModalDialogUp {
            get {
                return this.IsMessageBoxUp;
            }
        }


        public bool IsMessageBoxUp {
            get {
                return _isMessageBoxUp;
            }
            set {
                _isMessageBoxUp = value;
            }
        }

        /// <summary>
        /// Optional hook for opening the firmware update and networking windows. CheckDeviceState
        /// checks it for null before using it.
        /// </summary>
        public ILaunchNetworkingWindows LaunchNWWindows { get; set; }

        #endregion
        #region Building up the venue view by the lists of Nodes, NodeCollections, and Passives.

        /// <summary>
            /// Returns the root node collection which contains all NodeCollections (Sessions) and Nodes (sorted by Name)
            /// </summary>
        public INodeCollection Root {
            // Same object as RootNodeCollection, exposed through the interface type.
            get {
                return RootNodeCollection;
            }
        }
        /// <summary>
        /// Returns the root node collection which contains all NodeCollections (Sessions) and Nodes (sorted by Name)
        /// </summary>
        public NodeCollection RootNodeCollection {
            get {
                // The live root collection owned by the engine; this class never replaces it.
                return _engine.VenueNodes;
            }
        }
        /// <summary>
        /// Returns a list of all the IHiqnetEthernetAVB objects
        /// that are contained in RALRAREX devices that are already matched up with real HiQnet devices.
        /// </summary>
        public List<TELTANEX.VALRIBEX.Storage.Interfaces.IEthernetAVB> AvbNodeList {
            // The foreach casts each root item to Node, so the root enumeration must yield only
            // Node instances. Any node with a non-null EthernetAVB is collected; matched state is
            // not checked.
            get {
                var avbNodes = new List<TELTANEX.VALRIBEX.Storage.Interfaces.IEthernetAVB>();

                foreach (Node node in this.RootNodeCollection) {
                    if (node.EthernetAVB != null) { avbNodes.Add(node.EthernetAVB); }
                }
                return (avbNodes);
            }
        }

        /// <summary>
        /// Returns a list of all the product addresses that are contained in
        /// NodeCollections and Nodes.
        /// </summary>
        public List<ushort> AddressList {
            // Builds a new list on each call. Only IAddressableDevice items are included, and
            // repeated addresses stay in the list.
            get {
                List<ushort> addrList = new List<ushort>();

                foreach (IVenueItem item in this.RootNodeCollection) {
                    IAddressableDevice nodeAddress = item as IAddressableDevice;
                    if (nodeAddress != null) { addrList.Add(nodeAddress.Address); }
                }
                return (addrList);
            }
        }

        /// <summary>
        /// Returns the list of Product Data objects obtained from XML during startup.
        /// </summary>
        public ProductInfoCollection Products {
            // Set from the constructor arguments, or replaced later through ProductSet.
            get {
                return _products;
            }
        }

        /// <summary>
        /// Set the ProductInfoCollection: a factory for a particular application can substitute a factory-specific ProductInfoCollection.
        /// </summary>
        public static ProductInfoCollection ProductSet {
            // Replaces the static product table used by CreateProduct, IsEquivalentClassName and
            // address allocation. The constructor overwrites it with the argument value, so a set
            // made before CreateInstance is lost.
            set {
                _products = value;
            }
        }
        #endregion

        #region Misc other methods

        /// <summary>
        /// Get the ip address of an online node, given its address.
        /// Note that this is a display returns an IP address string or the non empty string "Offline".
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        public string GetDisplayIPAddress(ushort nodeID)
        {
            // Three outcomes. An online node with an IP gives its dotted text, an online node
            // without one gives "Not IP", and anything else gives "Offline", including when
            // networking is stopped.
            if (DiscoveryManager != null && DiscoveryManager.NetworkingStarted) {
                var node = DiscoveryManager.GetOnlineNode(nodeID);
                if (node != null) {
                    IPAddress ipAddress = DiscoveryManager.GetIPAddress(nodeID);
                    if (ipAddress != null) {
                        return ipAddress.ToString();
                    }
                    return "Not IP";
                }
            }
            return "Offline";
        }

        #region FirmwareUpdate support

        public IFirmware RALRAREXFirmwareHelper {
            get {
                return _RALRAREXFirmwareHelper;
            }
        }

        public IFirmwareUpdateBundle FirmwareUpdateHelper {
            get {
                return _firmwareBundleHelper;
            }
        }
        #endregion

        /// <summary>
        /// returns true if the devices in the online AND the offline venues
        /// support the newer 3.x venue data protocol
        /// </summary>
        /// <param name="className">product class name that might be aware</param> 
        /// <param name="currentVersion"></param>
        /// <returns></returns>
        public bool ImplementsVenueData(string className, string currentVersion)
        {
            // The first product whose NodeClassName equals className, by exact case-sensitive
            // Equals, decides through VenueDataAware. No match or a missing table gives false.
            TelnetLog.Assert(_products != null);
            if (_products != null) {
                foreach (ProductInfo pr in _products.Collection) {
                    if (pr.NodeClassName.Equals(className)) {
                        return pr.VenueDataAware(currentVersion);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// returns true if the devices in the online AND the offline venues
        /// support the newer 3.x venue data protocol
        /// </summary>
        /// <param name="className">product class name of the device that might be aware</param> 
        /// <param name="currentVersion"></param>
        /// <returns></returns>
        public bool ImplementsVenueDataV3(string className, string currentVersion)
        {
            // Same search as ImplementsVenueData, but the matched product answers through
            // VenueDataV3Aware.
            TelnetLog.Assert(_products != null);
            if (_products != null) {
                foreach (ProductInfo pr in _products.Collection) {
                    if (pr.NodeClassName.Equals(className)) {
                        return pr.VenueDataV3Aware(currentVersion);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the collection count.  Used to see if there is a venue to save.
        /// </summary>
        public int CollectionCount {
            // Builds the full recursive list of collections, root excluded, just to count it. An
            // empty venue gives 0.
            get {
                return (GetNodeCollectionList().Count);
            }
        }

        /// <summary>
        /// Returns the count of number of nodes in the system.
        /// </summary>
        public int CountAllNodes {
            get {
                // Scans the flat table through VenueNodeCount on each read.
                return (VenueNodeCount);
            }
        }

        /// <summary>
        /// Returns the count of all online nodes in the system.
        /// </summary>
        public int CountAllOnlineNodes {
            get {
                // Walks the tree's AllNodes rather than the flat table. OnlineDeviceCount answers
                // a similar question from the flat table.
                int n = 0;
                foreach (Node node in this.RootNodeCollection.AllNodes) {
                    if (node.Online) { n++; }
                }
                return (n);
            }
        }

        /// <summary>
        /// Returns the "IsMatched" state of the Node with the given address.
        /// </summary>
        public bool GetIsMatchedAddress(ushort ID)
        {
            // An address with no venue node counts as not matched.
            Node n = GetNodeByAddress(ID);
            if (n != null) { return (n.IsMatched); }
            return (false);
        }

        /// <summary>
        /// Returns the collection of every Node sorted by Node Name
        /// </summary>
        public ArrayList NodesNameOrderedCollection {
            // Copies every node into a new ArrayList and sorts it by name. ArrayList.Sort is
            // unstable, so nodes with equal names may come out in either order.
            get {
                ArrayList order = new ArrayList();
                foreach (var item in _engine.VenueNodes.AllNodes) {
                    order.Add(item);
                }
                order.Sort(new NameOrderClass());
                return (order);
            }
        }

        /// <summary>
        /// A simple and convenient comparer to sort the list of nodes by name.
        /// </summary>
        public class NameOrderClass : IComparer
        {
            /// <summary>
            /// Nodes compare by Name and collections by DisplayName. Any other object compares as
            /// an empty string, which sorts first. String.Compare here is culture-sensitive and
            /// case-sensitive.
            /// </summary>
            int IComparer.Compare(object x, object y)
            {
                string lhs = "";
                string rhs = "";

                if (x is Node) { lhs = ((Node)x).Name; } else if (x is NodeCollection) { lhs = ((NodeCollection)x).DisplayName; }
                if (y is Node) { rhs = ((Node)y).Name; } else if (y is NodeCollection) { rhs = ((NodeCollection)y).DisplayName; }

                return (String.Compare(lhs, rhs));
            }
        }

        /// <summary>
        /// Sorts nodes that carry a sort priority first, lower priority first; nodes of equal or
        /// no priority by name.
        /// </summary>
        public class PrioritizedNameOrderClass : IComparer
        {
            private readonly IComparer _byName = new NameOrderClass();

            /// <summary>
            /// Items with a priority sort before items without one. Two prioritized items sort by
            /// ascending SortPriority, so 2 comes before 5. Ties, or two unprioritized items, fall
            /// back to name order.
            /// </summary>
            int IComparer.Compare(object x, object y)
            {
                var xPriority = x as IHaveSortPriority;
                var yPriority = y as IHaveSortPriority;

                if (xPriority != null && yPriority == null) { return -1; }
                if (xPriority == null && yPriority != null) { return 1; }
                // When reached with xPriority non-null, both earlier checks guarantee yPriority is
                // non-null too.
                if (xPriority != null && xPriority.SortPriority != yPriority.SortPriority) {
                    return xPriority.SortPriority.CompareTo(yPriority.SortPriority);
                }
                return _byName.Compare(x, y);
            }
        }

        /// <summary>
        /// A simple and convenient comparer to sort the list of nodes by address.
        /// </summary>
        public class AddressOrderClass : IComparer
        {
            /// <summary>
            /// Non-Node objects count as address 0. Both operands fit in 0..65535, so the
            /// subtraction cannot overflow int.
            /// </summary>
            int IComparer.Compare(object x, object y)
            {
                int lhs = 0;
                int rhs = 0;

                if (x is Node) { lhs = ((Node)x).Address; }
                if (y is Node) { rhs = ((Node)y).Address; }

                return (lhs - rhs);
            }
        }

        /// <summary>
        /// Returns the collection of every Node sorted by Node Address
        /// </summary>
        public ArrayList NodesAddressOrderedCollection {
            // Same copy-and-sort as the name ordering, using AddressOrderClass, so nodes with
            // equal addresses keep no guaranteed order.
            get {
                var order = new ArrayList();
                foreach (var item in _engine.VenueNodes.AllNodes) {
                    order.Add(item);
                }
                order.Sort(new AddressOrderClass());
                return (order);
            }
        }

        /// <summary>
        /// Returns the flattened list of physical nodes (which is useful for testing)
        /// </summary>
        public List<INode> VenueNodes {
            // Filters the root enumeration to INode and returns a new list each call.
            get {
                return RootNodeCollection.OfType<INode>().ToList();
            }
        }
        #endregion

        #region NodeCollectionManager SyncRequest

        /// <summary>
        /// Callers add SyncItem requests here; ProcessMatchedDevice and UpdateVenueNodeAddress do
        /// the same internally.
        /// </summary>
        public ISyncItemCollection SyncRequest {
            get {
                return _syncRequestor;
            }
        }
        #endregion

        /// <summary>
        /// Static, shared with the nested command classes. It is null after Dispose.
        /// </summary>
        public static ISynchronizeInvoke Synchronizer {
            get {
                return _synchronizer;
            }
        }

        #region Status


        /// <summary>
        /// The getter is public, but only GoOffline(object, EventArgs) sets it, to Busy and back to
        /// Ready.
        /// </summary>
        public Status Status {
            get {
                return _status;
            }
            // Setting the current value again is ignored, so StatusChanged fires only on real
            // transitions.
            private set {
                if (value == _status) {
                    return;
                }
                _status = value;
                if (StatusChanged != null) {
                    StatusChanged();
                }
            }
        }
        #endregion
        #region Public Events

        /// <summary>
        /// Lifetime issue, until xml loading tied to NodeCollectionManager.
        /// </summary>
        public bool LoadingXML {
            // Setting true only records the flag. Setting false, even when it was already false,
            // replays the deferred firmware checks, which may open dialogs, and then empties the
            // list.
            get {
                return m_LoadingXML;
            }
            set {
                m_LoadingXML = value;
                if (m_LoadingXML) {
                    return;
                }
                foreach (IDetectedNode node in _delayProcessingList) {
                    CheckDiscoveredNodeFW(node);

                }
                _delayProcessingList.Clear();
            }
        }

        /// <summary>
        /// Lifetime issue, until xml loading tied to NodeCollectionManager.
        /// </summary>
        public bool MatchingDevices { get; set; }

        /// <summary>
        /// Fired when an object of a node reports a change.
        /// </summary>
        public event DeviceStateChangedHandler DeviceObjectStateChangedEvent;
        public event ElementEventDelegate ElementAdded;
        public event ElementEventDelegate ElementRemoved;
        public event ElementEventDelegate ElementRemoving;
        public event NodeDisposalDelegate NodeDisposing;
        public event NodeDisposalDelegate NodeDisposed;
        public event ElementMovedDelegate ElementMoved;
        public event ElementNameChangedDelegate ElementNameChanged;
        /// <summary>
        /// Fired when a new node added to the system
        /// </summary>
        public event NodeEventDelegate NodeAdded;
        /// <summary>
        /// Fires just before a node is removed from the system; useful when node is being removed
        /// </summary>
        public event NodeEventDelegate NodeRemoving;
        /// <summary>
        /// Fires just after a node is removed from the system; useful when node has been removed 
        /// </summary>
        public event NodeEventDelegate NodeRemoved;
        public event NodesClearedEventDelegate NodesCleared;
        /// <summary>
        /// notifies of a name change for a Node
        /// </summary>
        public event NodeNameChangedDelegate NodeNameChanged;
        /// <summary>
        /// This is fired when something noteworthy happens to devices state registers.
        /// </summary>
        public event DeviceStateChangedHandler DeviceStateChanged;
        /// <summary>
        /// This is called when a valid admin password is found to be different than the one we know about.
        /// </summary>
        public event AdminPassordChangedHandler NodeAdminPasswordChanged;
        /// <summary>
        /// This is called when some device role information changes (passwords, function permissions, role names)
        /// </summary>
        public event NodeEventDelegate NodeRoleInformationChanged;
        /// <summary>
        /// notifies of a group of online devices changing address;
        /// clients wishability may want to prevent the user from saving while this event is active.
        /// </summary>
        public event MultipleNodeAddressChangingHandler MultipleNodeAddressChanging;
        /// <summary>
        /// notifies of a online devices changing address;
        /// </summary>
        public event MultipleNodeAddressChangedHandler MultipleNodeAddressChanged;
        /// <summary>
        /// Notifies when a new collection is added to the system
        /// </summary>
        public event NodeCollectionKeyDelegate NodeCollectionKeyAdded;
        /// <summary>
        /// Notifies when a collection is removed from the system
        /// </summary>
        public event NodeCollectionKeyDelegate NodeCollectionKeyRemoved;
        /// <summary>
        /// This fires when the Access Control settings are changed in a node and the new settings are sent to the Server version.
        /// This would be called only by clean-up code on the server side.
        /// </summary>
        public event NodeEventDelegate NodeAccessChanged;

        /// <summary>
        /// Off the synchronizer's thread, the event's current invocation list is posted with
        /// BeginInvoke and the call returns at once. Otherwise handlers run inline.
        /// </summary>
        public void FireNodeAccessChanged(Node node)
        {
            if (NodeAccessChanged != null)
            {
                if (Synchronizer != null && Synchronizer.InvokeRequired)
                {
                    Synchronizer.BeginInvoke(NodeAccessChanged, new object[] { node });
                }
                else
                {
                    NodeAccessChanged(node);
                }
            }
        }

        /// <summary>
        /// Fires when a node is matched, unmatched
        /// </summary>
        public event IsMatchedChangedHandler IsMatchedChanged;

        /// <summary>
        /// When marshalling is needed, the method re-posts itself, so the subscriber check repeats
        /// on the target thread before IsMatchedChanged runs.
        /// </summary>
        public void RaiseIsMatchedChanged(IAddressableDevice node)
        {
            if (IsMatchedChanged != null) {
                if (Synchronizer != null && Synchronizer.InvokeRequired) {
                    Synchronizer.BeginInvoke(new RaiseIsMatchedChangedDelegate(RaiseIsMatchedChanged), new object[] { node });
                    return;
                }
                IsMatchedChanged(node);
            }
        }

        /// <summary>
        /// Fires when a device is found on the network
        /// </summary>
        public event NodeOnlineOfflineHandler NodeOnline;
        /// <summary>
        /// Fires when a device is no longer on the network
        /// </summary>
        public event NodeOnlineOfflineHandler NodeOffline;

        /// <summary>
        /// Fires when networking is about to be turned on/off
        /// </summary>
        public event NetworkStateChangedDelegate NetworkStateChanging;

        /// <summary>
        /// Fires when networking state is changed -- for the forseeable future, this means "networking is now on"
        /// </summary>
        public event NetworkStateChangedDelegate NetworkStateChanged;

        public event DeviceConflictDelegate DeviceConflict;
        public event StatusChangedDelegate StatusChanged;
        /// <summary>
        /// Fired when a node is switched by Address. (obsolete, AC has new method) -- DEPRECATED
        /// </summary>
        public event LegacyNodeAddressChangedHandler LegacyNodeAddressChanged {
            // Subscriptions are stored on the engine, not in this class.
            add {
                _engine.LegacyNodeAddressChanged += value;
            }
            remove {
                _engine.LegacyNodeAddressChanged -= value;
            }
        }
        /// <summary>
        /// Fired when a node is switched by IQAddress.
        /// </summary>
        public event NodeAddressChangedHandler NodeAddressChanged {
            // Forwards to the engine, which raises the event from FireNodeAddressChanged and
            // FireOnlineNodeAddressChanged.
            add {
                _engine.NodeAddressChanged += value;
            }
            remove {
                _engine.NodeAddressChanged -= value;
            }
        }
        /// <summary>
        /// notifies that something in the a collection changes (add/remove/move)
        /// </summary>
        public event EventHandler<ContainerEventArgs> CollectionDataChanged;
        /// <summary>
        /// This is fired whenever we hear a node's device state status indicate the node is busy in any way.
        /// </summary>
        public event NodeBusyStatusChangedHandler NodeBusyStatusChanged;

        /// <summary>
        /// This is fired whenever we are commanded to upload a node.
        /// </summary>
        public event NodeDeviceLoadRequestHandler NodeDeviceLoadEvent;

        /// <summary>
        /// Same marshalling pattern as FireNodeAccessChanged, posting the address and new busy
        /// state.
        /// </summary>
        internal void RaiseNodeBusyStatusChanged(ushort address, bool newState)
        {
            if (NodeBusyStatusChanged != null) {
                if (_synchronizer != null && _synchronizer.InvokeRequired) {
                    _synchronizer.BeginInvoke(NodeBusyStatusChanged, new object[] { address, newState });
                } else {
                    NodeBusyStatusChanged(address, newState);
                }
            }
        }

        /// <summary>
        /// Runs handlers synchronously on the caller's thread, with no marshalling.
        /// </summary>
        internal void RaiseNodeDeviceLoadEvent(INode node, string fileName)
        {
            if (NodeDeviceLoadEvent != null) {
                NodeDeviceLoadEvent(node, fileName);
            }
        }
        #endregion
        #region Interacting with VenueViews.

        /// <summary>
        /// Find node collection by path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>The IVenueView that contains the requested node, or null if the node is not found/empty.</returns>
        [Obsolete()]
        public NodeCollection FindNodeCollectionByPath(string path)
        {
            // Delegates the path lookup to the engine.
            return _engine.FindNodeCollectionByPath(path);
        }

        /// <summary>
        /// Depth-first search of the whole tree for the first collection that is a Rack with this
        /// ID.
        /// </summary>
        public Rack FindRackById(ushort id)
        {
            return FindContainerById(id, RootNodeCollection, typeof(Rack)) as Rack;
        }

        /// <summary>
        /// Same depth-first search, accepting any GriddedNodeCollection, or subclass, with this ID.
        /// </summary>
        public GriddedNodeCollection FindContainerById(ushort id)
        {
            return FindContainerById(id, RootNodeCollection, typeof(GriddedNodeCollection)) as GriddedNodeCollection;
        }

        /// <summary>
        /// Probes IDs upward from 1, walking the whole tree for each probe. With IDs 1 and 2 in use
        /// it returns 3.
        /// </summary>
        public ushort GetUniqueContainerId()
        {
            var id = (ushort)1;

            for (; !IsContainerIdAvailable(id); id++) {
                ;
            }

            return id;
        }

        /// <summary>
        /// Same upward probe from 1 as GetUniqueContainerId, but only Rack instances count as
        /// taken.
        /// </summary>
        public ushort GetUniqueRackId()
        {
            ushort id = 1;

            for (; !IsRackIdAvailable(id); id++) {
                ;
            }
            return id;
        }

        public bool IsContainerIdAvailable(ushort id)
        {
            return FindContainerById(id, RootNodeCollection, typeof(GriddedNodeCollection)) == null;
        }

        public bool IsRackIdAvailable(ushort id)
        {
            return FindRackById(id) == null;
        }

        /// <summary>
        /// Checks each child collection itself before descending into it, so a match nearer the top
        /// of an earlier branch wins. IsAssignableFrom lets subclasses of itemType match.
        /// </summary>
        private static NodeCollection FindContainerById(ushort id, NodeCollection nc, Type itemType)
        {
            foreach (var item in nc.Collection) {
                var collection = item as NodeCollection;

                if (collection != null) {
                    var containerId = item as Interfaces.INodeCollectionId;

                    if (containerId != null
                            && containerId.ID == id
                            && itemType.IsAssignableFrom(containerId.GetType())) {
                        return collection;
                    }

                    var result = FindContainerById(id, collection, itemType);

                    if (result != null) {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the boolean value if the two product class names are related.
        /// E.g. if product class name1 is "LOUIS8D" and product class name2 is "LOUIS8D-3" results is true.
        /// </summary>
        /// <param name="className1"></param>
        /// <param name="className2"></param>
        /// <returns></returns>
        public bool IsEquivalentClassName(string className1, string className2)
        {
            // Defers to the product table's rule for related class names.
            return _products.IsEquivalentClassName(className1, className2);
        }

        /// <summary>
        /// This accessor returns the "OnlineMode" state of the Networking Subsystem.
        /// </summary>
        public bool IsNetworkActive()
        {
            // Reports the discovery manager's NetworkingStarted flag, which StartNetwork and
            // StopNetwork change.
            return (_discoveryManager.NetworkingStarted);
        }

        /// <summary>
        /// Turns off the locate indicator of venue devices that are not online.
        /// </summary>
        public void LocateOff()
        {
            // A device qualifies when it implements INodeOperations with locate on and is offline.
            // The Node found by its address is switched off only if that Node is also offline.
            foreach (IVenueDevice node in _flatNodes.Values) {
                if (node != null) {
                    if (node is INodeOperations && (node as INodeOperations).IsLocateOn && !(node as INodeOperations).Online) {
                        Node venueNode = GetNodeByAddress(((node as IAddressableDevice).Address));
                        if (venueNode != null && !venueNode.Online) {
                            venueNode.IsLocateOn = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Held from a successful AcquireGlobalMutex until ReleaseGlobalMutex. A mutex belongs to
        /// the thread that waited on it, which is why both methods marshal to the synchronizer.
        /// </summary>
        private System.Threading.Mutex _mutex = null;

        /// <summary>
        /// Mutex.ReleaseMutex must run on the owning thread. When called from another thread, this
        /// method invokes itself synchronously on the synchronizer thread and does nothing else. A
        /// null _mutex makes it a no-op.
        /// </summary>
        private void ReleaseGlobalMutex()
        {
            //This is done through the Synchronizer to ensure proper thread affiliation for the mutex.
            //This hack can only be fixed by eliminating the need for a _Synchronizer.
            Action releaser = delegate() { ReleaseGlobalMutex(); };

            if (_synchronizer != null && _synchronizer.InvokeRequired) {
                _synchronizer.Invoke(releaser, null);
            } else {
                if (_mutex != null) {
                    _mutex.ReleaseMutex();
                    _mutex = null;
                }
            }
        }

        /// <summary>
        /// Signature used to marshal AcquireGlobalMutex onto the synchronizer thread and get its
        /// bool back.
        /// </summary>
        private delegate bool AcquireMutex();

        /// <summary>
        /// Runs on the synchronizer thread and first releases any mutex it already holds. It then
        /// opens the named global mutex with full control for the world SID, so processes under any
        /// account share it, and waits 500 ms. True means this process owns it.
        /// </summary>
        bool AcquireGlobalMutex()
        {
            if (_synchronizer != null && _synchronizer.InvokeRequired) {
                var result = _synchronizer.Invoke(new AcquireMutex(AcquireGlobalMutex), null);
                return (bool)result;
            }

            //This hack can only be fixed by eliminating the need for a _Synchronizer.
            ReleaseGlobalMutex();

            //Luckily, mutex nameing does not affect Autosave compatibility.

            string name = "Global\\{{{B22DE21A-CB86-48D7-9A42-5D68EA8EAEF0}}}";
            // The IsPerformanceManager case uses a different mutex name, so it and the other
            // application kind do not block each other.
            if (ApplicationState.IsPerformanceManager) {
                name = "Global\\{{{aaf589fa-1087-4efc-ac1b-0f89a3fe4880}}}";
            }

            bool inited;
            var securitySetting = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            var securitySettings = new MutexSecurity();
            securitySettings.AddAccessRule(securitySetting);
            _mutex = new Mutex(false, name, out inited, securitySettings);

            try {
                // A timeout means another process holds the mutex. The reference is dropped, so
                // ReleaseGlobalMutex later has nothing to release.
                if (!_mutex.WaitOne(500, false)) {
                    _mutex = null;
                    return false;
                }
            } catch (AbandonedMutexException) {
                // ok, go ahead and eat this error
                return true;
            } catch {
                // Any other failure is treated as not acquired.
                _mutex = null;
                return false;
            }


            return true;
        }

        /// <summary>
        /// This is an officially exposed "go online" (or rather setup to go online) call. We call VenueSync() here when
        /// we acquire the network so that we don't start resyncing with nodes just by virtue of loading a venue file.  It's
        /// opening or starting a new venue that does that.
        /// </summary>
        public void StartNetwork()
        {
            // Without the mutex nothing is started. A warning dialog is shown except on the
            // server, and the method returns without raising any networking event.
            if (!AcquireGlobalMutex()) {
                if (!ApplicationState.IsServer) {
                    var dlg = new Dialog<Answer>(DialogType.YesNo, "Networking cannot start", "Another instance of this application is already running. Networking will not be enabled for this instance.", new[] { Answer.OK });
                }
                return;
            }
            // Router and messaging are set up before the event handlers are attached, and the
            // handlers before discovery starts. Nodes found during the initial discovery then
            // reach DiscoveryManager_NodeOnline.
            _discoveryManager.InitializeRouterAndMessaging(Synchronizer);

            AssignDelegates();
            // Listeners hear about the start before discovery begins.
            RaiseNetworkStateChanging(true);

            var errorList = new DiscoveryManager.NetworkErrorInfoListWrapper();
            // A failed discovery start only logs its errors. The method goes on, and the actual
            // state is reported below.
            if (!_discoveryManager.Startup(errorList)) {

                ReportNetworkErrors(errorList.NetworkErrorInfoList);
            }
            // Both the sync facade and NetworkStateChanged get the real NetworkingStarted value,
            // which can still be false after a failed start.
            _syncRequestor.NetworkStateChanged(this.IsNetworkActive());
            if (NetworkStateChanged != null) {
                NetworkStateChanged(this.IsNetworkActive());
            }

            if (_networkPrefs.Tracing) {
                _discoveryManager.Messaging.StartNetworkTrace(_parentHWnd);
            }

            // Update the EventLog so it knows the APPIQ address. 
            TeltaNexLog.SystemArchitectAddress = _networkPrefs.AppIQNetAddrInfo;
        }

        /// <summary>
        /// This is an officially exposed "go offline" call. It stops networking and unmatches the matched devices.
        /// </summary>
        public bool StopNetwork()
        {
            // Order matters. Listeners hear about the stop first, discovery shuts down, and the
            // sync facade learns the new state. Handlers are detached, matched nodes are
            // converted, NetworkStateChanged fires, and the mutex is released last. The result
            // comes from discovery Shutdown.
            RaiseNetworkStateChanging(false);
            var result = _discoveryManager.Shutdown();
            _syncRequestor.NetworkStateChanged(this.IsNetworkActive());

            DeassignDelegates();

            // this is important and bites you hard when it is not done...
            foreach (var node in GetAllVenueDevices().OfType<Node>()) {
                // A matched node becomes WasMatched and unmatched. DiscoveryManager_NodeOnline
                // later uses WasMatched to rematch it through ReMatchLoadedDevice when the device
                // is seen again.
                if (node.IsMatched) {
                    node.WasMatched = true;
                    node.IsMatched = false;
                }
            }

            if (NetworkStateChanged != null) {
                NetworkStateChanged(this.IsNetworkActive());
            }
            ReleaseGlobalMutex();
            return result;
        }

        /// <summary>
        /// Exceptions from handlers are reported and logged so starting or stopping continues. One
        /// throwing handler still keeps the later handlers of the same multicast delegate from
        /// running.
        /// </summary>
        private void RaiseNetworkStateChanging(bool isStartingNetworking)
        {
            if (NetworkStateChanging != null) {
                try {
                    NetworkStateChanging(isStartingNetworking);
                } catch (Exception ex) {
                    ExceptionTracker.Send(ex);

                    TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.LOW, DateTime.Now, "NetworkStateChanging", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Clears Online and WasOnline on every node in the tree without stopping networking.
        /// IsMatched is cleared only in the IsPerformanceManager case, and no events are raised.
        /// </summary>
        public void GoOffline()
        {
            foreach (var node in this.RootNodeCollection.AllNodes) {
                node.Online = false;
                node.WasOnline = false;
                if (ApplicationState.IsPerformanceManager)
                {
                    node.IsMatched = false;
                }
            }
        }

        /// <summary>
        /// Sets a global on-line (true) or simulator mode (false).
        ///     true = ONLINE
        ///     false = SIMULATOR
        /// 
        /// </summary>
        public bool OnlineMode {
            get {
                // Mirrors IQMessaging.OnlineMode directly; this class stores no copy.
                return (IQMessaging.OnlineMode);
            }
            set {
                // Exceptions from IQMessaging are reported and swallowed, so the mode may stay as
                // it was without the caller knowing.
                try {
                    IQMessaging.OnlineMode = value;
                } catch (Exception e) {
                    ExceptionTracker.Send(e);

                }
            }
        }

        #endregion
        #region Handle CollectionManager events (initially adopted from MainNetworkDataProvider)

        /// <summary>
        /// Called once per StartNetwork and undone by DeassignDelegates in StopNetwork. Starting
        /// twice without a stop in between would attach every handler twice.
        /// </summary>
        private void AssignDelegates()
        {
            TelnetLog.Assert(_discoveryManager != null);
            _discoveryManager.ProxyConnectionResult += DiscoveryManager_ProxyConnectionResult;
            _discoveryManager.NodeOnline += DiscoveryManager_NodeOnline;
            _discoveryManager.NodeOffline += DiscoveryManager_NodeOffline;
            _discoveryManager.AddressChanged += DiscoveryManager_AddressChanged;
            _discoveryManager.NodeAddressConflict += DiscoveryManager_NodeAddressConflict;
            _discoveryManager.DeviceStateChanged += DiscoveryManager_DeviceStateChanged;
            _discoveryManager.AdminPasswordChanged += DiscoveryManager_AdminPasswordChanged;
            _discoveryManager.NameChanged += DiscoveryManager_NameChanged;
        }

        /// <summary>
        /// Mirror of AssignDelegates; it must detach exactly the same handler list.
        /// </summary>
        private void DeassignDelegates()
        {
            TelnetLog.Assert(_discoveryManager != null);
            _discoveryManager.ProxyConnectionResult -= DiscoveryManager_ProxyConnectionResult;
            _discoveryManager.NodeOnline -= DiscoveryManager_NodeOnline;
            _discoveryManager.NodeOffline -= DiscoveryManager_NodeOffline;
            _discoveryManager.AddressChanged -= DiscoveryManager_AddressChanged;
            _discoveryManager.NodeAddressConflict -= DiscoveryManager_NodeAddressConflict;
            _discoveryManager.DeviceStateChanged -= DiscoveryManager_DeviceStateChanged;
            _discoveryManager.AdminPasswordChanged -= DiscoveryManager_AdminPasswordChanged;
            _discoveryManager.NameChanged -= DiscoveryManager_NameChanged;
        }

        /// <summary>
        /// After marshalling, the name is applied only to a matched venue node whose online device
        /// has the same class name. An equal name is ignored. SetName is called with false here, as
        /// it is in ChangeNodeName.
        /// </summary>
        private void DiscoveryManager_NameChanged(ushort nodeAddress, string name)
        {
            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new NameChangedHandler(DiscoveryManager_NameChanged), new object[] { nodeAddress, name });
                return;
            }

            var node = GetNodeByAddress(nodeAddress);
            if (node == null || !node.IsMatched) {
                return;
            }

            IDetectedNode onlineNode = _discoveryManager.GetOnlineNode(node.Address);
            if (onlineNode != null && onlineNode.ClassName != node.ClassName) {
                return;
            }
            if (name.Equals(node.Name)) {
                return;        // node does not need to be synchronized and name does not need to be updated if they are equal
            }
            node.SetName(name, false);
        }

        /// <summary>
        /// Marshals straight to the engine's FireOnlineNodeAddressChanged, not back to this method;
        /// on the right thread it calls the engine directly.
        /// </summary>
        private void DiscoveryManager_AddressChanged(ushort nodeAddressOld, ushort nodeAddressNew)
        {
            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new NetworkNodeAddressChangedHandler(_engine.FireOnlineNodeAddressChanged), new object[] { nodeAddressOld, nodeAddressNew });
                return;
            }

            _engine.FireOnlineNodeAddressChanged(nodeAddressOld, nodeAddressNew);
        }

        /// <summary>
        /// After marshalling, an online device that carries an admin password and is locked gets
        /// its venue node unmatched through ReportPasswordMismatch. NodeAdminPasswordChanged is
        /// raised in every case with the bytes received.
        /// </summary>
        private void DiscoveryManager_AdminPasswordChanged(ushort nodeAddress, byte[] adminPassword)
        {
            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new AdminPassordChangedHandler(DiscoveryManager_AdminPasswordChanged), new object[] { nodeAddress, adminPassword });
                return;
            }

            Node matchedNode = GetNodeByAddress(nodeAddress); // just to checkpoint that node is matched
            IDetectedNode onlineNode = _discoveryManager.GetOnlineNode(nodeAddress);

            if (onlineNode != null && onlineNode.AdminPassword != null && this.IsDeviceLocked(onlineNode.NodeAddress)) {
                // Report the passwords mismatch
                ReportPasswordMismatch(onlineNode.NodeAddress);
            }

            if (NodeAdminPasswordChanged != null) {
                NodeAdminPasswordChanged(nodeAddress, adminPassword);
            }
        }

        /// <summary>
        /// After marshalling, the firmware and reboot checks use the detected node's own version
        /// and state, not the deviceState argument. DeviceStateChanged is raised only when a venue
        /// node exists at the address.
        /// </summary>
        private void DiscoveryManager_DeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new DeviceStateChangedHandler(DiscoveryManager_DeviceStateChanged), new object[] { nodeAddress, deviceState });
                return;
            }

            IDetectedNode onlineNode = _discoveryManager.GetOnlineNode(nodeAddress);

            if (onlineNode == null) {
                return;
            }

            CheckDeviceState(onlineNode.SoftwareVersion, (uint)onlineNode.DeviceState, onlineNode.NodeAddress);
            Node node = GetNodeByAddress(nodeAddress);
            if (node == null) {
                return;
            }

            if (DeviceStateChanged != null) {
                DeviceStateChanged(nodeAddress, deviceState);
            }
        }

        /// <summary>
        /// Lets callers raise DeviceStateChanged themselves, inline, without the discovery checks
        /// or marshalling.
        /// </summary>
        public void FireDeviceStateChangedMessage(ushort nodeAddress, enDeviceState deviceState)
        {
            if (DeviceStateChanged != null) {
                DeviceStateChanged(nodeAddress, deviceState);
            }
        }

        /// <summary>
        /// Marshals to NetworkNodeAddressConflict.
        /// </summary>
        private void DiscoveryManager_NodeAddressConflict(ushort nodeAddress)
        {
            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new NetworkNodeAddressConflictHandler(NetworkNodeAddressConflict), new object[] { nodeAddress });
                return;
            }

            NetworkNodeAddressConflict(nodeAddress);
        }

        /// <summary>
        /// The message differs when the conflicting address is the application's own configured
        /// address. After logging, the external address utility is started and any venue node at
        /// that address is flagged IsConflict. Nothing in this method clears that flag.
        /// </summary>
        private void NetworkNodeAddressConflict(ushort address)
        {
            var descriptionText = new StringBuilder();

            if (address == _networkPrefs.AppIQNetAddrInfo) {
                String appName = TeltaNexStrings.APP_NAME;
                descriptionText.Append(@"The HiQnet address ");
                descriptionText.Append(address.ToString());
                descriptionText.Append(@" of your ");
                descriptionText.Append(appName);
                descriptionText.AppendLine(@" conflicts with another device.");
                descriptionText.AppendLine(@"Use the Network Configuration menu or HiQnet NetSetter to fix.");
            } else {
                descriptionText.Append("HiQnet address ");
                descriptionText.Append(address.ToString());
                descriptionText.Append(" conflicts with another device");
            }
            TeltaNexLog.Log(address, logType.ERROR, logCategory.SYSTEM,
                        logPriority.HIGH, DateTime.Now, "Node Address Conflict", descriptionText.ToString());

            StartNetSetter();

            Node venueNode = GetNodeByAddress(address);
            if (venueNode != null) {
                venueNode.IsConflict = true;
            }
        }

        /// <summary>
        /// Does nothing on the server. The utility is started from the application's startup folder
        /// only if no running instance is found; the disposable result of the running-instance
        /// check is released by the using block.
        /// </summary>
        private static void StartNetSetter()
        {
            if (ApplicationState.IsServer) {
                return;
            }
            bool isNetSetterRunning;
            using (StartupPreamble.IsOtherAppRunning(out isNetSetterRunning, "HiQnet NetSetter")) {
                if (!isNetSetterRunning) {
                    ProcessStarter.StartProcess(Application.StartupPath, "HiQnet NetSetter.exe", "HiQnet NetSetter");
                }
            }
        }
        /// <summary>
        /// Checks for null first because this can arrive after Dispose or DestroyInstance. A
        /// matched node becomes WasMatched and loses its pending pairing. An unmatched node in a
        /// pending pairing whose class ID passes IsContrioServer gets a 90-second timer. In every
        /// case the engine marks the connection inactive and NodeOffline fires.
        /// </summary>
        private void DiscoveryManager_NodeOffline(IDetectedNode onlineNode)
        {
            // This can get called on either the server or the GUI clients.
            if (_Instance == null || _synchronizer == null) { return; }
            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new NodeOnlineOfflineHandler(DiscoveryManager_NodeOffline), new object[] { onlineNode });
                return;
            }
            Node node = GetNodeByAddress(onlineNode.NodeAddress);

            if (node != null && node.IsMatched) {
                node.WasMatched = true;
                node.IsMatched = false;
                // The device state is reset only when DeviceStateChanged has subscribers.
                if (DeviceStateChanged != null) {
                    node.CurrentDeviceState = enDeviceState.REGULAR; // get rid of the yellow warning triangle
                }

                if (_onlineAndOfflineNodesUnMatched.ContainsKey(onlineNode)) {
                    _onlineAndOfflineNodesUnMatched.Remove(onlineNode);
                }

            } else {
                if (_onlineAndOfflineNodesUnMatched.ContainsKey(onlineNode)) {
                    var venueDevice = _onlineAndOfflineNodesUnMatched[onlineNode];
                    if (venueDevice != null && RALRAREXNodeIDHelpers.IsContrioServer(onlineNode.ClassID)) {
                        // Timer for matching server to detected server
                        var serverRestartTimer = new DispatcherTimer();
                        serverRestartTimer.Tick += (s, args) => serverRestartTimer_Tick(s,venueDevice.Address);
                        // 90 seconds, equal to the 1.5 minutes noted.
                        serverRestartTimer.Interval = new TimeSpan(0, 0, 90); //1.5 min
                        serverRestartTimer.Start();
                    }
                }
            }
            _engine.SetNodeConnectionInactive(onlineNode.NodeAddress);
            if (NodeOffline != null) {
                NodeOffline(onlineNode);
            }
        }

        /// <summary>
        /// Stopping the sender makes the timer fire once. If the device has not come back by then,
        /// its venue node is unmatched and IsMatchedChanged is raised. If it is back, nothing
        /// happens.
        /// </summary>
        private void serverRestartTimer_Tick(object sender, ushort venueDeviceAddress)
        {
            var dt = sender as DispatcherTimer;
            if (dt != null) {
                dt.Stop();
            }

            IDetectedNode onlineNode = _discoveryManager.GetOnlineNode(venueDeviceAddress);
            if (onlineNode == null) {
                var node = GetNodeByAddress(venueDeviceAddress);
                if (node != null) {
                    node.IsMatched = false;
                    RaiseIsMatchedChanged(node);
                }
            }
        }

        /// <summary>
        /// Nodes at address 0, and every node while networking is inactive, are dropped before
        /// marshalling. Only a venue node that is or was matched goes through the matching checks.
        /// NodeOnline fires for every node that passes the first guard.
        /// </summary>
        private void DiscoveryManager_NodeOnline(IDetectedNode oNode)
        {
            if (!IsNetworkActive() || oNode.NodeAddress == 0) {
                return;
            }

            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new NodeOnlineOfflineHandler(DiscoveryManager_NodeOnline), new object[] { oNode });
                return;
            }

            Node node;
            node = GetNodeByAddress(oNode.NodeAddress);


            if (node != null) {
                // A venue node that was never matched gets no matching work here, only the
                // conflict or firmware step below and the NodeOnline event.
                if (node.IsMatched || node.WasMatched) {
                    if (node.WasMatched) {
                        //Servers can have the same name and different addresses after an IP discover.
                        //We want to only reassign it if the name and address are the same and the
                        //MAC address is the same as the previous connection
                        if (ApplicationState.IsServer) {
                            // The address test always holds because the node was found by this
                            // address. The name, compared case-insensitively, and the MAC check
                            // decide. A node with no stored network info passes the MAC test.
                            if (node.Address == oNode.NodeAddress && string.Equals(node.Name, oNode.Name, StringComparison.InvariantCultureIgnoreCase) &&
                                 (node.VenueNodeNetInfo == null || General.AreSameMacAddress(oNode.NetInfo,node.VenueNodeNetInfo))) {
                                node.ReMatchLoadedDevice(false);
                            }
                        }
                        else if (node.VenueNodeNetInfo == null || General.AreSameMacAddress(oNode.NetInfo, node.VenueNodeNetInfo)) {
                            node.ReMatchLoadedDevice(false);
                        }
                    }

                    // Reasons are tested in a fixed order and only the first failure is reported.
                    // A device whose class differs and that is also locked is reported as a type
                    // conflict only.
                    if (!IsEquivalentClassName(oNode.ClassName, node.ClassName)) {
                        HandleUnmatchedDevices(oNode, node, MatchDevicesTask.MATCH_DEVICES_REASON.DEVICE_TYPE_CONFLICT);
                    } else if (this.IsDeviceLocked(oNode.NodeAddress)) {
                        HandleUnmatchedDevices(oNode, node, MatchDevicesTask.MATCH_DEVICES_REASON.ACCESS_CONTROL_CONFLICT);
                    } else if (!DeviceSettingsMatch(oNode, node)) {
                        HandleUnmatchedDevices(oNode, node, MatchDevicesTask.MATCH_DEVICES_REASON.DEVICE_SETTINGS_CONFLICT);
                    } else if (node.IsMatched) {
                        // Reached only when all three checks pass and the node is currently
                        // matched.
                        ProcessMatchedDevice(oNode);
                    }

                    if (DeviceStateChanged != null) {
                        DeviceStateChanged(node.Address, enDeviceState.REGULAR);   // Get rid of yellow warning triangle
                    }
                }
            }

            // The conflict event and the firmware check exclude each other. With no DeviceConflict
            // subscriber, the firmware check runs even when the class names differ.
            if ((node != null) &&
                (DeviceConflict != null) &&
                !IsEquivalentClassName(node.ClassName, oNode.ClassName)) {
                DeviceConflict(oNode.NodeAddress);
            } else {
                CheckDiscoveredNodeFW(oNode);
            }

            if (NodeOnline != null) {
                NodeOnline(oNode);
            }
        }

        /// <summary>
        /// Runs the same guards, marshalling and matching path as a real discovery announcement.
        /// </summary>
        public void BringNodeOnline(IDetectedNode oNode)
        {
           DiscoveryManager_NodeOnline(oNode);
        }

        /// <summary>
        /// Unmatches the node, logs a one-task explanation, and shows it only when no other modal
        /// dialog is up. WasMatched is left as it is.
        /// </summary>
        private void HandleUnmatchedDevices(IDetectedNode oNode, Node node, MatchDevicesTask.MATCH_DEVICES_REASON reason)
        {
            node.IsMatched = false;

            List<MatchDevicesTask> tasksRemaining = AddTaskToRemaining(null, node, oNode, reason);
            string s = MatchDevicesTask.ReasonsToString(tasksRemaining);
            TeltaNexLog.Log(oNode.NodeAddress, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, "Unmatched Devices", s);

            if (!IsModalDialogUp) {
                var dlg = new Dialog<Answer>(DialogType.Message, "Unmatched Devices", s, new[] { Answer.OK });
            }
        }

        /// <summary>
        /// With no IO card data, a node matches unless it implements INeedInitialConfiguration and
        /// rejects null settings. With card data, the node must implement that interface and accept
        /// the card's settings; a plain node facing a device with card data does not match.
        /// </summary>
        private bool DeviceSettingsMatch(IDetectedNode oNode, IAddressableDevice node)
        {
            var data = oNode.GetIOCardData();
            var incc = node as INeedInitialConfiguration;
            if (data == null) {
                return incc == null || incc.SettingsAreTheSame(null);
            } else {
                return incc != null && incc.SettingsAreTheSame(new NonConfigurableIOCardSettings(new IOCardConfiguration(data)));
            }
        }

        /// <summary>
        /// An address with no venue node gives false.
        /// </summary>
        public bool IsMatched(ushort nodeAddress)
        {
            Node venueNode = GetNodeByAddress(nodeAddress);
            if ((venueNode != null) && venueNode.IsMatched)
                return true; 
            return false;
        }

        /// <summary>
        /// Unknown keys, null keys and passive devices all resolve to address 0, which gives false.
        /// </summary>
        public bool IsMatched(IVenueElementKey key)
        {
            var address = GetAddressFromKey(key);

            return address != 0 && IsMatched(address);
        }

        /// <summary>
        /// Returns 0 for a null key, an unknown key or a non-INode entry. Because 0 is also
        /// reserved in address allocation, callers can read it as no address.
        /// </summary>
        public ushort GetAddressFromKey(IVenueElementKey key)
        {
            if (key != null && _flatNodes.ContainsKey(key)
                && (_flatNodes[key] as INode != null)) {
                return ((_flatNodes[key] as INode).Address);
            }

            return 0;
        }

        /// <summary>
        /// Runs the flash and reboot prompt logic with the detected node's reported version and
        /// state.
        /// </summary>
        private void CheckDiscoveredNodeFW(IDetectedNode oNode)
        {
            CheckDeviceState(oNode.SoftwareVersion, (uint)oNode.DeviceState, oNode.NodeAddress);
            QueueFWUPDTCheck();
        }

        /// <summary>
        /// Add a node on the network to the Match Devices dialog table.
        /// </summary>
        /// <param name="onlineNodeAddress">Address of the online node (Can be different from nodeToMatch)</param>
        /// <param name="nodeToMatch">Node we will to the dialog's table</param>
        /// <param name="okToReassignNodeAddress"></param>
        /// <returns></returns>
        public bool AddMatchedDevice(ushort onlineNodeAddress, IAddressableDevice nodeToMatch, Func<string,bool> okToReassignNodeAddress) // true = ok to then check lock status of nodeAddress in Match Devices dialog
        {
            // Auto-compositing is on for the whole call and turned off in finally. Motion control
            // devices take their own path. Otherwise the online device at onlineNodeAddress is
            // moved to the venue device's address. A different online device already holding that
            // address aborts with false after an optional offer to start the external utility.
            try {
                Caretaker.Instance.IsAutoCompositing = true;
                if (TeltaNexCommon.IsMotionControl(((IVenueDevice)nodeToMatch).ProductInfo.NodeClassID)) {
                    return HandleMotionControlMatch(onlineNodeAddress, nodeToMatch, okToReassignNodeAddress);
                }else {
                IDetectedNode myAddrUser = _discoveryManager.GetOnlineNode(nodeToMatch.Address);

                // Example: the venue device has address 20 and the user picks online device 35
                // while another online device already sits at 20. That is a conflict.
                bool containsOtherUser = myAddrUser != null && onlineNodeAddress != myAddrUser.NodeAddress;
                if (containsOtherUser) {
                    var conflict = BuildMatchReaddressQuestionText(myAddrUser);
                    // The utility starts only if the callback returns true and the current session
                    // allows network utilities. The result is false either way.
                    if (okToReassignNodeAddress.Invoke(conflict.ToString()) && IsAccessToNetSetterAllowed) {
                            StartNetSetter();
                    }
                    return false;
                }

                IDetectedNode onlineNode = this.DiscoveryManager.GetOnlineNode(onlineNodeAddress);

                    // Clearing before adding keeps at most one pending pairing for the offline
                    // handler to consult.
                    if(_onlineAndOfflineNodesUnMatched.Any())
                    {
                        // Online Nodes & Offline nodes unmatched list still have items.
                        _onlineAndOfflineNodesUnMatched.Clear();
                    }
                 if (onlineNode != null)
                 {
                     _onlineAndOfflineNodesUnMatched[onlineNode] = nodeToMatch;
                 }

                try {
                    // The match command runs first. If Caretaker refuses it, nothing is located or
                    // readdressed.
                    if (!Caretaker.Instance.ExecuteAdd(new QuickUndoMatch { NodeID = nodeToMatch.Address,
                                                                            StorageName = nodeToMatch.Name,
                                                                            OnlineName = onlineNode == null ? string.Empty : onlineNode.Name,
                                                                            OnlineNodeID = onlineNodeAddress})) {
                        return false;
                    }
                    _discoveryManager.LocateDevice(onlineNodeAddress, false, true);
                    if (onlineNodeAddress != nodeToMatch.Address) {
                        // Passing false makes the readdress a network-only move of the online
                        // device to the venue address; it becomes a separate undoable command.
                        ReaddressDevice(onlineNodeAddress, nodeToMatch.Address, false);
                    }
                } catch (Exception ex) {
                    ExceptionTracker.Send(ex);

                    TeltaNexLog.Log(nodeToMatch.Address, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, "AddMatchedDevice", ex.ToString());
                    return false;
                }

                if (_discoveryManager.Messaging != null) {
                    // Both counters are set to 5 on successful matches, when messaging exists.
                    _discoveryManager.Messaging.DiscosQueriesToSend = 5;
                    _discoveryManager.Messaging.DiscoAnnouncesToSend = 5;
                }
            }
            } finally {
                Caretaker.Instance.IsAutoCompositing = false;
            }
            return true;
        }

        /// <summary>
        /// The opposite direction to AddMatchedDevice: here the venue device moves to the online
        /// device's address. A different venue node already at that address blocks the match. The
        /// callback's answer is ignored and false is returned. With no online device, or on an
        /// exception, the result is also false.
        /// </summary>
        private bool HandleMotionControlMatch(ushort onlineNodeAddr, IAddressableDevice nodeToMatch, Func<string, bool> okToReassignNodeAddress)
        {
            try {
                //its only ok to match if there is no conflict.
                if (onlineNodeAddr != nodeToMatch.Address) {
                    var conflict = GetNodeByAddress(onlineNodeAddr);
                    if (conflict != null) { //it conflicts
                        // The conflicting node found by the online address must not be the device
                        // being matched.
                        TelnetLog.Assert(conflict != nodeToMatch);
                        okToReassignNodeAddress.Invoke(BuildMotionControlMatchFailText(conflict));
                        return false;
                    }
                }

                var onlineNode = DiscoveryManager.GetOnlineNode(onlineNodeAddr);
                if (onlineNode != null) {
                    if (nodeToMatch.Address != onlineNodeAddr) {
                        // Default arguments make this a venue-side readdress, so
                        // UndoReaddressDevice moves the venue node before any network readdress.
                        Instance.ReaddressDevice(nodeToMatch.Address, onlineNodeAddr);
                    }
                    if (!Caretaker.Instance.ExecuteAdd(new MotionControlMatch {
                        NodeID = nodeToMatch.Address,
                        StorageName = nodeToMatch.Name,
                        OnlineName = onlineNode.Name,
                        OnlineNodeID = onlineNodeAddr
                    })) {
                        return false;
                    }
                    return true;
                }

            } catch (Exception ex) {
                TeltaNexLog.Log(nodeToMatch.Address, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, "HandleMotionControlMatch", ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Execute looks up the node at NodeID, gives it the online name and matches it. Unexecute
        /// looks it up at OnlineNodeID, restores the stored name and unmatches it. Either returns
        /// false when no node is found.
        /// </summary>
        class MotionControlMatch : ICommand, ILoadContrioServer
        {

            public ushort NodeID { get; set; }

            public string OnlineName { get; set; }

            public string StorageName { get; set; }

            public ushort OnlineNodeID { get; set; }

            public bool Execute()
            {
                return DoWork(true);
            }

            public bool Unexecute()
            {
                return DoWork(false);
            }
            bool DoWork(bool match)
            {
                var node = Instance.GetByHiQnetAddress(match ? NodeID : OnlineNodeID) as Node;
                if (node != null) {
                    Instance.ChangeElementName(node, match ? OnlineName : StorageName);
                    node.IsMatched = match;
                    return true;
                }
                return false;
            }
            public override string ToString()
            {
                return "Match Motion Control " + OnlineNodeID;
            }
        }
        /// <summary>
        /// Nothing is sent for an empty name or a device that is not online, or when the online
        /// name already equals the new one. The name goes through the venue node's manager when a
        /// node exists at that address. Otherwise a raw set-attributes message is sent.
        /// </summary>
        private static void SafeSendNameChange(ushort nodeID, string name)
        {
            if (string.IsNullOrEmpty(name)) {
                return;
            }
            var mgr = Instance.DiscoveryManager;
            if (mgr != null) {
                var onlineDevice = mgr.GetOnlineNode(nodeID);
                if (onlineDevice != null) {
                    if (string.IsNullOrEmpty(onlineDevice.Name) || !name.Equals(onlineDevice.Name)) {
                        var node = Instance.GetByHiQnetAddress(nodeID) as Node;
                        if (node != null) {
                            node.NodeManager.SendSetName(name);
                        } else {
                            _discoveryManager.Messaging.SendSetAttributes(new[] { new ATTRIB_DATA(eNmAttributes.IQV22NODE_NAME, eSvValueTypes.ASCIIZSTRING, name) }, new IQNetAddress(nodeID));
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Execute pushes the venue's stored name to the online device and matches the venue node.
        /// Unexecute pushes the online name back and unmatches it. _name is chosen before DoWork so
        /// one DoWork serves both directions.
        /// </summary>
        class QuickUndoMatch : ICommand, ILoadContrioServer
        {
            string _name;
            public ushort NodeID { get; set; }

            public string OnlineName { get; set; }

            public string StorageName { get; set; }


            public ushort OnlineNodeID { get; set; }


            public bool Execute()
            {
                _name = StorageName;
                return DoWork(true);
            }

            public bool Unexecute()
            {
                _name = OnlineName;
                return DoWork(false);
            }
            bool DoWork(bool match)
            {
                var node = Instance.GetByHiQnetAddress(NodeID) as Node;
                if (node != null) {
                    SafeSendNameChange(OnlineNodeID, _name);
                    node.IsMatched = match;
                    return true;
                }
                return false;
            }
            public override string ToString()
            {
                return "Match Device " + NodeID;
            }
        }



        /// <summary>
        /// Locked devices and unknown addresses give false. A node already in the requested state
        /// gives true without recording a command; otherwise the change becomes an undoable
        /// command.
        /// </summary>
        public bool MatchDevice(ushort nodeAddress, bool match)
        {
            if (this.IsDeviceLocked(nodeAddress)) {
                return false;
            }

            var node = this.GetByHiQnetAddress(nodeAddress);
            if (node == null) { return false; }
            if (node.IsMatched == match) { return true; }
            return Caretaker.Instance.AddExecute(new UndoMatchDevice(nodeAddress, match));
        }

        /// <summary>
        /// Internal support using command history
        /// </summary>
        class UndoMatchDevice : ICommand, ILoadContrioServer
        {
            ushort _nodeAddr;
            bool _match;
            bool _shouldSuspendMatchCheck;
            string _name, _onlineName;
            public UndoMatchDevice(ushort nodeAddr, bool match)
            {
                _nodeAddr = nodeAddr;
                _match = match;
                // Recording the suspension now lets a later undo or redo skip the CanMatch check
                // exactly as the original call did.
                _shouldSuspendMatchCheck = SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.SKIP_CAN_MATCH_ON_ADD);
                var node = Instance.GetByHiQnetAddress(_nodeAddr);
                if (node != null) {
                    _name = node.Name;
                }
                var mgr = Instance.DiscoveryManager;
                if(mgr != null) {
                    var onlineDevice = mgr.GetOnlineNode(_nodeAddr);
                    if (onlineDevice != null) {
                        _onlineName = onlineDevice.Name;
                    }
                }
            }

            public bool Execute()
            {
                return CallSuspendCheckedMatchDevice(_match);
            }

            /// <summary>
            /// Re-enters the same suspension scope around the call when it was active at
            /// construction.
            /// </summary>
            private bool CallSuspendCheckedMatchDevice(bool match)
            {
                bool result;

                if (_shouldSuspendMatchCheck) {
                    using (new SuspendAction(SuspendAction.SuspendActionType.SKIP_CAN_MATCH_ON_ADD)) {
                        result = CallMatchDevice(match);
                    }
                } else {
                    result = CallMatchDevice(match);
                }

                return result;
            }

            /// <summary>
            /// A name is sent only when the match state actually changed.
            /// </summary>
            private bool CallMatchDevice(bool match)
            {
                if (Instance.DoMatchDevice(_nodeAddr, match)) {
                    SendMatchedName(match);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Matching sends the venue name; unmatching restores the online name captured at
            /// construction.
            /// </summary>
            private void SendMatchedName(bool match)
            {
                SafeSendNameChange(_nodeAddr, match?_name: _onlineName);
            }
            public bool Unexecute()
            {
                return CallSuspendCheckedMatchDevice(!_match);
            }
            public override string ToString()
            {
                return (_match ? "Match" : "Unmatch") + " DeviceAddress " + _nodeAddr;
            }
        }

        /// <summary>
        /// Unless suspended, both matching and unmatching require CanMatch to pass. Unmatching also
        /// clears WasMatched, so a later NodeOnline will not rematch the node. IsMatchedChanged is
        /// raised on success.
        /// </summary>
        private bool DoMatchDevice(ushort nodeAddress, bool match)
        {
            IAddressableDevice node = GetNodeByAddress(nodeAddress);
            if (node == null) { return false;}

            if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.SKIP_CAN_MATCH_ON_ADD) && !CanMatch(nodeAddress, nodeAddress)) {
                return false;
            }
            node.IsMatched = match;
            if (!match) {
                node.WasMatched = false;
            }
            RaiseIsMatchedChanged(node);
            return true;
        }

        /// <summary>
        /// Requires a venue node and an online device at the given addresses, equivalent class
        /// names, and matching settings. Lock state is not checked here.
        /// </summary>
        private bool CanMatch(ushort offlineNodeAddress, ushort onlineNodeAddress)
        {
            var venueDevice = GetNodeByAddress(offlineNodeAddress);
            if (venueDevice == null) {
                return false;
            }
            var detectedDevice = _discoveryManager.GetOnlineNode(onlineNodeAddress);
            if (detectedDevice == null) {
                return false;
            }
            if (!IsEquivalentClassName(venueDevice.ClassName, detectedDevice.ClassName)) {
                return false;
            }
            if (!DeviceSettingsMatch(detectedDevice, venueDevice)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks to see if the given node can match with any online node.
        /// </summary>
        /// <returns>Returns true if an online node with the same address or class name is found.</returns>
        public bool CanMatchWithAnOnlineNode(ushort offlineNodeAddress)
        {
            foreach (var detectedDevice in _discoveryManager.OnlineNodeList) {
                if (CanMatch(offlineNodeAddress, detectedDevice.NodeAddress)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as one unmatched addressable device can pair with some online device. An
        /// empty venue gives false.
        /// </summary>
        public bool AreThereAnyMatchableDevices()
        {
            foreach (var venueDevice in GetAllVenueDevices().OfType<IAddressableDevice>().Where(x => !x.IsMatched)) {
                if (CanMatchWithAnOnlineNode(venueDevice.Address)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// False when any device is waiting to be rematched after a stop, that is WasMatched
        /// without IsMatched. An empty venue gives true.
        /// </summary>
        public bool AreAllWasMatchedDevicesIsMatched()
        {
            foreach (var venueDevice in GetAllVenueDevices().OfType<IAddressableDevice>().ToList()) {
                if (venueDevice.WasMatched && !venueDevice.IsMatched) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The closing instruction depends on whether the current session may use network
        /// utilities.
        /// </summary>
        static StringBuilder BuildMatchReaddressQuestionText(IDetectedNode conflict)
        {
            var text = new StringBuilder();
            text.Append("Online device \"");
            text.Append(conflict.Name);
            text.Append("\" of type \"");
            text.Append(conflict.ClassName);
            text.Append("\" has the same address (");
            text.Append(conflict.NodeAddress.ToString());
            text.AppendLine(") as the device about to be matched.");
            text.AppendLine();
            if (IsAccessToNetSetterAllowed) {

                text.Append("Please use NetSetter to");
            } else {
                text.Append("Please ask your Admin to");
            }
            text.Append(" renumber the online device or renumber the device on the venue before matching.");
            return text;
        }

        static string BuildMotionControlMatchFailText(Node conflict)
        {
            var text = new StringBuilder();
            text.Append("Venue device \"");
            text.Append(conflict.Name);
            text.Append("\" of type \"");
            text.Append(conflict.ClassName);
            text.Append("\" has the same address (");
            text.Append(conflict.Address.ToString());
            text.AppendLine(") as the Motion Control app to be matched.");
            text.AppendLine();
            text.Append("Renumber Motion Control or renumber the device on the venue before matching.");
            return text.ToString();
        }

        /// <summary>
        /// With no session, access is treated as allowed.
        /// </summary>
        static bool IsAccessToNetSetterAllowed
        {
            get
            {
                var session = AccessControlProvider.Manager.CurrentSessionAccessor;
                return session == null || session.IsAllowedGuiFunction(GuiFunctionIndexes.AccessNetworkUtilities);
            }
        }

        /// <summary>
        /// Always raises IsMatchedChanged, and sends the four identity attributes when the device
        /// supports venue data. Nodes never online before stop there. londonNode devices are
        /// resubscribed and marked online only when settings still match. Other nodes are marked
        /// online and get a full sync queued.
        /// </summary>
        public void ProcessMatchedDevice(IDetectedNode oNode)
        {
            Node node = GetNodeByAddress(oNode.NodeAddress);
            if (node == null) {
                // A matched announcement with no venue node at that address is treated as a
                // failure and ignored.
                TelnetLog.Fail(null);
                return;
            }

            RaiseIsMatchedChanged(node);

            // Sent again on reconnect as well.
            if (ImplementsVenueData(oNode.ClassName, oNode.SoftwareVersion)) {
                node.NodeManager.SendSetAttributes(new ushort[] {(ushort)eNmAttributes.IQV22NODE_NAME,
                                                                 (ushort)eNmAttributes.IQV22NODE_PRODUCT_SERIAL_NUMBER,
                                                                 (ushort)eNmAttributes.IQV22NODE_CONTAINER_ID,
                                                                 (ushort)eNmAttributes.IQV22NODE_APP_VERSION});
            }

            // Only nodes that were online before a stop continue. Others stay offline in the model
            // until another path brings them online.
            if (!node.WasOnline) { return; }


            var londonNode = node as ISoundwebLondonNode;
            if (londonNode != null) {
                if (DeviceSettingsMatch(oNode, node)) {
                    SafeUnsubscribeRALRAREX(node);
                    ResubscribeRALRAREXDevice(node);
                    node.Online = true;
                } else {
                    node.WasOnline = false;
                }
                return;
            }


            // async request the rest of the tables
            node.Online = true;
            _syncRequestor.Add(
                new SyncItem(node.Address, SyncRequestType.ALL, SyncReasonType.ConnectionAdded,
                             FileLoadReasonSubtype.None));
        }

        /// <summary>
        /// Skips quietly when messaging is unavailable.
        /// </summary>
        private void SafeUnsubscribeRALRAREX(Node node)
        {
            IIQMessaging mess = DiscoveryManager != null ? DiscoveryManager.NetMessaging : null;
            TelnetLog.Assert(mess != null);
            if (mess == null) {
                return;
            }
            SendUnSubscribeAllToVDs(node, mess);
        }

        private void ResubscribeRALRAREXDevice(Node node)
        {
            SoundwebResubscribe.Resubscribe(DiscoveryManager, node);
        }

        /// <summary>
        /// Stops automatic resubscription first, then sends one guaranteed unsubscribe-all per
        /// virtual device. Each is addressed by the node's address, the virtual device's index and
        /// its address.
        /// </summary>
        public void SendUnSubscribeAllToVDs(INode node, IIQMessaging mess)
        {
            SoundwebResubscribe.StopResubscribe(node as Node);
            Node venueNode = node as Node;
            TelnetLog.Assert(venueNode != null && mess != null);
            if (venueNode != null && mess != null) {
                foreach (VirtualDevice virtualDevice in venueNode.VirtualDevices) {
                    mess.SendSvUnSubscribeAll(mess.MyAddress, 1, 
                        new IQNetAddress(node.Address, virtualDevice.Index, virtualDevice.Address), mess.MyAddress, FLAGS.IQMSGFLAG_GUARANTEED);
                }
            }
        }
        /// <summary>
        /// For each virtual device, sends a guaranteed subscribe-all from this application's node
        /// and then asks the node for its virtual devices again. That request therefore goes out
        /// once per virtual device.
        /// </summary>
        public void SendSubscribeAllToVDs(INode node, IIQMessaging mess)
        {

            Node venueNode = node as Node;
            TelnetLog.Assert(venueNode != null && mess != null);
            if (venueNode != null && mess != null) {
                foreach (VirtualDevice virtualDevice in venueNode.VirtualDevices) {
                    IQNetAddress subscriber = new IQNetAddress(node.Address,
                                                      virtualDevice.Index,
                                                      virtualDevice.Address);
                    IQNetAddress publisher = new IQNetAddress(mess.MyAddress.node,
                                                              (byte)4,
                                                              0u);
                    TelnetLog.Log(TelnetLogCategory.R_STATIC_SERVICE, "Subscribing to " + subscriber.ToString()
                                + " from " + publisher.ToString());
                    mess.SendSvSubscribeAll(new IQNetAddress((ushort)0), 1, 0, true, subscriber, publisher, FLAGS.IQMSGFLAG_GUARANTEED);
                    venueNode.SendGetVirtualDevices();
                }
            }
        }
        public void QueueFWUPDTCheck()
        {
        }
        /// <summary>
        /// While sync is suspended or a dialog is up, it returns with the timer still enabled, so
        /// the pass is retried on the next tick. Once it runs, the timer is disabled, unhooked and
        /// disposed.
        /// </summary>
        private void CheckFirmwareVersionTick(object sender, EventArgs e)
        {
            if (_syncRequestor.Suspended) {
                return;
            }
            if (IsModalDialogUp) {
                return;
            }

            _checkFirmwareVersion.Enabled = false;

            m_fAskToLaunchFirmwareUpdate = true;
            foreach (OnlineNode node in _discoveryManager.OnlineNodeList) {
                CheckFirmwareVersion(node.NodeAddress);
                // The loop stops early only if m_fAskToLaunchFirmwareUpdate turns false meanwhile,
                // which CheckDeviceState does when the user declines a flash prompt.
                if (!m_fAskToLaunchFirmwareUpdate) {
                    break;
                }
            }

            _checkFirmwareVersion.Tick -= CheckFirmwareVersionTick;
            _checkFirmwareVersion.Dispose();
            _checkFirmwareVersion = null;
        }
        /// <summary>
        /// Go through the online devices firmware check for Needs Flash or Needs Reboot.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns>Returns the status of the most severe firmware problem.  (If there are multiple problems order 
        /// or importance is REBOOT > WRITE_FAIL > CORRUPT > FLASH)  If everything is up to date it returns UPDATED.
        /// </returns>
        public FirmwareStatus CheckFirmware(out ushort nodeID)
        {
            FirmwareStatus result = FirmwareStatus.Unknown;
            nodeID = 0;
            foreach (OnlineNode node in _discoveryManager.OnlineNodeList) {
                INode venueNode = GetNodeByAddress(node.NodeAddress);
                if ((venueNode != null) && venueNode.IsMatched) {
                    result = CheckFWUPDTInterrupted(result, node);

                    if (result != FirmwareStatus.Unknown) {
                        nodeID = node.NodeAddress;
                        break;
                    }

                    var newResult = CheckFirmwareVersion(node.NodeAddress);

                    if (newResult == FirmwareStatus.Incompatible) {
                        nodeID = node.NodeAddress;
                        result = newResult;
                        break;
                    }
                    if (newResult == FirmwareStatus.Flash) {
                        if (nodeID == 0) {
                            nodeID = node.NodeAddress;
                        }
                        result = FirmwareStatus.Flash;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Changes the status only when it is still Unknown. Priority is in-progress, then
        /// flash-required, then reboot-required; a state with both BROOT and BFLSH gives
        /// BadFirmware.
        /// </summary>
        private static FirmwareStatus CheckFWUPDTInterrupted(FirmwareStatus result, OnlineNode node)
        {
            bool isFWUpdateInProgress = (node.DeviceState & enDeviceState.USED) == enDeviceState.USED;
            bool rebootRequired = (node.DeviceState & enDeviceState.BROOT) == enDeviceState.BROOT;
            bool flashRequired = (node.DeviceState & enDeviceState.BFLSH) == enDeviceState.BFLSH;

            if (result == FirmwareStatus.Unknown) {
                if (isFWUpdateInProgress) {
                    result = FirmwareStatus.InProgress;
                } else if (flashRequired) {
                    result = FirmwareStatus.BadFirmware;
                } else if(rebootRequired) {
                    result = FirmwareStatus.NeedsReboot;
                }
            }
            return result;
        }

        /// <summary>
        /// Marshals to Network_ProxyConnectionCompleted.
        /// </summary>
        private void DiscoveryManager_ProxyConnectionResult(bool success, string proxyName, NetworkException failureReason)
        {
            if (_synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new DiscoveryManager.ProxyConnectionResultHandler(Network_ProxyConnectionCompleted), new object[] { success, proxyName, failureReason });
                return;
            }

            Network_ProxyConnectionCompleted(success, proxyName, failureReason);
        }

        /// <summary>
        /// Only failures are logged; success has no effect.
        /// </summary>
        private void Network_ProxyConnectionCompleted(bool success, string proxyName, NetworkException failureReason)
        {
            if (!success) {
                TeltaNexLog.Log(0, logType.ERROR, logCategory.SYSTEM, logPriority.HIGH, DateTime.Now, "Proxy", "Unable connect to " + proxyName + ".\r\nPlease check to make sure that the proxy address is\r\nspecified correctly and that the proxy is running.\r\n" + failureReason);
            }
        }

        /// <summary>
        /// handles logging and user warnings in the case that there was an unresolved network intialization error.
        /// </summary>
        /// <param name="networkErrorInfo">List of logging and user warning text</param>
        private void ReportNetworkErrors(List<DiscoveryManager.NetworkErrorInfo> networkErrorInfo)
        {
            try {
                foreach (var errorInfo in networkErrorInfo) {
                    if (errorInfo.Exception != null) {
                        TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, errorInfo.StatusString, errorInfo.Exception.Message);
                    }

                    TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, errorInfo.StatusString, errorInfo.AdditionalInfo);
                }
            } catch (Exception ex) {
                ExceptionTracker.Send(ex);

                TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, "Network Error", ex.ToString());
            }
        }

        /// <summary>
        /// Unmatches without raising IsMatchedChanged and without touching WasMatched.
        /// </summary>
        private void ReportPasswordMismatch(ushort nodeAddress)
        {
            Node node = GetNodeByAddress(nodeAddress);
            if (node == null) { return; }
            node.IsMatched = false;
        }

        /// <summary>
        /// This method handles a Build box signal that we are able to take venues off-line
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoOffline(object sender, EventArgs e)
        {
            try {
                TelnetLog.Assert(_synchronizer != null);
                if (_synchronizer == null) { return; }
                if (_synchronizer.InvokeRequired) {
                    var onlineDelegate = new OnlineDelegate(GoOffline);
                    _synchronizer.BeginInvoke(onlineDelegate, new object[] { sender, e });
                    return;
                }

                this.Status = Status.Busy;
                try {
                    StopNetwork();
                } catch (Exception ex) {
                    ExceptionTracker.Send(ex);

                    TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.LOW, DateTime.Now, "GoOffline:StopNetwork", ex.ToString());
                } finally {
                    this.Status = Status.Ready;
                }
            } catch (Exception ex) {
                ExceptionTracker.Send(ex);

                TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.LOW, DateTime.Now, "GoOffline:outer", ex.ToString());
            }
        }
        #endregion


        #region SAEngine-based operations

        /// <summary>
        /// The parent is resolved from the key unless the key is null or the root's own key. The
        /// insert uses the parent's path and fresh venue data.
        /// </summary>
        public void InsertNode(IVenueDevice node, IVenueElementKey parentKey = null, Point? location = null)
        {
            IVenueItem parent = Root;
            if (parentKey != null && !parentKey.Equals(Root.Key)) {
                parent = GetByElementKey(parentKey);
            }

            InsertNode(node, parent.Path, new VenueData(), false, SyncReasonType.NotSpecified, FileLoadReasonSubtype.None, location);
        }

        /// <summary>
        /// Inserts a venue device at the given location.
        /// </summary>
        /// <param name="device">Venue device that needs to be inserted into the model</param>
        /// <param name="path">The target path for the insertion.  Obsolete API.</param>
        /// <param name="venueData">Information for the venue model</param>
        /// <param name="location">location in the containing collection</param>
        public void InsertNode(IVenueDevice device, string path, VenueData venueData, Point location)
        {
            InsertNode(device, path, venueData, false, SyncReasonType.NotSpecified, FileLoadReasonSubtype.None, location);
        }

        /// <summary>
        /// Inserts a venue device at the target location.  Only newly created product creation commands should use this.
        /// </summary>
        public void AddNode(IVenueDevice node, string path, bool sendData, SyncReasonType syncReason, FileLoadReasonSubtype fileLoadReason)
        {
            AddNode(node, path, new VenueData(), sendData, syncReason, fileLoadReason);
        }

        /// <summary>
        /// Inserts a venue device at the target location.  Only newly created product creation commands should use this.
        /// </summary>
        public void InsertNode(IVenueDevice addressItem, string path, VenueData venueData,
                                                    bool sendData, SyncReasonType syncReason,
                                                    FileLoadReasonSubtype fileLoadReason, Point? location = null)
        {
            AddNodeNoEvent(addressItem, path, venueData, sendData, syncReason, fileLoadReason, location);

            Node addressedNode = addressItem as Node;
            if (addressedNode != null && NodeAdded != null) {
                NodeAdded(addressedNode);
            }

            if (ElementAdded != null) {
                ElementAdded(addressItem);
            }
        }

        /// <summary>
        /// Inserts a venue device at the target location.  Only newly created product creation commands should use this.
        /// </summary>
        public void AddNode(IVenueDevice addressItem, string path, VenueData venueData,
                                                    bool sendData, SyncReasonType syncReason,
                                                    FileLoadReasonSubtype fileLoadReason)
        {
            InsertNode(addressItem, path, venueData, sendData, syncReason, fileLoadReason);
        }

        /// <summary>
        ///  This method is a backdoor method for the virtual nodes, which are already orphaned from the tree
        ///  and thus shouldn't be processed as a normal Node add.  Additionally, this is used when we're
        ///  adding passive nodes from loading XML, which we don't want to fire events as because we don't
        ///  want resync on them.
        /// </summary>
        public void AddNodeNoEvent(IVenueDevice addressItem, string path, VenueData venueData,
                                                    bool sendData, SyncReasonType syncReason,
                                                    FileLoadReasonSubtype fileLoadReason, Point? location = null)
        {
            TelnetLog.Assert(ApplicationState.IsServer ||
                             !FlatNodes.ContainsKey(addressItem.Key) ||
                             FlatNodes[addressItem.Key].Equals(addressItem));

            if (addressItem.Key != null) {
                // The indexer replaces any entry already stored under this key.
                FlatNodes[addressItem.Key] = addressItem;
            }

            var addressedNode = addressItem as Node;
            if (addressedNode != null) {
                if (_discoveryManager != null) {
                    var onlineNode = _discoveryManager.GetOnlineNode(addressedNode.Address);
                    if (onlineNode != null) {
                        addressedNode.CurrentDeviceState = onlineNode.DeviceState;
                    }
                }
                var newDeviceGuid = new GUID_BLOCK_TYPE(addressedNode.NodeManager.SerialNumber);
                // Only serials that differ from a default-constructed GUID_BLOCK_TYPE are checked
                // for duplicates.
                if (!newDeviceGuid.Equals(new GUID_BLOCK_TYPE())) {
                    var venueNode = RootNodeCollection.FindByGUID(newDeviceGuid) as Node;
                    if (venueNode != null) {
                        // A duplicate serial aborts the add when the new node is online or shares
                        // the existing node's address. The table entry is then removed again.
                        if (addressedNode.Online || addressedNode.Address == venueNode.Address) {
                            TelnetLog.Fail(null);
                            TeltaNexLog.Log(addressedNode.Address, logType.WARNING, logCategory.SYSTEM, logPriority.LOW, DateTime.Now,
                                        "AddNode", "GUID(" + newDeviceGuid + ") online=" + addressedNode.Online + " conflicts with VV device " + venueNode.Address);
                            if (addressItem.Key != null) {
                                FlatNodes.Remove(addressItem.Key);
                            }

                            return;
                        }
                        // An offline node at a different address keeps its place but gets a new
                        // 16-byte serial, so the duplicate is not kept.
                        addressedNode.NodeManager.SerialNumber = new byte[16];
                    }
                }
            }

            AddNodeToNodeCollection(addressItem, path, venueData, location);


            if (addressedNode != null) {
                // These handlers are detached again in RemoveNode and Delete(Node).
                addressedNode.NodeDeviceLoadEvent += Node_NodeDeviceLoadRequested;
                addressedNode.NodeNameChanged += Node_NodeNameChanged;
                addressedNode.NodeManager.ObjectChanged += NodeManager_ObjectChanged;
            }
        }

        /// <summary>
        /// Forwards the changed object's node address and that node's current device state.
        /// </summary>
        private void NodeManager_ObjectChanged(object Sender, Object o, ulong type)
        {
            if (DeviceObjectStateChangedEvent != null) {
                DeviceObjectStateChangedEvent(o.Node.IQAddress.node, o.Node.CurrentDeviceState);
            }
        }

        /// <summary>
        /// Takes a globally unique rack ID, but AddNodeCollectionAtPath may still replace it if the
        /// parent already has a rack with that ID.
        /// </summary>
        public Rack CreateRack(string parentPath, Point location, string name, string productName)
        {
            var rack = new Rack(name);
            rack.ID = GetUniqueRackId();
            rack.ProductName = productName;
            rack.LocationHint = location;
            AddNodeCollectionAtPath(rack, parentPath);
            return rack;
        }

        /// <summary>
        /// Takes a globally unique container ID, which AddNodeCollectionAtPath may adjust within
        /// the parent as for racks.
        /// </summary>
        public StackableSpeakerContainer AddContainer(string parentPath, Point location, string name, bool displayInvertYAxis, bool stackOnEnd = false)
        {
            var container = new StackableSpeakerContainer(name, null, displayInvertYAxis, stackOnEnd) { 
                ID = GetUniqueContainerId(),
                LocationHint = location
            };
            AddNodeCollectionAtPath(container, parentPath);
            return container;
        }

        /// <summary>
        /// Method that creates an object implementing an IProductInfo interface.
        /// </summary>
        /// <returns>Implementation of the IProductInfo interface.</returns>
        public IProductInfo CreateProductInfo()
        {
            // Returns a new, unfilled product record.
            return new ProductInfo();
        }

        /// <summary>
        /// An ID of 0 means allocate one: passive products count down from the passive range and
        /// others count up from the active range. The address is then kept on the node.
        /// </summary>
        public IVenueDevice CreateProduct(string name, string productName, ushort id, XmlTextReader r)
        {
            if (id == 0) {
                id = GetNewNodeAddress(productName);
            }
            return CreateProduct(name, productName, id, false, r, true);
        }

        /// <summary>
        /// Passes address 0 without allocating, and the caller chooses whether the node keeps that
        /// address.
        /// </summary>
        public IVenueDevice CreateProduct(string name, string productName, XmlTextReader r, bool preserveAddr)
        {
            return CreateProduct(name, productName, 0, false, r, preserveAddr);
        }

        /// <summary>
        /// Fallback messaging for CreateProduct when the discovery manager has none.
        /// </summary>
        static public IQMessaging AltMessaging { get; set; }

        /// <summary>
        /// Checks for available user resources and known product data, then loads the product's
        /// assembly and creates the device through its factory. The venue serialization culture is
        /// active only during creation. Afterward a Node gets its product index, name, optional
        /// address and product info, and a passive device gets its name.
        /// </summary>
        public static IVenueDevice CreateProduct(string name, string productName,
                    ushort addr, bool online, XmlTextReader r, bool preserveAddr)
        {
            if (!UserObjectInterop.HaveAvailableUserResources()) {
                throw new Win32Exception();
            }
            IProductInfo productInfo = _products.FindProductClassName(productName);
            // Unknown products, or products with no assembly class name, raise
            // StorageNodeException carrying the requested name, address and class.
            if (productInfo == null || string.IsNullOrEmpty(productInfo.AssemblyClassName)) {
                var ex = new StorageNodeException("No Product Information found.") { NodeName = name, NodeAddress = addr, ClassName = productName };
                throw (ex);
            }
            TeltaNexCulture.PushSerializationVenueCulture();
            IVenueDevice device = null;
            try {

                Assembly deviceAssembly = AssemblyLoader.GetAssembly(productInfo.DllFileName);
                var factory = AbstractNodeFactory.GetNodeFactoryForAssembly(deviceAssembly);

                IQMessaging messaging;
                // IQMessaging might have been released while still in use, so we should check if it is still there
                // or use an alternative if it is no longer valid.
                if (_discoveryManager.Messaging == null) {
                    messaging = AltMessaging;
                } else {
                    messaging = _discoveryManager.Messaging;
                }
                device = factory.CreateProduct(productInfo, addr, r, messaging);

            } catch (Win32Exception ex) {
                UserObjectInterop.ShowWarningDialog();
                throw ex;
            } catch (Exception ex) {
                ExceptionTracker.Send(ex);

                // device is only assigned by the last statement of the try, so every exception
                // that reaches here is wrapped with the product's details and rethrown.
                if (device == null) {
                    var newEx = new StorageNodeException("Device dll failure to create a device instance.", ex) { NodeName = name, NodeAddress = addr, ClassName = productInfo.AssemblyClassName, DllName = productInfo.DllFileName, ProductName = productInfo.ProductName };
                    throw (newEx);
                }
            } finally {
                TeltaNexCulture.PopVenueCulture();
            }

            var node = device as Node;
            if (node != null) {
                // Convert.ToByte throws if the definition index does not fit in 0..255.
                node.ProductIndex = Convert.ToByte(productInfo.ProductDefinitionIndex);
                if (!string.IsNullOrEmpty(name)) {
                    // An empty name falls back to the node's product name.
                    node.InitializeName(name);
                } else {
                    node.InitializeName(node.ProductName);
                }
                if (preserveAddr) {
                    node.Address = addr;
                }
                node.ProductInfo = productInfo;
            }

            var passiveDevice = device as PassiveDevice;
            if (passiveDevice != null && !string.IsNullOrEmpty(name)) {
                passiveDevice.InitializeName(name);
            }
            return device;
        }

        /// <summary>
        /// Rewinds the stream and reads it without whitespace nodes. The type is constructed by
        /// reflection with id, false, messaging and the reader, and non-public constructors are
        /// allowed. A Node then gets its product info, and an event-log subscription if its address
        /// is online.
        /// </summary>
        public IVenueDevice CreateProduct(Assembly assm, Type type, ushort id, Stream stream)
        {
            stream.Position = 0;
            XmlTextReader r = new XmlTextReader(stream);
            r.WhitespaceHandling = WhitespaceHandling.None;
            r.MoveToContent();

            var parameters = new object[] { id, false, _discoveryManager.Messaging, r };
            TeltaNexCulture.PushSerializationVenueCulture();
            IVenueDevice device = null;
            try {
                device = (IVenueDevice)assm.CreateInstance(type.ToString(), false,
                                           BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.CreateInstance,
                                           null, parameters, null, null);
            } catch (Exception ex) {
                ExceptionTracker.Send(ex);

                if (device == null) {
                    string msg = string.Format("CreateProduct failed due to: {0}", ex.Message);
                    // The replacement exception carries ex.InnerException as its cause rather than
                    // ex itself.
                    var newEx = new Exception(msg, ex.InnerException);
                    throw (newEx);
                }
            } finally {
                TeltaNexCulture.PopVenueCulture();
            }
            var node = device as Node;
            if (node != null) {
                node.ProductInfo = _products.FindProductClassName(node.ProductName);
                if (this.IsNodeOnline(node.Address)) {
                    node.SendSubscribeEventLog(TeltaNexLog.MaxMessageLength, 7);
                } //else we will sync with this node when network becomes active.
            }
            return device;
        }
        /// <summary>
        /// Checks all module addresses in the list to see if it already exists in the venue.
        /// </summary>
        /// <param name="addressList"></param>
        /// <returns>Returns true if conflict address exists, false otherwise</returns>
        public bool DoesAddressConflictExist(List<UInt16> addressList)
        {
            // Stops at the first address the engine reports as taken. An empty list gives false.
            foreach (var address in addressList) {
                if (!this.IsHiQnetAddressAvailable(address)) {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// The IsPerformanceManager case records a different command type. In both cases the
        /// command runs and is added to history through Caretaker.
        /// </summary>
        public bool ReaddressDevice(ushort addressOld, ushort addressNew, bool isVenueDevice = true)
        {
            ICommand command = null;
            if (ApplicationState.IsPerformanceManager) {
                command = new global::Storage.PMUndoReaddressDevice(addressOld, addressNew, isVenueDevice);
            } else {
                command = new UndoReaddressDevice(addressOld, addressNew, isVenueDevice);
            }
            return Caretaker.Instance.ExecuteAdd(command);
        }

        public void RaiseMultipleDevicesAddressChangingEvent()
        {
            if (MultipleNodeAddressChanging != null) {
                MultipleNodeAddressChanging();
            }
        }

        public void RaiseMultipleDevicesAddressChangedEvent()
        {
            if (MultipleNodeAddressChanged != null) {
                MultipleNodeAddressChanged();
            }
        }

        /// <summary>
        /// Support for Undo/Redo in GUI, see overload
        /// </summary>
        class UndoReaddressDevice : ICommand, ILoadContrioServer
        {
            ushort _addressOld;
            ushort _addressNew;
            bool _isVenueDevice;
            NodeCollectionManager _ncm;
            public UndoReaddressDevice(ushort addressOld, ushort addressNew, bool isVenueDevice = true)
            {
                _addressOld = addressOld;
                _addressNew = addressNew;
                _isVenueDevice = isVenueDevice;
                _ncm = NodeCollectionManager.Instance;
            }

            public bool Execute()
            {
                if(_isVenueDevice)
                {
                    _ncm.PMUpdateVenueNodeAddress(_addressOld, _addressNew);
                }
                return NodeCollectionManager.Instance.DoReaddressDevice(_addressOld, _addressNew, _isVenueDevice);
            }

            public bool Unexecute()
            {
                if (_isVenueDevice)
                {
                    _ncm.PMUpdateVenueNodeAddress(_addressNew, _addressOld);
                }
                return NodeCollectionManager.Instance.DoReaddressDevice(_addressNew, _addressOld, _isVenueDevice);
            }
            public override string ToString()
            {
                return "Readdress Device from " + _addressOld + " to " + _addressNew;
            }
        }

        /// <summary>
        /// Always returns true. The network device is left alone when an online device at the old
        /// address conflicts by class with a venue node at the new address. Otherwise it is moved
        /// for network-only readdresses, for a free target, or for a matched node at the target.
        /// </summary>
        private bool DoReaddressDevice(ushort addressOld, ushort addressNew, bool isVenueDevice)
        {
            IDetectedNode newMembers = _discoveryManager.GetOnlineNode(addressOld);
            Node conflict = GetNodeByAddress(addressNew);

            if ((newMembers != null) && (conflict != null) && !Instance.IsEquivalentClassName(newMembers.ClassName, conflict.ClassName)) {
                return true;
            }

            // Example: Execute has already moved the venue node to the new address, so conflict is
            // that same node. If it is matched, the online device is readdressed too. If not, only
            // the venue changed.
            if ((!isVenueDevice) || (conflict == null) || conflict.IsMatched) {
                _discoveryManager.ReaddressDevice(addressOld, addressNew);
            }
            return true;
        }

        /// <summary>
        /// Fails when any venue node already uses the new address or none uses the old one. On
        /// success the node is renumbered, the engine raises the address change, and the node is
        /// marked offline with its state reset.
        /// </summary>
        public bool PMUpdateVenueNodeAddress(ushort addressOld, ushort addressNew)
        {
            if(RootNodeCollection.FindByAddress(addressNew) != null)
            {
                return false;
            }

            Node node = GetNodeByAddress(addressOld);

            if (node != null) {
                node.AddressSetAndFireNotification = addressNew;
                node.IQAddress.node = addressNew;

                _engine.FireNodeAddressChanged(node.Key, addressOld, addressNew);
                node.Online = false;
                node.CurrentDeviceState = enDeviceState.REGULAR;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Off-thread calls are posted and return true at once, so the real result is lost. The
        /// change is accepted when no online device holds the new address or its class name is
        /// identical. An accepted change queues a full sync for locked devices and an options sync
        /// otherwise.
        /// </summary>
        public bool UpdateVenueNodeAddress(IVenueElementKey nodeKey, ushort addressNew)
        {
            if (_synchronizer != null && _synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new VenueNodeAddressChangedHandler(UpdateVenueNodeAddress), new object[] { nodeKey, addressNew });
                return true;
            }

            if (RootNodeCollection.FindByAddress(addressNew) != null) {
                return false;
            }

            ushort addressOld = GetAddressFromKey(nodeKey);
            string addedOnlineClassName = null;
            bool result = false;

            IDetectedNode node;
            node = _discoveryManager.GetOnlineNode(addressNew);
            if (node != null) {
                addedOnlineClassName = node.ClassName;
            }

            Node venueNode = GetNodeByKey(nodeKey) as Node;
            if (venueNode != null) {
                if (addedOnlineClassName == null || addedOnlineClassName == venueNode.ClassName) {
                    result = true;

                    venueNode.AddressSetAndFireNotification = addressNew;
                    venueNode.IQAddress.node = addressNew;

                    // The node is marked online only when a device already answers at its new
                    // address.
                    if (IsNodeOnline(venueNode.Address)) {
                        venueNode.Online = true;
                    }

                    if (this.IsDeviceLocked(venueNode.Address)) {
                        _syncRequestor.Add( new SyncItem(venueNode.Address, 
                            SyncRequestType.ALL, SyncReasonType.ConnectionAdded, FileLoadReasonSubtype.None));
                    } else {
                        _syncRequestor.Add(new SyncItem(venueNode.Address, 
                            SyncRequestType.UPDATE_NODE_OPTIONS, SyncReasonType.ConnectionAdded, FileLoadReasonSubtype.None));
                    }

                }
                // Raised for any node found by the key, including when the class check refused the
                // change.
                _engine.FireNodeAddressChanged(venueNode.Key, addressOld, addressNew);
            }
            return result;
        }
        /// <summary>
        /// Addressable devices go through ChangeNodeName. Other devices raise ElementNameChanged,
        /// and only a passive device actually has its Name set. Items that are not devices give
        /// false.
        /// </summary>
        public bool ChangeElementName(IVenueItem element, string newName)
        {
            if (element is IVenueDevice) {
                var addressableNode = element as IAddressableDevice;
                if (addressableNode != null) {
                    return ChangeNodeName(addressableNode.Address, newName);
                } else {
                    string oldName = element.Name;
                    var passiveNode = element as PassiveDevice;
                    if (passiveNode != null) {
                        passiveNode.Name = newName;
                    }
                    if (ElementNameChanged != null) {
                        ElementNameChanged(element, oldName, newName);
                    }
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Always returns true, even for an unknown address. A different name is applied to the
        /// venue node, announced, and pushed to the online device when matched and different there.
        /// NodeNameChanged fires whenever the node exists, even if the name was unchanged.
        /// </summary>
        public bool ChangeNodeName(ushort address, string name)
        {
            Node node = GetNodeByAddress(address);

            if (node != null) {
                var currentName = node.Name;

                if (node.Name != name) {
                    node.SetName(name, false);
                    node.NodeManager.FireChangeNotification(this, (ulong)SMaintNames.IQV22NODE_NAME);
                    if (node.IsMatched) {
                        IDetectedNode onlineNode = _discoveryManager.GetOnlineNode(address);

                        if (onlineNode != null && onlineNode.Name != node.Name) {
                            _discoveryManager.ChangeName(address, node.Name);
                        }
                    }
                }
                if (NodeNameChanged != null) {
                    NodeNameChanged(node.Key);
                }
            }
            return true;
        }

        /// <summary>
        /// Unknown nodes, empty role lists and busy nodes give false. Each role's name, password
        /// hash and permissions are compared with slots A to D, and only differences are written.
        /// One notification per changed kind follows. Later entries for the same role win, and
        /// unknown indexes are skipped.
        /// </summary>
        public bool ChangeNodeRoleInformation(ushort address, List<IDeviceRole> deviceRoles)
        {

            var node = GetNodeByAddress(address);
            if (node == null || deviceRoles.Count < 1) {
                return false;
            }

            if (node.Busy) {
                return false;
            }

            bool changePasswordResult = false;
            bool changeRoleNameResult = false;
            bool changePermissionsResult = false;

            foreach (var role in deviceRoles) {
                switch (role.Index) {
                    case RoleIndex.RoleD:
                        if (node.NodeManager.UserNameD != role.RoleName) {
                            node.NodeManager.UserNameD = role.RoleName;
                            changeRoleNameResult = true;
                        }

                        if (!role.RolePassword.CompareHash(node.NodeManager.UserPasswordD)) {
                            node.NodeManager.UserPasswordD = role.RolePassword.PasswordHash;
                            changePasswordResult = true;
                        }

                        if (node.NodeManager.DevFuncPermsD != (uint)role.DevicePermissions) {
                            node.NodeManager.DevFuncPermsD = (uint)role.DevicePermissions;
                            changePermissionsResult = true;
                        }
                        break;
                    case RoleIndex.RoleC:
                        if (node.NodeManager.UserNameC != role.RoleName) {
                            node.NodeManager.UserNameC = role.RoleName;
                            changeRoleNameResult = true;
                        }
                        if (!role.RolePassword.CompareHash(node.NodeManager.UserPasswordC)) {
                            node.NodeManager.UserPasswordC = role.RolePassword.PasswordHash;
                            changePasswordResult = true;
                        }

                        if (node.NodeManager.DevFuncPermsC != (uint)role.DevicePermissions) {
                            node.NodeManager.DevFuncPermsC = (uint)role.DevicePermissions;
                            changePermissionsResult = true;
                        }

                        break;
                    case RoleIndex.RoleB:
                        if (node.NodeManager.UserNameB != role.RoleName) {
                            node.NodeManager.UserNameB = role.RoleName;
                            changeRoleNameResult = true;
                        }

                        if (!role.RolePassword.CompareHash(node.NodeManager.UserPasswordB)) {
                            node.NodeManager.UserPasswordB = role.RolePassword.PasswordHash;
                            changePasswordResult = true;
                        }

                        if (node.NodeManager.DevFuncPermsB != (uint)role.DevicePermissions) {
                            node.NodeManager.DevFuncPermsB = (uint)role.DevicePermissions;
                            changePermissionsResult = true;
                        }
                        break;
                    case RoleIndex.RoleA:
                        if (node.NodeManager.UserNameA != role.RoleName) {
                            node.NodeManager.UserNameA = role.RoleName;
                            changeRoleNameResult = true;
                        }

                        if (!role.RolePassword.CompareHash(node.NodeManager.UserPasswordA)) {
                            node.NodeManager.UserPasswordA = role.RolePassword.PasswordHash;
                            changePasswordResult = true;
                        }

                        if (node.NodeManager.DevFuncPermsA != (uint)role.DevicePermissions) {
                            node.NodeManager.DevFuncPermsA = (uint)role.DevicePermissions;
                            changePermissionsResult = true;
                        }

                        break;
                }
            }

            if (changePermissionsResult || changePasswordResult || changeRoleNameResult) {
                if (changePermissionsResult) {
                    node.NodeManager.FireChangeNotification(node.NodeManager, (ulong)SMaintNames.IQV22NODE_USER_FUNCTION_PERMISSIONS);
                }
                if (changePasswordResult) {
                    node.NodeManager.FireChangeNotification(node.NodeManager, (ulong)SMaintNames.IQV22NODE_USER_PASSWORDS);
                }
                if (changeRoleNameResult) {
                    node.NodeManager.FireChangeNotification(node.NodeManager, (ulong)SMaintNames.IQV22NODE_USER_NAME);
                }
                // This notifies the node properties window to update
                if (NodeRoleInformationChanged != null) {
                    NodeRoleInformationChanged(node);
                }
            }

            return true;
        }

        /// <summary>
        /// Only Node devices have channels here; other devices give an empty list.
        /// </summary>
        public List<ChannelData> GetChannelData(IVenueDevice device, eChannelType targetType)
        {
            var channels = new List<ChannelData>();
            if (device is Node) {
                Node node = device as Node;
                foreach (Channel channel in node.NodeManager.ChannelTable.Collection) {
                    if (channel.Type == targetType) {
                        channels.Add(new ChannelData(node.Key, channel));
                    }
                }
            }
            return channels;
        }

        /// <summary>
        /// Null unless the device is online and reports a GUID.
        /// </summary>
        public GUID_BLOCK_TYPE GetGuidForNode(ushort nodeAddress)
        {
            IDetectedNode node = _discoveryManager.GetOnlineNode(nodeAddress);
            if (node != null && node.Guid != null && node.Guid.Guid != null) {
                return new GUID_BLOCK_TYPE(node.Guid.Guid);
            }
            return null;
        }



        /// <summary>
        /// Intended for only use with a new venue, not already loaded node info
        /// </summary>
        /// <returns></returns>
        public ushort GetNewNodeAddress()
        {
            return GetNewNodeAddress(NodeCollection.ACTIVE_DEVICE_ADDRESS_START, AddressDirection.Ascending);
        }

        /// <summary>
        /// Passive products count down from the passive start; unknown or empty product names count
        /// up like active ones.
        /// </summary>
        public ushort GetNewNodeAddress(string productName)
        {
            if (!string.IsNullOrEmpty(productName) && _products.Contains(productName)) {
                var productInfo = _products[productName];
                if (productInfo != null && productInfo.IsPassive) {
                    return GetNewNodeAddress(NodeCollection.PASSIVE_DEVICE_ADDRESS_START, AddressDirection.Descending);
                }
            }
            return GetNewNodeAddress(NodeCollection.ACTIVE_DEVICE_ADDRESS_START, AddressDirection.Ascending);
        }

        /// <summary>
        /// Builds the used-address table only when none is cached. Every venue node address, the
        /// application's own address, 0 and 65535 are marked.
        /// </summary>
        private void GetUsedNodeAddresses()
        {
            if (_nodeAddressUsed == null) {
                var nodes = _engine.VenueNodes.IDOrderedCollection;

                _nodeAddressUsed = new bool[65536];

                foreach (Node venueNode in nodes) {
                    _nodeAddressUsed[venueNode.Address] = true;
                }

                // reserve the address at which APPIQ resides
                _nodeAddressUsed[(int)_networkPrefs.AppIQNetAddrInfo] = true;

                // 0 and 65535 are reserved for bad readings
                _nodeAddressUsed[0] = _nodeAddressUsed[65535] = true;
            }
        }

        /// <summary>
        /// Null means rebuild on next use. During batch processing it persists and gains each
        /// allocated address, so successive allocations in one batch do not repeat.
        /// </summary>
        bool[] _nodeAddressUsed = null;

        private void ClearUsedAddressArray()
        {
            _nodeAddressUsed = null;
        }

        /// <summary>
        /// Steps from seqNodeAddr in the given direction to the first address that is neither used
        /// in the venue nor answering online. Example: ascending from 1 with venue nodes at 1 and 2
        /// and the application at 3 gives 4, if 4 is offline. A scan that reaches 0 or 65535 stops
        /// and returns that value.
        /// </summary>
        public ushort GetNewNodeAddress(ushort seqNodeAddr, AddressDirection addrDirection)
        {
            if (LoadingXML) {
                return XMLLoadedAddress;
            }

            GetUsedNodeAddresses();

            // in case someone goes down to 0 before
            // the offset is applied
            if (addrDirection == AddressDirection.Descending && seqNodeAddr <= 0) {
                seqNodeAddr = NodeCollection.PASSIVE_DEVICE_ADDRESS_START;
            }

            do {
                if (!_nodeAddressUsed[seqNodeAddr] && !IsNodeOnline(seqNodeAddr)) {
                    break;
                }
                if (addrDirection == AddressDirection.Ascending) {
                    ++seqNodeAddr;
                } else {
                    --seqNodeAddr;
                }
            } while (seqNodeAddr > 0 && seqNodeAddr < 65535);

            // Inside a batch, the result is marked used and clearing the table is queued with the
            // batch. Otherwise the table is dropped and rebuilt next call.
            if (BatchProcessingSuspendAction.IsSuspended()) {
                _nodeAddressUsed[seqNodeAddr] = true;
                BatchProcessingSuspendAction.AddMethod(ClearUsedAddressArray);
            } else {
                ClearUsedAddressArray();
            }

            return seqNodeAddr;
        }
        /// <summary>
        /// True if count number of node addresses contiguously available from startAddress
        /// Otherwise, moves the start address in this order: first fo 1-65534 (ignoring 0 and 65535), 
        /// and if none found, for 0-65535, trying in each case, returning as soon its found available block
        /// of size count and returning false if not found.
        /// Note: Forward direction only with verify option
        /// </summary>
        /// <param name="verify"></param>
        /// <param name="startAddress"></param>
        /// <param name="count"></param>
        /// <param name="increment"></param>
        /// <returns></returns>
        public bool GetNewNodeAddrBlockOld(bool verify, ref ushort startAddress, UInt16 count, UInt16 increment)
        {
            ushort startAddr = startAddress;
            while (true) {
                bool successSoFar = true;
                int totalOffset = increment * count; //second operand type is ushort, so needs to be explicitly converted to ushort for increment variable, so that because of frequency of its use, its done once here
                // A block whose span passes 65535 is rejected only when the increment is above 1.
                if (totalOffset > UInt16.MaxValue && increment > 1) {
                    return false;
                }

                for (var i = 0; i < totalOffset; i += increment) {
                    if (startAddr == 0) { ++startAddr; }
                    if (startAddr == UInt16.MaxValue) { startAddr = 1; }
                    if (startAddr + i != GetNewNodeAddress((ushort)(startAddr + i), AddressDirection.Ascending)) {
                        successSoFar = false;
                        break;
                    }
                }
                if (successSoFar) {
                    break;
                } else if (verify) {
                    return false;
                }
                ++startAddr;
            }
            startAddress = startAddr;
            return true;
        }
        /// <summary>
        /// True if count number of node addresses contiguously available from startAddress
        /// Otherwise, returns false
        /// Note: Forward declaration only with verify option
        /// </summary>
        /// <param name="verify"></param>
        /// <param name="startAddress"></param>
        /// <param name="count"></param>
        /// <param name="increment"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public bool GetNewNodeAddrBlock(bool verify, ref UInt16 startAddress, UInt16 count, Int32 increment, AddressDirection direction)
        {
            var incrementAfterDirectionIsApplied = 0;
            UInt16 startAddr = startAddress; //Starting address
            if(direction == AddressDirection.Ascending){
                incrementAfterDirectionIsApplied = increment;
            } else if(direction == AddressDirection.Descending) {
                incrementAfterDirectionIsApplied = increment * -1;
            }            
            while (true) {
                bool successSoFar = true;
                // The span end, exclusive. It is negative when descending: -2 for count 2 and
                // increment 1.
                int lastAddr = incrementAfterDirectionIsApplied * count; 
                if (CheckAddressLimits(lastAddr, increment, direction)) {
                    return false;
                }
                for (var currentIncrement = 0; CompareAddressWithDirection(currentIncrement,lastAddr,direction); currentIncrement += incrementAfterDirectionIsApplied) {
                    startAddr = CalculateFirstAddress(startAddr,direction);
                    if (startAddr + currentIncrement != GetNewNodeAddress((ushort)(startAddr + currentIncrement), direction)) {
                        successSoFar = false;
                        break;
                    }
                }
                if (successSoFar) {
                    break;
                } else if (verify) {
                    return false;
                }
                if(direction == AddressDirection.Ascending){
                    ++startAddr;
                } else{
                    --startAddr;
                }
            }
            startAddress = startAddr;
            return true;
        }
        
        /// <summary>
        /// Moves a start value off the reserved ends. Ascending maps 0 to 1 and 65535 to the active
        /// start. Descending maps 0 to the passive start and 65535 to 65534.
        /// </summary>
        private ushort CalculateFirstAddress(ushort firstAddress,AddressDirection direction){
            if (direction == AddressDirection.Ascending) {
                    if (firstAddress == 0) { ++firstAddress; }
                    if (firstAddress == UInt16.MaxValue) {
                        firstAddress = NodeCollection.ACTIVE_DEVICE_ADDRESS_START;
                    }
            } else if (direction == AddressDirection.Descending) {
                    if (firstAddress == 0) {
                        firstAddress = NodeCollection.PASSIVE_DEVICE_ADDRESS_START;
                    }
                    if (firstAddress == UInt16.MaxValue) { --firstAddress; }
            }
            return firstAddress;
        }

        /// <summary>
        /// Loop condition for the block offsets: less-than when ascending and greater-than
        /// otherwise.
        /// </summary>
        private bool CompareAddressWithDirection(int firstAddress, int secondAddress, AddressDirection direction){
            if (direction == AddressDirection.Ascending) {
                return firstAddress < secondAddress;
            } else{
                return firstAddress > secondAddress;
            }
        }

        /// <summary>
        /// True means the span is too long: beyond 65535 in either direction with an increment
        /// above 1.
        /// </summary>
        private bool CheckAddressLimits(int lastAddress,int increment,AddressDirection direction) {
            if (direction == AddressDirection.Ascending) {
                if (lastAddress > UInt16.MaxValue && increment > 1) {
                    return true;
                }
            } else if(direction == AddressDirection.Descending){
                if (lastAddress < -UInt16.MaxValue && increment > 1) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear scan of the flat table returning the first Node at this address. If two nodes
        /// share an address, which one comes back depends on dictionary order.
        /// </summary>
        public Node GetNodeByAddress(ushort nodeAddress)
        {
            Node node = null;

            foreach (var venueDevice in FlatNodes.Values) {
                var venue = venueDevice as Node;
                if ((venue != null) && (venue.Address == nodeAddress)) {
                    node = venue;
                    break;
                }
            }

            return (node);
        }

        /// <summary>
        /// Same lookup as GetNodeByAddress, returned as INode.
        /// </summary>
        public INode GetByHiQnetAddress(ushort address)
        {
            return GetNodeByAddress(address);
        }

        /// <summary>
        /// Null for a null key, an unknown key or a non-INode entry such as a passive device.
        /// </summary>
        public INode GetNodeByKey(IVenueElementKey key)
        {
            if (key == null) {
                return null;
            }

            if (FlatNodes.ContainsKey(key)) {
                return (FlatNodes[key] as INode);
            }
            return null;
        }

        /// <summary>
        /// Looks in the flat table first. Collection keys then go through the root, and anything
        /// still unresolved goes to the engine. Dictionary.TryGetValue throws on a null key.
        /// </summary>
        public IVenueItem GetByElementKey(IVenueElementKey key)
        {
            IVenueDevice device = null;
            if (FlatNodes.TryGetValue(key, out device)) {
                return device;
            } else if (key is VenueCollectionKey) {
                //FlatNodes only applies to VenueDevice objects.
                IVenueItem collection = Root.GetByElementKey(key);
                if (collection != null)
                    return collection;
            }
            return _engine.GetByElementKey(key);
        }

        /// <summary>
        /// Depth-first search by reference equality; it returns the collection that directly holds
        /// the item, or null.
        /// </summary>
        public NodeCollection FindParentCollection(IVenueItem item, NodeCollection nc)
        {
            foreach (var obj in nc.Collection) {
                if (obj == item) {
                    return nc;
                }
                if (obj is NodeCollection) {
                    NodeCollection c2 = FindParentCollection(item, (NodeCollection)obj);
                    if (c2 != null) {
                        return c2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The foreach casts each root item to Node, and only exact class ID matches are kept.
        /// </summary>
        public List<Node> GetNodesByClassID(ushort classID)
        {
            var nodes = new List<Node>();

            foreach (Node node in this.RootNodeCollection) {
                if (node.ClassID == classID) {
                    nodes.Add(node);
                }
            }

            return nodes;
        }

        /// <summary>
        /// Turns the class ID into a class name and keeps every tree node that reports
        /// compatibility with it.
        /// </summary>
        public List<Node> GetCompatibleNodesByClassID(ushort classID)
        {
            var matchingNodes = new List<Node>();

            var className = _products.GetClassNameFromClassID(classID);

            foreach (var node in this.RootNodeCollection.AllNodes) {
                if (node.IsClassCompatible(className)) {
                    matchingNodes.Add(node);
                }
            }

            return matchingNodes;
        }

        /// <summary>
        /// Checks the venue and physical network for the given address.
        /// </summary>
        /// <param name="address">The address to check for</param>
        /// <returns>true - if the address is available</returns>
        public bool IsHiQnetAddressAvailable(ushort address)
        {
            // The engine checks both the venue and the physical network.
            return _engine.IsHiQnetAddressAvailable(address);
        }

        /// <summary>
        /// Checks the venue and physical network to see if the device at a given address
        /// is locked by Access Control.
        /// </summary>
        /// <param name="nodeAddress">The address to check on</param>
        /// <returns>boolean - true if the device is locked</returns>
        public bool IsDeviceLocked(ushort nodeAddress)
        {
            // Addresses 0 and 65535 are never treated as locked.
            if (nodeAddress == 0 || nodeAddress == 65535) {
                return false;
            }
            return _engine.IsDeviceLocked(nodeAddress, false);
        }

        /// <summary>
        /// Recurses into nested collections and stops at the first locked node.
        /// </summary>
        public bool DoesNodeCollectionContainLockedDevice(NodeCollection nc)
        {
            foreach (var node in nc.Collection) {
                if (node is Node) {
                    var v = node as Node;

                    if (this.IsDeviceLocked(v.Address)) {
                        // then we need everyone in this collection to be updated
                        return true;
                    }
                } else if (node is NodeCollection && DoesNodeCollectionContainLockedDevice(node as NodeCollection)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Recursively counts Node instances by their Online flag. Passive and other items count in
        /// neither total.
        /// </summary>
        public void CountNodesInNodeCollection(NodeCollection nc, out int numOnline, out int numOffline)
        {
            numOnline = 0;
            numOffline = 0;
            foreach (var node in nc.Collection) {
                if (node is Node) {
                    Node venueNode = node as Node;
                    if (venueNode.Online) {
                        numOnline++;
                    } else {
                        numOffline++;
                    }
                } else if (node is NodeCollection) {
                    int offline, online;
                    CountNodesInNodeCollection(node as NodeCollection, out online, out offline);
                    numOnline += online;
                    numOffline += offline;
                }
            }
        }

        /// <summary>
        /// Returns true if the node address is on the network
        /// </summary>
        /// <param name="nodeAddress">hiQnet address of node</param>
        /// <returns>Boolean</returns>
        public bool IsNodeOnline(ushort nodeAddress)
        {
            // In the IsPerformanceManager case, while the state machine is in the device-sync
            // workflow, every address reports offline.
            if (ApplicationState.IsPerformanceManager) {
                var stateMachine = Caliburn.Micro.IoC.Get<IStateMachine>();
                if (stateMachine.IsInMode(PMPreShowWorkflow.DeviceSyncWorkflow)) {
                    return false;
                }
            }
            var node = _discoveryManager.GetOnlineNode(nodeAddress);
            return (node != null);
        }

        /// <summary>
        /// This decides if we can enter into one of the On-Line modes.
        /// If The FlatNodes IOrderedTable contains any offline nodes, we need to go to assign mode first.
        /// </summary>
        public bool AllowProceedOnlineModes(out List<MatchDevicesTask> tasksRemaining)
        {
            tasksRemaining = null;

            foreach (var device in _flatNodes.Values) {
                var venueNode = device as Node;
                if (venueNode != null) {
                    var oNode = _discoveryManager.GetOnlineNode(venueNode.Address);
                    if (oNode != null ) {
                        if (!MD5HashPassword.IsEmpty(oNode.AdminPassword) ) {
                            tasksRemaining = AddTaskToRemaining(tasksRemaining, venueNode, oNode,
                                                MatchDevicesTask.MATCH_DEVICES_REASON.ACCESS_CONTROL_CONFLICT);
                            continue;
                        }
                        if ( !IsEquivalentClassName(oNode.ClassName,venueNode.ClassName)) {
                            tasksRemaining = AddTaskToRemaining(tasksRemaining, venueNode, oNode,
                                                MatchDevicesTask.MATCH_DEVICES_REASON.DEVICE_TYPE_CONFLICT);
                            continue;
                        }
                    }
                    if (!venueNode.IsMatched) {
                        tasksRemaining = AddTaskToRemaining(tasksRemaining, venueNode, null,
                        MatchDevicesTask.MATCH_DEVICES_REASON.MATCH_REQUIRED);
                    }
                }
            }

            //finished with for each node done happily.
            return tasksRemaining == null;
        }

        /// <summary>
        /// Gives the same yes-or-no answer as AllowProceedOnlineModes without building task text.
        /// Any Node that is unmatched, conflicts in class, or faces a password-protected online
        /// device makes it false.
        /// </summary>
        public bool CanExecuteOnlineModes {
            get {
                return !(from device in _flatNodes.Values
                        let venueNode = device as Node
                        where venueNode != null
                        let dNode = _discoveryManager.GetOnlineNode(venueNode.Address)
                        where (((dNode != null) && !IsEquivalentClassName(dNode.ClassName, venueNode.ClassName)) ||
                                !venueNode.IsMatched ||
                                (dNode != null && !MD5HashPassword.IsEmpty(dNode.AdminPassword)))
                        select dNode).Any();
            }
        }

        

        /// <summary>
        /// Creates the list on first use, so a null list in callers means nothing was added.
        /// </summary>
        private static List<MatchDevicesTask> AddTaskToRemaining(List<MatchDevicesTask> tasksRemaining, Node node, 
                                                IDetectedNode oNode, MatchDevicesTask.MATCH_DEVICES_REASON reason)
        {
            if (tasksRemaining == null) {
                tasksRemaining = new List<MatchDevicesTask>();
            }

            tasksRemaining.Add(new MatchDevicesTask(reason, node.Address, 
                                node.ClassName, oNode != null ? oNode.ClassName : null));
            return tasksRemaining;
        }

        /// <summary>
        /// Only venue devices are handled. Anything else is logged as a failure and left in place.
        /// </summary>
        public void RemoveElement(IVenueItem itemToRemove)
        {
            var addressItem = itemToRemove as IVenueDevice;
            TelnetLog.Assert(addressItem != null);
            if (addressItem != null) {
                RemoveNode(addressItem);
            } else {
                TelnetLog.Fail("Got a IVenueItem that RemoveElement does not know how to deal with");
            }
        }

        /// <summary>
        /// Removal events fire while the device is still in the tree. It then leaves its parent and
        /// the flat table and loses its handlers, and the removed events follow. The address is
        /// read before disposal so the disposing and disposed events can carry it.
        /// </summary>
        public void RemoveNode(IVenueDevice device)
        {
            if (device == null) { return; }
            var container = device.Parent as NodeCollection;
            var addressedNode = device as Node;
            if (NodeRemoving != null && addressedNode != null) {
                NodeRemoving(addressedNode);
            }
            if (ElementRemoving != null) {
                ElementRemoving(device);
            }

            if (container != null) {
                container.Remove(device);
            }
            FlatNodes.Remove(device.Key);
            if (addressedNode != null) {
                if (addressedNode.NodeManager != null) {
                    addressedNode.NodeManager.ObjectChanged -= NodeManager_ObjectChanged;
                } else {
                    TelnetLog.Fail("Node manager could not be found");
                }
                addressedNode.NodeDeviceLoadEvent -= Node_NodeDeviceLoadRequested;
                addressedNode.NodeNameChanged -= Node_NodeNameChanged;
            }
            if (NodeRemoved != null && addressedNode != null) {
                NodeRemoved(addressedNode);
            }
            if (ElementRemoved != null) {
                ElementRemoved(device);
            }


            ushort addr = 0;
            if (addressedNode != null) {
                addr = addressedNode.Address;
            }

            if (NodeDisposing != null && addressedNode != null) {
                NodeDisposing(addr);
            }

            device.Dispose();

            if (NodeDisposed != null && addressedNode != null) {
                NodeDisposed(addr);
            }
        }

        /// <summary>
        /// This method will be called when a networking device serial number query matches
        /// a node in the venue view and we need to update its address to the networking
        /// one.
        /// </summary>
        /// <param name="guid">the Hiqnet guid object</param>
        /// <param name="nodeAddress">the address of the responding device</param>
        internal void FindByGUIDAndUpdateVenueNodeAddress(GUID_BLOCK_TYPE guid, ushort nodeAddress)
        {
            if (_synchronizer != null && _synchronizer.InvokeRequired) {
                _synchronizer.BeginInvoke(new FindByGUIDAndUpdateVenueNodeAddressHandler(FindByGUIDAndUpdateVenueNodeAddress), new object[] { guid, nodeAddress });
                return;
            }

            var node = RootNodeCollection.FindByGUID(guid) as Node;

            if (node != null && node.Address != nodeAddress) {
                Instance.UpdateVenueNodeAddress(node.Key, nodeAddress);
            }
        }


        /// <summary>
        /// Only matched nodes push their name to the network.
        /// </summary>
        private void UpdateOnlineNodeName(Node n)
        {
            // Change name of online nodes
            if (n.IsMatched) {
                _discoveryManager.ChangeName(n.Address, n.Name);
            }
        }
        [Obsolete()] // Obsolete API -- do not use
        private void AddNodeToNodeCollection(IVenueDevice node, string folderPath, VenueData venueData, Point? location = null)
        {
            NodeCollection nc = GetFolder(folderPath);

            var nodeInfo = node as IBasicDeviceInfo;

            if (nc == null || nodeInfo == null) {
                return;
            }

            if (venueData.Room != String.Empty) {
                nc = GetRoom(nc, venueData);

                TelnetLog.Assert(nc != null);

                if (nc == null) { return; }
            }
            if (venueData.ContainerId != 0) {
                // The ID search covers the whole venue, not only the current folder.
                NodeCollection containerNc = FindContainerById(venueData.ContainerId);

                TelnetLog.Assert(containerNc != null);

                if (containerNc == null) {
                    if (String.IsNullOrEmpty(venueData.ContainerName)) {
                        TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.LOW,
                                   DateTime.Now, node.Key.ToString(),
                                   "ContainerID=" + venueData.ContainerId + " but ContainerName is empty.");
                    }
                    // Only rack-type devices and the one other container type tested here get a
                    // container created; any other device leaves containerNc null.
                    if (nodeInfo.IsRackType) {
                        containerNc = FindOrCreateRack(nc, venueData, nodeInfo.Model);
                    } else if ( nodeInfo.ContainerType == DeviceContainerType.VariOMNI) {
                        containerNc = FindOrCreateStackableSpeakerContainer(nc, venueData, false); //Variomni has 90x, so 90x maps.
                                                                                        //Other VariOMNIs will have 50x or 70x and will use min and max height params on HeightDimensionedContainer class, which
                                                                                        //are defined in Common.RALRAREXDevice.cs in CreateNewInstance method.
                    }
                }

                TelnetLog.Assert(containerNc != null);

                nc = containerNc;

                if (nodeInfo.IsRackType && nc is Rack) {
                    Rack rackContainer = nc as Rack;
                    TelnetLog.Assert(rackContainer != null);
                    if (rackContainer != null) {
                        // The rack is grown to fit the device. Example: position Y of 5 and a
                        // height of 2 units give 6. A rack with 4 rows is grown to 6.
                        ushort vertical = (ushort)(venueData.ContainerPosition.Y + nodeInfo.RackHeightUnits - 1);
                        if (vertical > rackContainer.GetRowCount(0)) {
                            rackContainer.SetNumSpaces(0, vertical);
                        }
                    }
                }
            }

            TelnetLog.Assert(nc != null);
            if (nc == null) {
                return;
            }

            // A device already in the target collection is logged and skipped.
            if (nc.Contains(node)) {
                var addressableDevice = node as IAddressableDevice;
                if (addressableDevice != null) {
                    TeltaNexLog.Log(addressableDevice.Address, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, "Duplicate Device", "Tried to add a device to the venue that already exists.  Action aborted. ");
                } else {
                    TeltaNexLog.Log(0, logType.WARNING, logCategory.SYSTEM, logPriority.MED, DateTime.Now, "Duplicate Device", "Tried to add a passive device to the venue that already exists.  Action aborted. ");
                }
                return;
            }

            if (location != null)
                nc.Insert((IVenueItem)node, (Point)location);
            else
                nc.Add(node);
        }

        /// <summary>
        /// Ensures a leading backslash, then looks the path up. The whole path is created when
        /// missing, and the lookup is repeated.
        /// </summary>
        private NodeCollection GetFolder(string path)
        {
            string usedPath = path;
            if (!usedPath.StartsWith(@"\")) {
                usedPath = @"\" + path;
            }
            NodeCollection nc = _engine.FindNodeCollectionByPath(usedPath);
            if (nc == null) {
                CreateAllNodeCollectionsForPath(usedPath, Point.Empty);
                nc = _engine.FindNodeCollectionByPath(usedPath);
                TelnetLog.Assert(nc != null);
            }

            return (nc);
        }

        /// <summary>
        /// Returns the first direct child room with this name, or creates and adds a new one under
        /// the parent.
        /// </summary>
        private RoomModel GetRoom(NodeCollection parent, VenueData venueData)
        {
            foreach (var obj in parent.Collection) {
                var room = obj as RoomModel;

                if (room != null && room.Name == venueData.Room) {
                    return room;
                }
            }

            // we didn't find this room, so create it from the new data
            var newRoom = new RoomModel(venueData.Room);
            AddNodeCollectionAtPath(newRoom, parent.Path);
            return (newRoom);
        }

        /// <summary>
        /// A rack parent is used as is. Otherwise a direct child rack with the stored name is
        /// reused, or a new rack is created. A missing name becomes the first free "Rack N". The
        /// stored ID is adopted only if no rack in the venue uses it, and virtual containers get a
        /// fixed product name and the stored GUID.
        /// </summary>
        private Rack FindOrCreateRack(NodeCollection parent, VenueData venueData, string productName)
        {
            var rack = parent as Rack;
            if (rack != null) {
                return rack;
            }

            foreach (var obj in parent.Collection) {
                rack = obj as Rack;

                if (rack != null && rack.Name == venueData.ContainerName) {
                    return rack;
                }
            }


            // we didn't find this rack, so create it from the new data
            string name = venueData.ContainerName;

            if (string.IsNullOrEmpty(name)) {
                name = Instance.GenerateUniqueName("Rack", parent);
            }

            rack = CreateRack(parent.Path, default(Point), name, productName);
            if (IsRackIdAvailable(venueData.ContainerId)) {
                rack.ID = venueData.ContainerId;
            }
            if (venueData.ContainerType == DeviceContainerType.Virtual) {
                rack.ProductName = "VRACK";
                rack.ContainerGuid = venueData.ContainerGuid;
            }

            return rack;
        }
        /// <summary>
        /// Same reuse-or-create order as for racks. New containers are flagged for automatic
        /// deletion and adopt the stored ID only if it is free across the venue.
        /// </summary>
        private StackableSpeakerContainer FindOrCreateStackableSpeakerContainer(NodeCollection parent, VenueData venueData, bool displayInvertYAxis)
        {
            var container = parent as StackableSpeakerContainer;
            if (container != null) {
                return container;
            }

            foreach (var obj in parent.Collection) {
                container = obj as StackableSpeakerContainer;

                if (container != null && container.Name == venueData.ContainerName) {
                    return container;
                }
            }

            container = AddContainer(parent.Path, default(Point), venueData.ContainerName, displayInvertYAxis);
            container.NeedsAutoDelete = true;
            if (IsContainerIdAvailable(venueData.ContainerId)) {
                container.ID = venueData.ContainerId;
            }
            return container;
        }

        /// <summary>
        /// Perform ad-hoc operations depending on application
        /// </summary>
        /// <param name="softwareVersion"></param>
        /// <param name="deviceState"></param>
        /// <param name="nodeAddress"></param>
        public void CheckDeviceState(string softwareVersion, uint deviceState, ushort nodeAddress)
        {
            if (softwareVersion == null) {
                // we don't need to do anything with this node.
                return;
            }

            if (!_syncRequestor.Suspended && !IsModalDialogUp) {
                _syncRequestor.Suspended = true;
                // The flash prompt also requires the device to be unlocked.
                if (((deviceState & (uint)enDeviceState.BFLSH) != 0) &&
                        !_messageTracker.WasMessageShown(nodeAddress, UserMessageTracker.UMT_Messages.MESSAGE_FLASH) &&
                        !IsDeviceLocked(nodeAddress)) {
                    // Clears the pending flash bit, because the prompt is being handled now.
                    _syncRequestor.OtherPopupNeeded &= ~2U;
                    if (m_fAskToLaunchFirmwareUpdate) {
                        // Marked as shown before asking, so declining does not cause the prompt to
                        // return for this address.
                        _messageTracker.SetShownMessageState(nodeAddress, UserMessageTracker.UMT_Messages.MESSAGE_FLASH, true);
                        var sb = new StringBuilder("Device ");
                        sb.Append(nodeAddress.ToString());
                        sb.Append(" needs flashing.  Do you want to launch the Firmware Update Wizard to upgrade firmware now?");
                        var dlg = new Dialog<Answer>(DialogType.YesNo, "Launch Firmware Update Wizard", sb.ToString(),
                                        new[] { Answer.Yes, Answer.No });
                        // GivenResponse is read right after the dialog is constructed.
                        if (dlg.GivenResponse == Answer.Yes) {
                            if (LaunchNWWindows != null) {
                                LaunchNWWindows.LaunchFirmwareUpdate();
                            }
                        } else {
                            // Declining stops further flash prompts for every device until
                            // m_fAskToLaunchFirmwareUpdate is set again.
                            m_fAskToLaunchFirmwareUpdate = false;
                        }
                    }
                }
                if (((deviceState & (uint)enDeviceState.BROOT) != 0) &&
                        !_messageTracker.WasMessageShown(nodeAddress, UserMessageTracker.UMT_Messages.MESSAGE_REBOOT)) {
                    // Clears the pending reboot bit.
                    _syncRequestor.OtherPopupNeeded &= ~4U;
                    _messageTracker.SetShownMessageState(nodeAddress, UserMessageTracker.UMT_Messages.MESSAGE_REBOOT, true);
                    var sb = new StringBuilder("Device ");
                    sb.Append(nodeAddress.ToString());
                    sb.Append(" needs to be rebooted. Do you want to launch ");
                    sb.Append(TeltaNexStrings.NETWORK_SETTINGS_DEVICES);
                    sb.Append(" to reboot the device now?");
                    var dlg = new Dialog<Answer>(DialogType.YesNo, "Launch " + TeltaNexStrings.NETWORK_SETTINGS_DEVICES, sb.ToString(),
                                new[] { Answer.Yes, Answer.No });
                    if (dlg.GivenResponse == Answer.Yes && LaunchNWWindows != null) {
                        LaunchNWWindows.LaunchNetworkingWizard(false, true);
                    }
                }
                // Sync resumes after both prompts, whatever the answers.
                _syncRequestor.Suspended = false;
            } else {
                if ((deviceState & (uint)enDeviceState.BFLSH) != 0) {
                    _syncRequestor.OtherPopupNeeded |= 2U;
                }
                if ((deviceState & (uint)enDeviceState.BROOT) != 0) {
                    _syncRequestor.OtherPopupNeeded |= 4U;
                }
            }

        }

        /// <summary>
        /// Firmware update check, quick and comprehensive
        /// </summary>
        /// <param name="nodeAddress">Address of the device to compare to available firmware</param>
        /// <returns>Recommended action to be taken</returns>
        public FirmwareStatus CheckFirmwareVersion(ushort nodeAddress)
        {
            IDetectedNode detectedNode = _discoveryManager.GetOnlineNode(nodeAddress);
            if (detectedNode == null) {
                return FirmwareStatus.NotAvailable;
            }
            Node venueNode = GetNodeByAddress(nodeAddress);
            if (venueNode == null || !venueNode.IsMatched) {
                return FirmwareStatus.MatchRequired;
            }

            if (IsDeviceLocked(nodeAddress)) {
                return FirmwareStatus.AccessControlLocked;
            }
            var londonNode = venueNode as ISoundwebLondonNode;
            if (londonNode != null) {
                TelnetLog.Assert(_RALRAREXFirmwareHelper != null);
                if (_RALRAREXFirmwareHelper != null) {
                    if (_RALRAREXFirmwareHelper.NeedsFirmwareUpdate(detectedNode, londonNode)) {
                        return FirmwareStatus.Incompatible;
                    }
                    return FirmwareStatus.Unknown;
                }
            }


            // Retrieve all the possible FirmwareUpdate package versions, then get the highest from these compared to the node's version
            var bundleInfos = _firmwareBundleHelper.FindDevicesBundles(detectedNode.ClassName);
            // bundleInfos is enumerated twice, once to size the array and once to fill it.
            var packageVersions = new string[bundleInfos.Count()];
            int infoIndex = 0;

            foreach (var info in bundleInfos) {
                packageVersions[infoIndex++] = info.version;
            }

            if (infoIndex > 0) {
                string highestPackageVersion = _firmwareBundleHelper.FindNewestVersion(packageVersions);
                string newestVersion = _firmwareBundleHelper.FindNewestVersion(new[] { highestPackageVersion, detectedNode.SoftwareVersion });

                // The versions are compared as exact strings against the newest one.
                if (detectedNode.SoftwareVersion != newestVersion) {
                    if (londonNode == null) {
                        return FirmwareStatus.Flash;
                    }
                    return FirmwareStatus.Incompatible;
                }
            }
            return FirmwareStatus.Unknown;
        }

        // the return value means whether the NM should respond to this message by instructing the INode to reread its node description.
        private bool Node_NodeDeviceLoadRequested(INode node, string filename)
        {
            if ((node == null) || (filename == null)) {
                return false;
            }

            RaiseNodeDeviceLoadEvent(node, filename);

            Node n = node as Node;

            using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(true))) {
                if (n._LoadXml(filename)) {
                    RequestSyncForLoadXml(n.Address);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Queues a firmware-check sync marked as coming from a complete venue load.
        /// </summary>
        public void RequestSyncForLoadXml(ushort address)
        {
            // reprogram the node (as this is how we indicate that we've changed the venue XML remotely).
            SyncRequest.Add(
                new SyncItem(address, SyncRequestType.FIRMWARE_CHECK, SyncReasonType.FromFile,
                                FileLoadReasonSubtype.LoadCompleteVenue));
        }

        /// <summary>
        /// Pushes the new name to the device if matched, sends an application-side name
        /// notification, then raises NodeNameChanged and ElementNameChanged.
        /// </summary>
        private void Node_NodeNameChanged(Node node, string oldName, string newName)
        {
            // Change name for online nodes
            UpdateOnlineNodeName(node);
            node.NodeManager.FireAppNotification(this, (ulong)SMaintNames.IQV22NODE_NAME);

            if (NodeNameChanged != null) {
                NodeNameChanged(node.Key);
            }
            if (ElementNameChanged != null) {
                ElementNameChanged(node, oldName, newName);
            }
        }

        /// <summary>
        /// Method that creates all the NodeCollections that represent the path given
        /// </summary>
        /// <param name="path">Path for NodeCollection to be inserted into</param>
        /// <param name="loc">NodeCollection's insertion location in the parent container</param>
        /// <param name="sz">NodeCollection's size when displayed on GUI</param>
        /// <param name="scroll">NodeCollection's scroll position on the GUI</param>
        /// <param name="scale">NodeCollection's scale level on the GUI</param>
        /// <returns></returns>
        public void CreateAllNodeCollectionsForPath(string path, Point loc, Size sz, Point scroll, double scale)
        {
            Rectangle venueViewRect = GetVenueViewRectangle();
            CreateAllNodeCollectionsForPath(path, loc, venueViewRect, sz, scroll, scale);
        }

        /// <summary>
        /// Determines whether any building exists in the venue.
        /// </summary>
        /// <returns>true = yes, false = no</returns>
        public bool DoesAnyVenueBuildingExist
        {
            get
            {
                var collection = this.RootNodeCollection.Collection;
                var buildingsInVenue = collection.OfType<IBuildingModel>();
    
                return ( buildingsInVenue.Count() == 0) ? false : true;

            }
        }

        /// <summary>
        /// The first and last split elements are skipped because paths begin and end with a
        /// backslash. Example: "\A\B\" creates A under the root and B under A. "\A\B" would create
        /// only A. Each new collection gets the display settings and raises NodeCollectionKeyAdded.
        /// </summary>
        private void CreateAllNodeCollectionsForPath(string path, Point loc, Rectangle venueViewRect, Size sz, Point scroll, double scale)
        {
            string[] pathElements = path.Split('\\');
            NodeCollection parentCollection = _engine.VenueNodes;

            for (int i = 1; i < pathElements.Length - 1; i++) {

                StringBuilder sb = new StringBuilder(parentCollection.Path);
                sb.Append(pathElements[i]);
                sb.Append("\\");

                NodeCollection currentCollection = parentCollection.FindCollection(sb.ToString());
                if (currentCollection == null) {
                    NodeCollection newCollection = new NodeCollection();
                    newCollection.Name = pathElements[i];
                    _engine.AddNodeCollectionAtPath(newCollection, parentCollection.Path);
                    newCollection.LocationHint = loc;
                    newCollection.Scale = scale;
                    newCollection.Size = sz;
                    newCollection.ScrollPos = scroll;

                    var kd = NodeCollectionKeyAdded;
                    if (kd != null) {
                         kd(newCollection.Key);
                    }
                    
                    parentCollection = newCollection;
                } else {
                    parentCollection = currentCollection;
                }
            }
        }

        /// <summary>
        /// Method that creates all the NodeCollections that represent the path given
        /// </summary>
        /// <param name="path">Path for NodeCollection to be inserted into</param>
        /// <param name="loc">NodeCollection's insertion location in the parent container</param>
        /// <returns></returns>
        private void CreateAllNodeCollectionsForPath(string path, Point loc)
        {
            // Defaults are an empty size, scroll at the origin and scale 0.3.
            CreateAllNodeCollectionsForPath(path, loc, new Size(), new Point(0, 0), 0.3);
        }

        /// <summary>
        /// A rack with ID 0, or with an ID a sibling rack already uses, gets the lowest free ID
        /// among its new siblings. Uniqueness here covers only the parent, unlike GetUniqueRackId.
        /// </summary>
        private void AddNodeCollectionAtPath(Rack rack, string parentPath)
        {
            var parentCollection = this.FindNodeCollectionByPath(parentPath);
            if (rack.ID == 0 || NodeCollectionContainsRack(parentCollection, rack.ID)) {
                for (ushort i = 1; i < UInt16.MaxValue; i++) {
                    if (!NodeCollectionContainsRack(parentCollection, i)) {
                        rack.ID = i;
                        break;
                    }
                }
            }

            _engine.AddNodeCollectionAtPath(rack, parentPath);

            var kd = NodeCollectionKeyAdded;
            if (kd != null) {
                 kd(rack.Key);
            }
        }

        /// <summary>
        /// Same sibling-only ID repair as for racks, against sibling StackableSpeakerContainer
        /// instances.
        /// </summary>
        private void AddNodeCollectionAtPath(StackableSpeakerContainer container, string parentPath)
        {
            NodeCollection parentCollection = FindNodeCollectionByPath(parentPath);
            if (container.ID == 0 || NodeCollectionHasContainerWithId(parentCollection, container.ID)) {
                for (ushort i = 1; i < UInt16.MaxValue; i++) {
                    if (!NodeCollectionHasContainerWithId(parentCollection, i)) {
                        container.ID = i;
                        break;
                    }
                }
            }
            _engine.AddNodeCollectionAtPath(container, parentPath);
            var kd = NodeCollectionKeyAdded;
            if (kd != null) {
                kd(container.Key);
            }
        }

        /// <summary>
        /// Same repair, again tested against sibling StackableSpeakerContainer instances.
        /// </summary>
        private void AddNodeCollectionAtPath(DistributedFill frontFill, string parentPath)
        {
            NodeCollection parentCollection = FindNodeCollectionByPath(parentPath);
            if (frontFill.ID == 0 || NodeCollectionHasContainerWithId(parentCollection, frontFill.ID)) {
                for (ushort i = 1; i < UInt16.MaxValue; i++) {
                    if (!NodeCollectionHasContainerWithId(parentCollection, i)) {
                        frontFill.ID = i;
                        break;
                    }
                }
            }
            _engine.AddNodeCollectionAtPath(frontFill, parentPath);
            var kd = NodeCollectionKeyAdded;
            if (kd != null) {
                kd(frontFill.Key);
            }
        }

        /// <summary>
        /// Checks direct children only.
        /// </summary>
        public bool NodeCollectionContainsRack(NodeCollection nc, ushort id)
        {
            foreach (var obj in nc.Collection) {
                var rack = obj as Rack;
                if (rack != null && rack.ID == id) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks direct children that are StackableSpeakerContainer only.
        /// </summary>
        public bool NodeCollectionHasContainerWithId(NodeCollection nc, ushort id)
        {
            foreach (var obj in nc.Collection) {
                var container = obj as StackableSpeakerContainer;
                if (container != null && container.ID == id) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses the typed overload by runtime type. Other collections go straight to the engine
        /// and raise NodeCollectionKeyAdded here.
        /// </summary>
        public void AddNodeCollectionAtPath(INodeCollection nodeCollection, string parentPath)
        {
            if (nodeCollection is Rack) {
                AddNodeCollectionAtPath((Rack)nodeCollection, parentPath);
            } else if (nodeCollection is StackableSpeakerContainer) {
                AddNodeCollectionAtPath((StackableSpeakerContainer)nodeCollection, parentPath);
            } else if (nodeCollection is DistributedFill) {
                AddNodeCollectionAtPath((DistributedFill)nodeCollection, parentPath);
            } else {
                // Added for PM Client to use NodeCollectionMgr.AddNodeCollectionAtPath to load NodeCollections
                _engine.AddNodeCollectionAtPath(nodeCollection, parentPath);
                var kd = NodeCollectionKeyAdded;
                if (kd != null) {
                     kd(nodeCollection.Key);
                }
            }
        }

        /// <summary>
        /// Forwards to AddNodeCollection.
        /// </summary>
        public void AddCollection(INodeCollection collection)
        {
            AddNodeCollection(collection);
        }

        /// <summary>
        /// Adds directly under the root and raises NodeCollectionKeyAdded.
        /// </summary>
        public void AddNodeCollection(INodeCollection nc)
        {
            _engine.VenueNodes.Add(nc);
            var kd = NodeCollectionKeyAdded;
            if (kd != null) {
                 kd(nc.Key);
            }
        }

        /// <summary>
        /// Detaches the item from any previous parent and appends it to the root. The flat table is
        /// not updated.
        /// </summary>
        public void AddSimpleItem(IVenueItem item)
        {
            INodeCollection parentCollection = item.Parent as INodeCollection;
            if (parentCollection != null) {
                parentCollection.Remove(item);
            }
            _engine.VenueNodes.Add(item);
            if (ElementAdded != null) {
                ElementAdded(item);
            }
        }

        /// <summary>
        /// Convenience function to indicate a removal is planned
        /// from the NodeCollectionManager's point of view (probably similar
        /// to a Delete but more appropriate at a higher level in the call-stack)
        /// </summary>
        /// <param name="item"></param>
        public void RemoveSimpleItem(IVenueItem item)
        {
            Delete(item);
        }

        /// <summary>
        /// Both suspensions stay active while the root's first child is deleted again and again
        /// until the root is empty. Then the flat table is cleared, which also drops devices not in
        /// the tree, matching is reset, and NodesCleared fires.
        /// </summary>
        public void ClearRootNodeCollection()
        {
            using(SuspendAction sa = new SuspendAction(SuspendAction.SuspendActionType.GENERATING_NEW_VENUE))
            using (SuspendAction sa2 = new SuspendAction(SuspendAction.SuspendActionType.START_STOP_NETWORK)) {
                while (_engine.VenueNodes.Collection.Count > 0) {

                    object o = _engine.VenueNodes.Collection[0];
                    if (o is Node) {
                        Delete(o as Node);
                    } else if (o is NodeCollection) {
                        Delete(o as NodeCollection);
                    } else if (o is PassiveDevice) {
                        // Casting to IVenueItem selects the simple Delete overload for passive
                        // devices.
                        Delete((IVenueItem)(o as PassiveDevice));
                    } else if (o is IVenueItem) {
                        Delete(o as IVenueItem);
                    }
                }

                FlatNodes.Clear();
                MatchingDevices = false;

                if (NodesCleared != null) {
                    NodesCleared();
                }
            }
        }

        /// <summary>
        /// Deletes the collection through Delete(NodeCollection).
        /// </summary>
        public void RemoveCollection(INodeCollection collection)
        {
            Delete(collection as NodeCollection);
            var kd = NodeCollectionKeyRemoved;
            if (kd != null) {
                kd(collection.Key);
            }
        }
        /// <summary>
        /// A collection with no parent, such as the root, cannot be deleted and throws. Children go
        /// first in the collection's deletion order, each through the overload for its type.
        /// Gridded collections then drop empty columns before the collection is detached, announced
        /// and disposed.
        /// </summary>
        public void Delete(NodeCollection nc)
        {
            NodeCollection parent = nc.Parent as NodeCollection;
            if (parent == null) {
                TelnetLog.Fail("NodeCollection.Parent is null");
                throw (new ArgumentNullException("nc.Parent is null in ncm.Delete()"));
            }

            var children = nc.GetChildrenInDeletionOrder();

            foreach (IVenueItem item in children) {
                 if (item is Node) {
                    Delete(item as Node);
                } else if (item is NodeCollection) {
                    Delete(item as NodeCollection);
                } else {
                    Delete(item);
                }
            }

            GriddedNodeCollection gnc = nc as GriddedNodeCollection;
            if( gnc != null) {
                gnc.RemoveEmptyColumns(true);
            }

            parent.Remove(nc);

            var kd = NodeCollectionKeyRemoved;
            if (kd != null) {
                 kd(nc.Key);
            }
            nc.Dispose();
        }

        /// <summary>
        /// Does nothing for items with no parent. Removal events surround the detach, and the item
        /// is disposed last.
        /// </summary>
        private void Delete(IVenueItem simpleItem)
        {
            NodeCollection parentCollection = simpleItem.Parent as NodeCollection;
            if (parentCollection != null && (simpleItem != null)) {
                if (ElementRemoving != null) {
                    ElementRemoving(simpleItem);
                }
                parentCollection.Remove(simpleItem);

                if (ElementRemoved != null) {
                    ElementRemoved(simpleItem);
                }
                simpleItem.Dispose();
            }
        }

        /// <summary>
        /// Detaches this class's handlers and sets IsRemoved before NodeRemoving, so handlers see
        /// the flag. Unlike RemoveNode, it raises no ElementRemoving, ElementRemoved, NodeDisposing
        /// or NodeDisposed.
        /// </summary>
        public void Delete(Node node)
        {
            NodeCollection parentCollection = node.Parent as NodeCollection;
            if (parentCollection != null && (node != null)) {
                node.NodeDeviceLoadEvent -= Node_NodeDeviceLoadRequested;
                node.NodeNameChanged -= Node_NodeNameChanged;
                node.NodeManager.ObjectChanged -= NodeManager_ObjectChanged;
                node.IsRemoved = true;
                if (NodeRemoving != null) {
                    NodeRemoving(node);
                }

                parentCollection.Remove(node);
                if (node.Key != null) {
                    FlatNodes.Remove(node.Key);
                }

                if (NodeRemoved != null) {
                    NodeRemoved(node);
                }

                node.Dispose();
            }
        }

        #endregion

        #region Collection related

        /// <summary>
        /// Tries "base 1", "base 2" and so on against the display names of direct child
        /// collections. With "Rack 1" and "Rack 2" present it returns "Rack 3". A null parent
        /// returns the base without a number.
        /// </summary>
        public string GenerateUniqueName(String nameBase, NodeCollection parentNC)
        {
            if (parentNC == null) {
                return (nameBase);
            }
            int n = 1;

            while (true) {
                bool unique = true;
                string result = nameBase + " " + n;

                foreach (var item in parentNC.Collection) {
                    var collection = item as NodeCollection;
                    if (collection != null && collection.DisplayName == result) {
                        unique = false;
                        break;
                    }
                }
                if (unique) { return (result); }
                ++n;
            }
        }
        /// <summary>
        /// Finds a name for a group that is unique within the given collection.
        /// </summary>
        /// <returns></returns>
        public static string FindUniqueNameForGroup(String nameRoot, NodeCollection nc)
        {
            // Delegates to the engine's naming rule.
            return SAEngine.FindUniqueNameForGroup(nameRoot, nc);
        }
        /// <summary>
        /// Used for quick import venue utility, excludes root
        /// </summary>
        /// <returns></returns>
        public List<NodeCollection> GetNodeCollectionList()
        {
            // All nested collections below the root, in pre-order.
            return GetNodeCollectionList(_engine.VenueNodes);
        }
        /// <summary>
        /// Used for quick import venue utility, excludes root
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        public List<NodeCollection> GetNodeCollectionList(NodeCollection nc)
        {
            // Pre-order walk that leaves out the root itself.
            var list = new List<NodeCollection>();
            RecurseCollection(nc, list);
            return (list);
        }

        /// <summary>
        /// Does nothing if either side refuses modification. Gridded targets take the item at the
        /// location when X is 0 to ColumnCount inclusive and Y is not negative; with 4 columns, X
        /// of 4 is accepted. Other targets append. The flat table is not touched.
        /// </summary>
        public void MoveNode(IVenueItem item, INodeCollection source, INodeCollection destination, Point location)
        {

            TelnetLog.Assert(source != null && destination != null);
            TelnetLog.Assert(source.Contains(item.Key));
            if (!source.CanModifyCollection || !destination.CanModifyCollection) {
                return;
            }

            source.Remove(item);

            var targetCollection = destination as IGriddedNodeCollection;

            if (targetCollection != null) {
                bool isValidLocationX = location.X >= 0 && location.X <= targetCollection.ColumnCount;
                bool isValidLocationY = location.Y >= 0;
                if (isValidLocationX && isValidLocationY != false) {
                    targetCollection.Insert(item, location);
                } else {
                    destination.Add(item);
                }
            } else {
                destination.Add(item);//Products can be moved to TravelingDistributed Cabinet container as passive device
            }

            if (ElementMoved != null) {
                ElementMoved(item, source.Key, destination.Key, location);
            }
        }
        #endregion

        #region Text support

        /// <summary>
        /// Returns the state of all venue nodes in a string.
        /// This is needed for testing whether the venue has
        /// changed or not.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces an indented dump of the whole tree, so two venue states can be compared as
            // text.
            var sb = new StringBuilder();
            sb.AppendLine(@"===== NodeCollectionManager =====");
            int level = 0;
            PrintCollectionContents(ref sb, this.RootNodeCollection, ref level);
            return (sb.ToString());
        }

        #endregion

        public void RevertToDefault()
        {
            // Same as ClearRootNodeCollection.
            ClearRootNodeCollection();
        }

        #region Local methods

        /// <summary>
        /// Level goes up on entry and back down in finally, even after an exception, which is
        /// appended to the dump. Nodes are printed one step deeper than their collection and before
        /// its sub-collections, with no line break added after each node.
        /// </summary>
        private  void PrintCollectionContents(ref StringBuilder sb, NodeCollection nc, ref int level)
        {
            try {
                ++level;
                for (int i = 0; i < level; ++i) { sb.Append("  "); }
                sb.Append(@"NodeCollection: ");
                sb.AppendLine(nc.Path);
                foreach (object o in nc.Collection) {
                    Node n = o as Node;
                    if (n != null) {
                        for (int i = 0; i <= level; ++i) { sb.Append("  "); }
                        sb.Append(n);
                    }
                }
                foreach (object o in nc.Collection) {
                    NodeCollection c = o as NodeCollection;
                    if (c != null) {
                        PrintCollectionContents(ref sb, c, ref level);
                    }
                }
            } catch(Exception ex) {
                sb.AppendLine(ex.ToString());
            } finally {
                --level;
            }
        }

        /// <summary>
        /// Checks to see if a NodeCollection is empty, and if so
        /// deletes it.
        /// </summary>
        /// <param name="path"></param>
        private  void CleanupEmptyNodeCollectionsInPath(string path)
        {
            // Deletes the collection at this path if it is empty, then repeats for its parent. The
            // walk stops at the root, a missing path or a non-empty collection.
            NodeCollection child = _engine.VenueNodes.FindCollection(path);
            if (child != _engine.VenueNodes && child != null && child.Collection.Count == 0) {
                string parentPath = child.ParentPath;
                Delete(child);
                CleanupEmptyNodeCollectionsInPath(parentPath);
            }
        }

        private void RecurseCollection(NodeCollection nc, List<NodeCollection> list)
        {
            // Collections whose path is a single backslash, the root, are left out of the list.
            if (nc.Path != @"\") { list.Add(nc); }
            foreach (var item in nc.Collection) {
                var collection = item as NodeCollection;
                if (collection != null) { RecurseCollection(collection, list); }
            }
        }
        #region Delegate wrappers for events in this class

        internal void FireCollectionDataChanged(ContainerEventArgs args)
        {
            // Raised inline with this manager as the sender.
            if (CollectionDataChanged != null) {
                CollectionDataChanged(this, args);
            }
        }
        #endregion

        private Rectangle GetVenueViewRectangle() {
            // Without an application, an empty rectangle is returned.
            if (_app != null) {
                return _app.GetCurrentVenueViewRectangle();
            } else {
                return Rectangle.Empty;
            }
        }
        #endregion
        #region The NodeCollectionManager's internal data.

        /// <summary>
        /// Returns the last element of the given path.
        /// </summary>
        public static String GetName(String path)
        {
            // A trailing backslash is added first, so the second-to-last split element is the
            // name. "\A\B" becomes "\A\B\" and gives "B". The root "\" gives an empty string.
            if (!path.EndsWith(@"\")) { path += @"\"; }

            char[] separators = @"\".ToCharArray();
            string[] elements = path.Split(separators);
            if (elements.Length == 0) { return (path); }
            return (elements[elements.Length - 2]);
        }

        /// <summary>
        /// Drops the last element and normalises to leading and trailing backslashes. "\A\B\" gives
        /// "\A\", and "\A\" gives "\".
        /// </summary>
        public static String GetParentPath(String path)
        {
            string[] separators = { @"\" };
            string[] elements = path.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            String parent = @"\";
            if (elements.Length > 1) {
                parent = String.Join(@"\", elements, 0, elements.Length - 1);
            }
            if (String.IsNullOrEmpty(parent)) {
                parent = @"\";
            }
            if (!parent.StartsWith(@"\")) {
                parent = @"\" + parent;
            }
            if (!parent.EndsWith(@"\")) {
                parent += @"\";
            }
            return (parent);
        }
        #endregion

        #region SATestEngine operations
        public IVenueDevice SATestEngine_InsertDevice(string productName, string path)
        {
            // Address 0 with a null reader selects the overload that allocates an address by
            // product type. The device is then added with the events raised.
            var device = CreateProduct("", productName, 0, null);

            AddNode(device, path, false, SyncReasonType.FromFile, FileLoadReasonSubtype.Test);
            return (device);
        }

        public void SATestEngine_RemoveDevice(IVenueDevice node)
        {
            // Goes through RemoveNode, so every removal and disposal event fires.
            RemoveNode(node);
        }
        #endregion

        #region Support for VisioStaticShape

        public void LoadPassives(IProductHost host, ProductInfoCollection _prodInfo)
        {
            // Delegates loading to PassiveDeviceLoader with the given host and product table.
            PassiveDeviceLoader.LoadPassiveDevices(host, _prodInfo);
        }

        public Dictionary<IVenueElementKey, IVenueDevice>.ValueCollection GetAllVenueDevices()
        {
            // A live view of the flat table. Adding or removing entries while it is being
            // enumerated makes the enumeration throw.
            return FlatNodes.Values;
        }

        #endregion

        public int MatchedDeviceCount {
            get {
                // Counts matched addressable devices in the flat table on each read.
                return GetAllVenueDevices().
                    OfType<IAddressableDevice>().
                    Where(x => x.IsMatched).
                    Count();
            }
        }

        public int OnlineDeviceCount {
            get {
                // Counts online INode entries in the flat table on each read.
                return GetAllVenueDevices().
                    OfType<INode>().
                    Where(x => x.Online).
                    Count();
            }
        }

        public IDetectedNode GetDiscoveredNode(ushort nodeID)
        {
            // Null-safe lookup: null when the discovery manager is missing or the device is not
            // online.
            if (DiscoveryManager != null) {
                return DiscoveryManager.GetOnlineNode(nodeID);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Set by the constructor and cleared by Dispose. GetVenueViewRectangle uses it when
        /// present.
        /// </summary>
        static IApplication _app = null;
        static Foundation.Interfaces.ISimpleApplication _simpleApp = null;
        /// <summary>
        /// The thread that discovery callbacks and raise helpers marshal to. Null disables that
        /// marshalling where the code checks for it.
        /// </summary>
        static System.ComponentModel.ISynchronizeInvoke _synchronizer = null;

        /// <summary>
        /// A task the user has to perform before the devices can go online.
        /// </summary>
        public class MatchDevicesTask
        {
            private MATCH_DEVICES_REASON _reason;
            private ushort _nodeID;
            private string _offlineClassName;
            private string _onlineClassName;

            /// <summary>
            /// Fixed at construction. A null online class name means no online device was involved.
            /// </summary>
            public MatchDevicesTask(MATCH_DEVICES_REASON reason, ushort nodeID, string offlineClassName, string onlineClassName)
            {
                TelnetLog.Assert(offlineClassName != null);
                _reason = reason;
                _nodeID = nodeID;
                _offlineClassName = offlineClassName;
                _onlineClassName = onlineClassName;
            }

            /// <summary>
            /// Writes the reason text, the address and the class names. Both class names are shown
            /// only when an online class exists and differs. The suggestion goes on its own line.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder();
                string suggestion = string.Empty;
                switch (_reason) {
                    case MATCH_DEVICES_REASON.MATCH_REQUIRED:
                        sb.Append("Device is unmatched. ");
                        suggestion = "  Match the device, or click the AutoMatch button.";
                        break;
                    case MATCH_DEVICES_REASON.DEVICE_TYPE_CONFLICT:
                        sb.Append("Device types conflict. ");
                        suggestion = "  Change the HiQnet address of either device.";
                        break;
                    case MATCH_DEVICES_REASON.ACCESS_CONTROL_CONFLICT:
                        sb.Append("Device is locked. ");
                        suggestion = "  Change the HiQnet address of the device on the venue view.";
                        break;
                    case MATCH_DEVICES_REASON.DEVICE_SETTINGS_CONFLICT:
                        sb.Append("Device configurations conflict. ");
                        suggestion = " Change the settings of the device on the venue view to match the discovered device.";
                        break;
                    default:
                        TelnetLog.Fail("default case reached");
                        break;
                }
                sb.Append("HiQnet Address: ");
                sb.Append(_nodeID.ToString());
                if (_onlineClassName != null && !_onlineClassName.Equals(_offlineClassName)) {
                    sb.Append(" Online device: ");
                    sb.Append(_onlineClassName);
                    sb.Append(" Offline device: ");
                    sb.Append(_offlineClassName);
                } else {
                    sb.Append(" ");
                    sb.Append(_offlineClassName);
                }
                sb.AppendLine();
                sb.Append(suggestion);
                return sb.ToString();
            }

            /// <summary>
            /// Uses the plural when there is more than one task and lists at most five. Seven tasks
            /// give five entries and a truncation line.
            /// </summary>
            public static string ReasonsToString(List<MatchDevicesTask> reasons)
            {
                var sb = new StringBuilder();
                sb.Append("Not all of the devices are matched, for the following reason");
                sb.AppendLine(reasons.Count > 1 ? "s." : ".");
                sb.AppendLine("Please perform the suggestions given before continuing online.");
                sb.AppendLine();
                int count = 0;
                foreach (var task in reasons) {
                    if (++count > 5) {
                        sb.AppendLine("...<truncated>...");
                        break;
                    }
                    sb.AppendLine(task.ToString());
                }
                return sb.ToString();
            }

            public enum MATCH_DEVICES_REASON
            {
                MATCH_REQUIRED = 0,
                DEVICE_TYPE_CONFLICT = 1,
                ACCESS_CONTROL_CONFLICT = 2,
                DEVICE_SETTINGS_CONFLICT = 3,
            }
        }

        /// <summary>
        /// Signature used to marshal FindByGUIDAndUpdateVenueNodeAddress.
        /// </summary>
        private delegate void FindByGUIDAndUpdateVenueNodeAddressHandler(GUID_BLOCK_TYPE guid, ushort nodeAddress);
        public delegate bool LoadVenueFileNodesCallback(object userContext);
        private delegate System.Windows.Forms.DialogResult MessageBoxShowHandler(System.Windows.Forms.IWin32Window owner, string text, string caption, System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon);
        /// <summary>
        /// Signature used by RaiseIsMatchedChanged to re-post itself.
        /// </summary>
        private delegate void RaiseIsMatchedChangedDelegate(IAddressableDevice node);
        /// <summary>
        /// Signature used by UpdateVenueNodeAddress to re-post itself.
        /// </summary>
        public delegate bool VenueNodeAddressChangedHandler(IVenueElementKey nodeKey, ushort nodeAddressNew);
        #endregion
    }
}
