using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Foundation;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Settings and services the whole program reads: names, files and folders, how forms are
    /// shown, the modes the program's state machine runs in, and objects parts hand on to others.
    /// </summary>
    public static partial class TeltaNexApplication
    {
        #region Modes

        // The pre-show workflow holds the offline design tree at its root and the online control
        // tree under OnlineControl; the show is run under OperateShow.
        public static readonly Enum OFFLINE = PMOfflineDesign.RootMode;
        public static readonly Enum ADD_MODE = PMOfflineDesign.OfflineDesignMode;
        public static readonly Enum ONLINE = PMPreShowWorkflow.OnlineControl;
        public static readonly Enum ONLINE_WORKFLOW = PMPreShowWorkflow.OnlineControl;
        public static readonly Enum ONLINE_CONTROL = PMOnlineControl.RootMode;
        public static readonly Enum ONLINE_MONITOR = PMMainWorkflow.OperateShow;
        public static readonly Enum LIVE_MODE = PMMainWorkflow.OperateShow;

        #endregion

        #region Names, files and folders

        private static string _appName;

        /// <summary>
        /// The name the composition root gives the program; unless set, the product name.
        /// </summary>
        public static string AppName
        {
            get { return _appName ?? Application.ProductName; }
            set { _appName = value; }
        }

        private static string _helpNameSpace;

        /// <summary>
        /// The help file of the controls and panels; unless set, the program's help file.
        /// </summary>
        public static string HelpNameSpace
        {
            get { return _helpNameSpace ?? PerformanceManagerHelpNamespace; }
            set { _helpNameSpace = value; }
        }

        private static string _programHelpNamespace;

        /// <summary>
        /// The program's help file, beside the program unless set.
        /// </summary>
        public static string PerformanceManagerHelpNamespace
        {
            get { return _programHelpNamespace ?? Path.Combine(Application.StartupPath, AppName + ".chm"); }
            set { _programHelpNamespace = value; }
        }

        public static string GetAppPreferencesFileName
        {
            get { return "AppPreferences.xml"; }
        }

        public static string GetDeviceOrderFileName
        {
            get { return "DeviceOrder.xml"; }
        }

        public static string NetworkingFolderPath
        {
            get { return Path.Combine(Application.CommonAppDataPath, "Networking"); }
        }

        public static string ProxyConnectionsFilePath
        {
            get { return Path.Combine(NetworkingFolderPath, "ProxyConnections.xml"); }
        }

        #endregion

        #region Display

        public static FormTypes DeviceFormDisplayMode { get; set; }

        public static FormTypes ControlFormDisplayMode { get; set; }

        public static Color DesignerBackgroundColor
        {
            get { return SystemColors.Control; }
        }

        /// <summary>
        /// Room between the speakers of a distributed fill; side by side speakers touch.
        /// </summary>
        public static int DistributedFillPadding
        {
            get { return 10; }
        }

        public static int SideBySidePadding
        {
            get { return 0; }
        }

        /// <summary>
        /// The container kinds the venue lays out as collections (the kinds the node collection
        /// factory makes).
        /// </summary>
        public static readonly List<DeviceContainerType> SUPPORTED_CONTAINERS = new List<DeviceContainerType>
        {
            DeviceContainerType.Rack,
            DeviceContainerType.Array,
            DeviceContainerType.SpeakerArraySideBySide,
            DeviceContainerType.RoomSpeakerRow,
            DeviceContainerType.VirtualRack,
        };

        /// <summary>
        /// The pane menu items an auxiliary screen keeps (by command or item name).
        /// </summary>
        public static readonly List<string> SUPPORTED_AUXILIARY_SCREEN_CONTEXTMENU_ITEMS = new List<string> { "Close" };

        #endregion

        #region State

        /// <summary>
        /// True while the forms designer generates code, when controls must not run.
        /// </summary>
        public static bool InCodeDom { get; set; }

        public static bool InTorbevelMode { get; set; }

        /// <summary>
        /// The class ids of the devices that make up DPDA containers, as the product data names them.
        /// </summary>
        public static readonly List<ushort> DPDAClassIDs = new List<ushort>();

        /// <summary>
        /// True until the first DPDA container of the session has been shown its introduction.
        /// </summary>
        public static bool HaveNotAlreadySeenDPDA { get; set; } = true;

        public static IPropertyCategoryRegistry IPropertyCategoryRegistry { get; set; }

        /// <summary>
        /// The venue file's own store section, kept from reading to writing.
        /// </summary>
        public static VenueStorage VenueStorage { get; set; } = new VenueStorage();

        #endregion
    }
}
