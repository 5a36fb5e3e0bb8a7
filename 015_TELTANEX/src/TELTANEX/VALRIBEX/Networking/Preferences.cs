/*
 * Application-wide settings held as plain properties, each given a starting value in the
 * constructor so that a fresh object has empty lists rather than null ones. When XmlSerializer
 * loads a saved file, it builds the object through that constructor, so any element missing from
 * the file keeps its default. Copy pulls every per-object value from an IPreferences into this
 * object and gives each list a new instance through CopyList. Clone creates the runtime type and
 * runs the virtual Copy on it, so a derived class's override is used. The three USB20 vendor,
 * product and version lists are parallel: entry i of each describes one device, and the three
 * VendorProductVersion methods change all three lists together.
 */
namespace TELTANEX.VALRIBEX.Networking
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Xml.Serialization;

    using Foundation;
    using Foundation.Interfaces;

    /// <summary>
    /// The application preferences shared by the programs: network, panels, general settings,
    /// HiQnet string display and wiring. Saved with XmlSerializer through the derived class; the
    /// proxy and static-route lists are kept in their own files, so they are not serialized here.
    /// </summary>
    public class Preferences : ICloneable
    {
        /// <summary>
        /// Lists and strings start empty so callers can add to them or read them without null
        /// checks; any bool not set here starts false, and any number not set here starts at 0.
        /// </summary>
        public Preferences()
        {
            LogPrefs = new LogPrefs();
            SyncPrefs = new SyncPreferences();
            AppNodeName = string.Empty;
            ComPortInfo = new List<string>();
            EthernetInfo = new List<string>();
            ProxyInfo = new List<IProxyInfo>();
            StaticRoutes = new List<IStaticRouteItem>();
            USB20VendorID = new List<string>();
            USB20ProductID = new List<string>();
            USB20VersionNumber = new List<string>();
            USB20AllowedVendorID = new List<string>();
            USB20AlwaysSuggestVPV = new List<string>();
            StreamDaStartValue = new List<string>();
            QATItems = new List<string>();
            TourMgrQATItems = new List<string>();
            TabletModeQATItems = new List<string>();
            DefaultStartDirectory = string.Empty;
            LastOpenedVenueFile = string.Empty;
            DefaultMediaFolder = string.Empty;
            BLUBusDisplayGridLayout = string.Empty;
            BytePrefix = string.Empty;
            // A single space, unlike the other string settings, which start empty.
            ByteSeparator = " ";
            // LoadConfigTimeoutMS starts at 30000 milliseconds, which is 30 seconds;
            // ConnectionTimeout starts at 5000.
            ConnectionTimeout = 5000;
            LoadConfigTimeoutMS = 30000;
            MeterSubscriptionRate = 100;
            DevicePanel_DefaultMode = FormTypes.DEVICE_PANEL;
            // These warning and feature switches start on; every other bool stays off until it is
            // loaded or set.
            ShowWarnings = true;
            EnableSave = true;
            WarnChangeResolution = true;
            ShowHiQnetAppWarning = true;
            ShowCrashReporterLegal = true;
            // WindowSize is not set here, so it stays at the Size default of 0 by 0.
            CustomPanel_GridSize = new Size(8, 8);
            ShowCustomPanelPresetWarning = true;
            ShowDPIWarning = true;
            ShowPropagateToPanelWarning = true;
        }

        /// <summary>
        /// A debugging choice kept for the session only (not saved): when false, bandpass
        /// containers hide the bandpasses of amplifiers that are offline.
        /// </summary>
        public static bool ShowOfflineBandpasses { get; set; }

        /// <summary>
        /// Must stay non-null: Copy calls Copy on this object and on the one read from pref, so a
        /// null on either side throws NullReferenceException.
        /// </summary>
        public LogPrefs LogPrefs { get; set; }
        public SyncPreferences SyncPrefs { get; set; }
        public string BLUBusDisplayGridLayout { get; set; }
        public bool LuaEditorFlyoutOpen { get; set; }
        public bool IsSelfHealingByAAEnabled { get; set; }

        #region INetworkPreferences

        public Guid AppGuid { get; set; }
        public string AppNodeName { get; set; }
        public List<string> ComPortInfo { get; set; }
        public bool GoOnlineCheckedInfo { get; set; }
        public ushort AppIQNetAddrInfo { get; set; }
        public bool NoOffline { get; set; }
        public List<string> EthernetInfo { get; set; }

        /// <summary>
        /// XmlSerializer neither writes nor reads these two lists, and it cannot serialize
        /// interface element types in any case. After a load they hold the constructor's empty
        /// lists until they are filled from their own files.
        /// </summary>
        [XmlIgnore]
        public List<IProxyInfo> ProxyInfo { get; set; }

        [XmlIgnore]
        public List<IStaticRouteItem> StaticRoutes { get; set; }

        public int ConnectionTimeout { get; set; }
        public int LoadConfigTimeoutMS { get; set; }
        /// <summary>
        /// Parallel with USB20ProductID and USB20VersionNumber: the three must keep equal counts.
        /// USB20AllowedVendorID and USB20AlwaysSuggestVPV are independent lists and are not part of
        /// that triple.
        /// </summary>
        public List<string> USB20VendorID { get; set; }
        public List<string> USB20ProductID { get; set; }
        public List<string> USB20VersionNumber { get; set; }
        public List<string> USB20AllowedVendorID { get; set; }
        public List<string> USB20AlwaysSuggestVPV { get; set; }
        public bool UseHiQnetListener { get; set; }
        public bool ShowListenerButton { get; set; }
        public bool ShowWarnings { get; set; }
        public bool Tracing { get; set; }
        public bool DeleteFirmwareUpdatesDirectory { get; set; }
        public List<string> StreamDaStartValue { get; set; }
        public bool EnableReaddressingButton { get; set; }
        public int MeterSubscriptionRate { get; set; }
        public bool AutoRunNetworkTroubleshooter { get; set; }
        public bool VenueView_AutoPopulateOnDisco { get; set; }
        /// <summary>
        /// Nullable, so null is carried through serialization and Copy as a third state, distinct
        /// from false.
        /// </summary>
        public bool? SaveToDeviceNetwork { get; set; }
        public bool AlwaysDeleteNetworkDesignFiles { get; set; }
        public bool CoalesceMeterUpdates { get; set; }
        public bool AutoAddDiscoveredDevices { get; set; }
        public bool ShowDiscoveredDevicesDialog { get; set; }
        public bool AutoGoToRunVenue { get; set; }

        /// <summary>
        /// Removes every entry whose vendor, product and version all match, from the three
        /// parallel lists together.
        /// </summary>
        public void RemoveVendorProductVersion(string strVendorID, string strProductID, string strVersionNumber)
        {
            // The loop walks backwards so that RemoveAt does not shift entries that are still to
            // be checked. For example, with matches at indexes 1 and 2 of three entries, i=2 is
            // removed, then i=1. A forward walk would move the old entry 2 into slot 1 and skip
            // it. If the product or version list is shorter than USB20VendorID, indexing throws
            // ArgumentOutOfRangeException.
            for (int i = USB20VendorID.Count - 1; i >= 0; i--)
            {
                // String == is an ordinal, case-sensitive comparison, so "abcd" does not match
                // "ABCD"; null arguments match null entries.
                if (USB20VendorID[i] == strVendorID && USB20ProductID[i] == strProductID && USB20VersionNumber[i] == strVersionNumber)
                {
                    USB20VendorID.RemoveAt(i);
                    USB20ProductID.RemoveAt(i);
                    USB20VersionNumber.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Appends to all three lists so that the new entry has the same index in each. There is no
        /// duplicate check: adding the same triple twice gives two entries, and a later Remove
        /// deletes both.
        /// </summary>
        public void AddVendorProductVersion(string strVendorID, string strProductID, string strVersionNumber)
        {
            USB20VendorID.Add(strVendorID);
            USB20ProductID.Add(strProductID);
            USB20VersionNumber.Add(strVersionNumber);
        }

        /// <summary>
        /// Only the triple is emptied; USB20AllowedVendorID and USB20AlwaysSuggestVPV keep their
        /// entries.
        /// </summary>
        public void ClearVendorProductVersion()
        {
            USB20VendorID.Clear();
            USB20ProductID.Clear();
            USB20VersionNumber.Clear();
        }

        #endregion

        #region IVenueViewPrefs, IPanelPreferences, IWiringPreferences, IRealTimeLassoPreferences

        public bool TabletMode { get; set; }
        public bool VenueView_ShowHiQnetAddress { get; set; }
        public bool VenueView_ShowIPAddress { get; set; }
        public bool DockPanels { get; set; }
        public FormTypes DevicePanel_DefaultMode { get; set; }
        public bool RecycleDevicePanel { get; set; }
        public bool RecycleControlPanel { get; set; }
        public bool NoDiagonals { get; set; }
        public bool DynamicMetersHidden { get; set; }
        public bool SuppressSubConfigurationWarningDialog { get; set; }
        public bool ShowLogicRunOrder { get; set; }
        public bool RealTimeLassoSelection { get; set; }

        #endregion

        #region IHiQnetStringPreferences

        public bool SerialConnection { get; set; }
        public bool DisplayMessageInHex { get; set; }
        public string BytePrefix { get; set; }
        public string ByteSeparator { get; set; }
        public bool ValuePlaceholder { get; set; }
        public ushort SourceAddress { get; set; }

        #endregion

        #region IGeneralSettingsPreferences, IAutoSaveSettings

        public bool ConvertQtoBandwidth { get; set; }
        public bool CompressedFileFormat { get; set; }
        public Size WindowSize { get; set; }
        public string DefaultStartDirectory { get; set; }
        public bool WarnChangeResolution { get; set; }

        /// <summary>
        /// Read-only: export to the clipboard stays off.
        /// </summary>
        public bool EnableHiQExportParameterClipboards
        {
            // There is no setter, so XmlSerializer does not save this property and Copy does not
            // carry it; every instance reports false.
            get { return false; }
        }

        public bool EnableSave { get; set; }
        public List<string> QATItems { get; set; }
        public List<string> TourMgrQATItems { get; set; }
        public List<string> TabletModeQATItems { get; set; }
        public string LastOpenedVenueFile { get; set; }
        public bool LoadVenueFileOnStartup { get; set; }
        public bool ShowNavigatorWindow { get; set; }
        public bool ShowChangeRackAddress { get; set; }
        public bool DPDAGroundstacksUseColRowNumbering { get; set; }
        public bool ApplyToAllDevices { get; set; }
        public bool ShowHiQnetAppWarning { get; set; }

        /// <summary>
        /// Read-only: huge panels are not supported.
        /// </summary>
        public bool SupportHugePanels
        {
            // Like EnableHiQExportParameterClipboards, this is fixed at false and is neither
            // serialized nor copied.
            get { return false; }
        }

        public bool DisplayAddressesInHex { get; set; }
        public bool DisplayObjectAddressInOctalForm { get; set; }
        public bool ShowCrashReporterLegal { get; set; }
        public bool AllowCrashReporting { get; set; }
        public bool AllowTelnet { get; set; }
        public bool AllowDeviceExplorerVerbosity { get; set; }
        public string DefaultMediaFolder { get; set; }
        public bool EnableAutoSave { get; set; }
        public ushort AutoSaveInterval { get; set; }

        #endregion

        #region ICustomControlPanelPreferences, IDebugToolsPreferences, IApplicationCrashData

        public Size CustomPanel_GridSize { get; set; }
        public bool CustomPanel_ShowGrid { get; set; }
        public bool CustomPanel_SnapToGrid { get; set; }
        public bool CustomPanel_SnapLines { get; set; }
        public bool ShowCustomPanelPresetWarning { get; set; }
        public bool ShowDPIWarning { get; set; }
        public bool ShowPropagateToPanelWarning { get; set; }
        public bool EnableControlTransparency { get; set; }
        public bool DisplayUtilitiesMenu { get; set; }
        public bool IsApplicationClosed { get; set; }

        #endregion

        /// <summary>
        /// Copies the shared preference values of pref into this object. Lists are copied, not
        /// shared, so a working copy can be compared with the live one.
        /// </summary>
        public virtual void Copy(IPreferences pref)
        {
            // The existing LogPrefs and SyncPrefs objects are kept, and Copy is called on them
            // instead of assigning pref's instances, so this object never shares those two objects
            // with pref.
            LogPrefs.Copy(pref.LogPrefs);
            SyncPrefs.Copy(pref.SyncPrefs);
            BLUBusDisplayGridLayout = pref.BLUBusDisplayGridLayout;
            LuaEditorFlyoutOpen = pref.LuaEditorFlyoutOpen;
            IsSelfHealingByAAEnabled = pref.IsSelfHealingByAAEnabled;

            // Value types and strings are assigned directly; strings cannot be changed in place,
            // so sharing them with pref is harmless.
            AppGuid = pref.AppGuid;
            AppNodeName = pref.AppNodeName;
            // CopyList gives a new list, so adding to or removing from this list leaves pref's
            // list unchanged.
            ComPortInfo = CopyList(pref.ComPortInfo);
            GoOnlineCheckedInfo = pref.GoOnlineCheckedInfo;
            AppIQNetAddrInfo = pref.AppIQNetAddrInfo;
            NoOffline = pref.NoOffline;
            EthernetInfo = CopyList(pref.EthernetInfo);
            // The list is new, but the items are the same references as in pref, so changing an
            // item's properties, such as IsActive, shows in both objects.
            ProxyInfo = CopyList(pref.ProxyInfo);
            StaticRoutes = CopyList(pref.StaticRoutes);
            ConnectionTimeout = pref.ConnectionTimeout;
            LoadConfigTimeoutMS = pref.LoadConfigTimeoutMS;
            // Each of the three parallel lists is copied whole, so their entries stay aligned in
            // the copy.
            USB20VendorID = CopyList(pref.USB20VendorID);
            USB20ProductID = CopyList(pref.USB20ProductID);
            USB20VersionNumber = CopyList(pref.USB20VersionNumber);
            USB20AllowedVendorID = CopyList(pref.USB20AllowedVendorID);
            USB20AlwaysSuggestVPV = CopyList(pref.USB20AlwaysSuggestVPV);
            UseHiQnetListener = pref.UseHiQnetListener;
            ShowListenerButton = pref.ShowListenerButton;
            ShowWarnings = pref.ShowWarnings;
            Tracing = pref.Tracing;
            DeleteFirmwareUpdatesDirectory = pref.DeleteFirmwareUpdatesDirectory;
            StreamDaStartValue = CopyList(pref.StreamDaStartValue);
            EnableReaddressingButton = pref.EnableReaddressingButton;
            MeterSubscriptionRate = pref.MeterSubscriptionRate;
            AutoRunNetworkTroubleshooter = pref.AutoRunNetworkTroubleshooter;
            VenueView_AutoPopulateOnDisco = pref.VenueView_AutoPopulateOnDisco;
            SaveToDeviceNetwork = pref.SaveToDeviceNetwork;
            AlwaysDeleteNetworkDesignFiles = pref.AlwaysDeleteNetworkDesignFiles;
            CoalesceMeterUpdates = pref.CoalesceMeterUpdates;
            AutoAddDiscoveredDevices = pref.AutoAddDiscoveredDevices;
            ShowDiscoveredDevicesDialog = pref.ShowDiscoveredDevicesDialog;
            AutoGoToRunVenue = pref.AutoGoToRunVenue;

            TabletMode = pref.TabletMode;
            VenueView_ShowHiQnetAddress = pref.VenueView_ShowHiQnetAddress;
            VenueView_ShowIPAddress = pref.VenueView_ShowIPAddress;
            DockPanels = pref.DockPanels;
            DevicePanel_DefaultMode = pref.DevicePanel_DefaultMode;
            RecycleDevicePanel = pref.RecycleDevicePanel;
            RecycleControlPanel = pref.RecycleControlPanel;
            NoDiagonals = pref.NoDiagonals;
            DynamicMetersHidden = pref.DynamicMetersHidden;
            SuppressSubConfigurationWarningDialog = pref.SuppressSubConfigurationWarningDialog;
            ShowLogicRunOrder = pref.ShowLogicRunOrder;
            RealTimeLassoSelection = pref.RealTimeLassoSelection;

            SerialConnection = pref.SerialConnection;
            DisplayMessageInHex = pref.DisplayMessageInHex;
            BytePrefix = pref.BytePrefix;
            ByteSeparator = pref.ByteSeparator;
            ValuePlaceholder = pref.ValuePlaceholder;
            SourceAddress = pref.SourceAddress;

            ConvertQtoBandwidth = pref.ConvertQtoBandwidth;
            CompressedFileFormat = pref.CompressedFileFormat;
            // Size is a struct, so the copy is independent of pref.
            WindowSize = pref.WindowSize;
            DefaultStartDirectory = pref.DefaultStartDirectory;
            WarnChangeResolution = pref.WarnChangeResolution;
            EnableSave = pref.EnableSave;
            QATItems = CopyList(pref.QATItems);
            TourMgrQATItems = CopyList(pref.TourMgrQATItems);
            TabletModeQATItems = CopyList(pref.TabletModeQATItems);
            LastOpenedVenueFile = pref.LastOpenedVenueFile;
            LoadVenueFileOnStartup = pref.LoadVenueFileOnStartup;
            ShowNavigatorWindow = pref.ShowNavigatorWindow;
            ShowChangeRackAddress = pref.ShowChangeRackAddress;
            DPDAGroundstacksUseColRowNumbering = pref.DPDAGroundstacksUseColRowNumbering;
            ApplyToAllDevices = pref.ApplyToAllDevices;
            ShowHiQnetAppWarning = pref.ShowHiQnetAppWarning;
            DisplayAddressesInHex = pref.DisplayAddressesInHex;
            DisplayObjectAddressInOctalForm = pref.DisplayObjectAddressInOctalForm;
            ShowCrashReporterLegal = pref.ShowCrashReporterLegal;
            AllowCrashReporting = pref.AllowCrashReporting;
            AllowTelnet = pref.AllowTelnet;
            AllowDeviceExplorerVerbosity = pref.AllowDeviceExplorerVerbosity;
            DefaultMediaFolder = pref.DefaultMediaFolder;
            EnableAutoSave = pref.EnableAutoSave;
            AutoSaveInterval = pref.AutoSaveInterval;

            CustomPanel_GridSize = pref.CustomPanel_GridSize;
            CustomPanel_ShowGrid = pref.CustomPanel_ShowGrid;
            CustomPanel_SnapToGrid = pref.CustomPanel_SnapToGrid;
            CustomPanel_SnapLines = pref.CustomPanel_SnapLines;
            ShowCustomPanelPresetWarning = pref.ShowCustomPanelPresetWarning;
            ShowDPIWarning = pref.ShowDPIWarning;
            ShowPropagateToPanelWarning = pref.ShowPropagateToPanelWarning;
            EnableControlTransparency = pref.EnableControlTransparency;
            DisplayUtilitiesMenu = pref.DisplayUtilitiesMenu;
            // The static ShowOfflineBandpasses is not per object and is not copied, and neither
            // are the two read-only properties.
            IsApplicationClosed = pref.IsApplicationClosed;
        }

        /// <summary>
        /// A new object of the same type holding a copy of these values.
        /// </summary>
        public object Clone()
        {
            // Using the runtime type means a derived instance clones into the same derived type.
            // That type needs a public parameterless constructor, or Activator.CreateInstance
            // throws. The constructor defaults are then overwritten by Copy.
            var clone = (Preferences)Activator.CreateInstance(GetType());
            // The cast succeeds only if the runtime type implements IPreferences; otherwise it
            // throws InvalidCastException. Because Copy is virtual, a derived override copies its
            // own fields as well.
            clone.Copy((IPreferences)this);
            return clone;
        }

        private static List<T> CopyList<T>(List<T> list)
        {
            // A null list stays null rather than becoming empty, so a null on pref gives a null
            // here, unlike the constructor default. The elements themselves are copied by
            // reference.
            return list == null ? null : new List<T>(list);
        }
    }
}
