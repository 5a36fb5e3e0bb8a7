namespace Foundation.Interfaces
{
	/// <summary>
	/// Defines a class for the purpose of implementing factory objects
	/// for products.
	/// </summary>
	public interface IProductInfo : ILinqXml
	{
      bool AllowsNameChange { get; }
      string AssemblyClassName { get; set; }
      string Brand { get; }
      DeviceCategory Category { get; }
      System.Collections.Generic.List<string> ChildDevices { get; }
      DeviceContainerType ContainerType { get; set; }
      string DefaultPanelName { get; }
      IDeviceInfo DeviceInfo { get; set; }
      string DllFileName { get; set; }
      string GroupName { get; set; }
      bool HasAvb { get; }
      bool HasAvbPool { get; }
	  bool HasMediaPlayer { get; }
      bool HasScheduler { get; }
      bool ImplementsVenueData { get; }
      bool ImplementsVenueDataV3 { get; }
      bool IsComposite { get; }
      bool IsGeneric { get; }
      bool IsPassive { get; }
      bool IsTourManagerDevice { get; }
      bool IsUsb { get; }
      void LoadDeviceInfo();
      /// <summary>
      /// Primary node class; SecondaryClassIDs and SecondaryClassNames list any further classes.
      /// </summary>
      ushort NodeClassID { get; }

      string NodeClassName { get; }
      ushort Order { get; }
      /// <summary>
      /// Index of this product's definition.
      /// </summary>
      uint ProductDefinitionIndex { get; set; }
      string ProductName { get; set; }
      /// <summary>
      /// Size of the device in rack units.
      /// </summary>
      double RackHeightUnits { get; }
      double RackWidthUnits { get; }
      ushort[] SecondaryClassIDs { get; set; }
      string[] SecondaryClassNames { get; set; }
      bool SupportsGrouping { get; }
      System.Drawing.Image ToolBoxImage { get; set; }
		string TreeViewImage { get; }
      string[] TreeViewImages { get; set; }
      /// <summary>
      /// Tells whether this product handles venue data for the given current version string; the V3
      /// form does the same for V3 data.
      /// </summary>
      bool VenueDataAware(string currentVersion);
      bool VenueDataV3Aware(string currentVersion);
      string VenueViewImage { get; set; }
      /// <summary>
      /// Defines the alternate image to use for a product.
      /// </summary>
      string AlternateImage { get; set; }
      /// <summary>
      /// Support for multiple firmware versions of a device.
      /// </summary>
      string VersionString { get; set; }
      /// <summary>
      /// Defines a string that describes the device.
      /// In the case of generic products, the raw XML is
      /// the string.
      /// </summary>
      string AboutDevice { get; }
      /// <summary>
      /// Indicates the product is a blank space on the rack
      /// that the user cannot modify.
      /// </summary>
      bool IsBlank { get; }
	  /// <summary>
	  /// If a device belongs to a specific PM Group (e.g. TwinTrack), that data resides here.
	  /// </summary>
      string PMGroup { get; }

      /// <summary>
      /// Versions of the AVB listener and talker blocks used by this device.
      /// </summary>
      ushort AvbListenerBlockVersion { get; }
      ushort AvbTalkerBlockVersion { get; }
   }
}
