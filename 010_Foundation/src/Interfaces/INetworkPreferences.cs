using System;
using System.Collections.Generic;
using System.Net.Configuration;
namespace Foundation.Interfaces
{
    /// <summary>
    /// Provides access to the major elements of the network preferences in the form that they are stored within the list box
    /// these are supplied as strings so that the caller can take them apart as required.
    /// </summary>
    public interface INetworkPreferences
    {
        /// <summary>
        /// Identity of this application on the network.
        /// </summary>
        Guid AppGuid { get; set; }
        String AppNodeName { get; set; }
 
        /// <summary>
        /// Items in this list take the form of "COM Port; bitspersecond" e.g. "COM1; 19200"
        /// </summary>
        List<string> ComPortInfo { get; set; }
        Boolean GoOnlineCheckedInfo { get; set; }
        /// <summary>
        /// Network address of the application, a ushort.
        /// </summary>
        ushort AppIQNetAddrInfo { get; set; }
        Boolean NoOffline { get; set; }
        /// <summary>
        /// Ethernet entries are kept as strings, as they appear in the list box.
        /// </summary>
        List<string> EthernetInfo { get; set; }
        List<IProxyInfo> ProxyInfo { get; set; }
        List<IStaticRouteItem> StaticRoutes { get; set; }
        /// <summary>
        /// ms between connections before time out will occur. This internal value is used by 
        /// the (H)iQnet code.
        /// </summary>
        int ConnectionTimeout { get; set; }
        /// <summary>
        /// ms while loading design files
        /// </summary>
        int LoadConfigTimeoutMS { get; set; }
        
        /// <summary>
        /// The vendor, product and version lists stay parallel, one entry per index; Add, Remove
        /// and Clear keep them together.
        /// </summary>
        List<string> USB20VendorID { get; set; }
        List<string> USB20ProductID { get; set; }
        List<string> USB20VersionNumber { get; set; }
        List<string> USB20AllowedVendorID { get; set; }
        List<string> USB20AlwaysSuggestVPV { get; set; }

        Boolean UseHiQnetListener { get; set; }
        Boolean ShowListenerButton { get; set; }
        bool ShowWarnings { get; set; }
        bool Tracing { get; set; }
        Boolean DeleteFirmwareUpdatesDirectory{get;set;}
        List<string> StreamDaStartValue { get; set; }
        Boolean EnableReaddressingButton { get; set; }
        /// <summary>
        /// Rate used for meter subscriptions.
        /// </summary>
        int MeterSubscriptionRate { get; set; }
        bool AutoRunNetworkTroubleshooter { get; set; }
        bool VenueView_AutoPopulateOnDisco { get; set; }
        /// <summary>
        /// Nullable: null means no choice has been stored yet.
        /// </summary>
        bool? SaveToDeviceNetwork { get; set; }
        Boolean AlwaysDeleteNetworkDesignFiles { get; set; }
        Boolean CoalesceMeterUpdates { get; set; }
        Boolean AutoAddDiscoveredDevices { get; set; }
        Boolean ShowDiscoveredDevicesDialog { get; set; }
        Boolean AutoGoToRunVenue { get; set; }

        void RemoveVendorProductVersion(string strVendorID, string strProductID, string strVersionNumber);
        void AddVendorProductVersion(string strVendorID, string strProductID, string strVersionNumber);
        void ClearVendorProductVersion();   // remove all entries in the VPV list
    }
}
