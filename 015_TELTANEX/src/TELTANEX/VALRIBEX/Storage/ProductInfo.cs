/*
 * Holds a product's identity and takes most of its traits from an attached device description.
 * That description starts as an empty DeviceInfo and is replaced by LoadDeviceInfo when a matching
 * file is found. The image getters fall back from values set on the product to those in the
 * description. Venue-data support is gated on comparing the running version with a minimum taken
 * from the description. ToXml and FromXml carry the names, class ID, group and description, with
 * the description as the first child element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A product the program can place in a venue: its names and HiQnet class, the library that
    /// makes its devices, its images, and its device description (DeviceInfo), which most of the
    /// product's traits come from. The description is the file "Group.Product.deviceinfo" under
    /// the program's folder.
    /// </summary>
    public class ProductInfo : IProductInfo
    {
        private const string XML_ELEMENT = "ProductInfo";
        private const string DEVICE_INFO_EXTENSION = ".deviceinfo";

        /// <summary>
        /// The parameterless form gives empty names and node class ID 0.
        /// </summary>
        public ProductInfo()
            : this(string.Empty, 0, string.Empty)
        {
        }

        public ProductInfo(string productName, ushort nodeClassID, string nodeClassName)
        {
            ProductName = productName;
            NodeClassID = nodeClassID;
            NodeClassName = nodeClassName;
            // Starting with an empty description and empty arrays means the pass-through getters
            // and TreeViewImage can be read before LoadDeviceInfo or FromXml has run.
            DeviceInfo = new global::Utilities.DeviceInfo();
            SecondaryClassIDs = new ushort[0];
            SecondaryClassNames = new string[0];
            TreeViewImages = new string[0];
        }

        #region Names and creation

        public string ProductName { get; set; }
        public ushort NodeClassID { get; private set; }
        public string NodeClassName { get; private set; }
        public ushort[] SecondaryClassIDs { get; set; }
        public string[] SecondaryClassNames { get; set; }
        public string GroupName { get; set; }
        public uint ProductDefinitionIndex { get; set; }
        public string AssemblyClassName { get; set; }
        public string DllFileName { get; set; }
        public string VersionString { get; set; }

        #endregion

        #region Images

        private Image _toolBoxImage;

        /// <summary>
        /// The image set, else its description's toolbox image file; a blank image where the
        /// product has neither.
        /// </summary>
        public Image ToolBoxImage
        {
            get
            {
                // The image is built once and then cached; later changes to DeviceInfo do not
                // reset it. The file's existence is checked first, so a missing path yields a
                // blank 64 by 64 bitmap rather than an exception.
                if (_toolBoxImage == null)
                {
                    string file = DeviceInfo.ToolboxImage;
                    _toolBoxImage = !string.IsNullOrEmpty(file) && File.Exists(file) ? Image.FromFile(file) : new Bitmap(64, 64);
                }
                return _toolBoxImage;
            }
            set { _toolBoxImage = value; }
        }
        public string[] TreeViewImages { get; set; }
        public string VenueViewImage { get; set; }
        public string AlternateImage { get; set; }

        /// <summary>
        /// The first tree image the product names, else its description's.
        /// </summary>
        public string TreeViewImage
        {
            // With TreeViewImages {"a.png", "b.png"} this returns "a.png". With an empty or null
            // array it uses the description's image.
            get { return TreeViewImages != null && TreeViewImages.Length > 0 ? TreeViewImages[0] : DeviceInfo.TreeviewImage; }
        }

        public ushort Order { get { return DeviceInfo.Order; } }

        #endregion

        #region From the device description

        public IDeviceInfo DeviceInfo { get; set; }

        public bool AllowsNameChange { get { return DeviceInfo.AllowsNameChange; } }
        public string Brand { get { return DeviceInfo.Brand; } }
        public DeviceCategory Category { get { return DeviceInfo.Category; } }
        public List<string> ChildDevices { get { return DeviceInfo.ChildDevices; } }
        public string DefaultPanelName { get { return DeviceInfo.DefaultPanelName; } }
        public bool HasAvb { get { return DeviceInfo.HasAvb; } }
        public bool HasAvbPool { get { return DeviceInfo.HasAvbPool; } }
        public bool HasMediaPlayer { get { return DeviceInfo.HasMediaPlayer; } }
        public bool HasScheduler { get { return DeviceInfo.HasScheduler; } }
        public bool ImplementsVenueData { get { return DeviceInfo.ImplementsVenueData; } }
        public bool ImplementsVenueDataV3 { get { return DeviceInfo.ImplementsVenueDataV3; } }
        public bool IsComposite { get { return DeviceInfo.IsComposite; } }
        /// <summary>
        /// Generic is derived from whether the description names a generic speaker, not from a
        /// flag.
        /// </summary>
        public bool IsGeneric { get { return DeviceInfo.GenericSpeaker != null; } }
        public bool IsPassive { get { return DeviceInfo.IsPassive; } }
        public bool IsBlank { get { return DeviceInfo.IsBlank; } }
        public bool IsTourManagerDevice { get { return DeviceInfo.IsTourManagerDevice; } }
        public bool IsUsb { get { return DeviceInfo.IsUsb; } }
        public double RackHeightUnits { get { return DeviceInfo.RackHeightUnits; } }
        public double RackWidthUnits { get { return DeviceInfo.RackWidthUnits; } }
        public bool SupportsGrouping { get { return DeviceInfo.SupportsGrouping; } }
        public string AboutDevice { get { return DeviceInfo.AboutDevice; } }
        public string PMGroup { get { return DeviceInfo.PMGroup; } }
        public ushort AvbListenerBlockVersion { get { return DeviceInfo.AvbListenerBlockVersion; } }
        public ushort AvbTalkerBlockVersion { get { return DeviceInfo.AvbTalkerBlockVersion; } }

        public DeviceContainerType ContainerType
        {
            get { return DeviceInfo.ContainerType; }
            // The setter writes into the description object itself, so the value lives there
            // rather than on the product.
            set { DeviceInfo.ContainerType = value; }
        }

        /// <summary>
        /// True when the product keeps venue data and the program's version is at least the one
        /// its description names.
        /// </summary>
        public bool VenueDataAware(string currentVersion)
        {
            return ImplementsVenueData && IsAtLeast(currentVersion, DeviceInfo.VenueDataAwareVersion);
        }

        public bool VenueDataV3Aware(string currentVersion)
        {
            return ImplementsVenueDataV3 && IsAtLeast(currentVersion, DeviceInfo.VenueDataV3AwareVersion);
        }

        private static bool IsAtLeast(string version, string minimum)
        {
            Version current, required;
            // A missing or unparsable minimum imposes no limit and returns true. With a valid
            // minimum, an unparsable current version returns false. Unset version parts compare as
            // lower: current "2.1" against minimum "2.1.0" fails, while "2.1.0" against "2.1"
            // passes.
            if (string.IsNullOrEmpty(minimum) || !Version.TryParse(minimum, out required))
            {
                return true;
            }
            return Version.TryParse(version, out current) && current >= required;
        }

        /// <summary>
        /// Reads the product's description file, "Group.Product.deviceinfo" (or
        /// "Product.deviceinfo" without a group) anywhere under the program's folder.
        /// </summary>
        public void LoadDeviceInfo()
        {
            // Group "Amps" with product "X1" gives "Amps.X1.deviceinfo"; a null or empty group
            // gives "X1.deviceinfo".
            string fileName = (string.IsNullOrEmpty(GroupName) ? string.Empty : GroupName + ".") + ProductName + DEVICE_INFO_EXTENSION;
            var folder = new DirectoryInfo(TeltaNexStrings.StartupPath);
            // Every subfolder is searched, and when several files match, the first one returned is
            // used. A missing folder or file leaves the current description untouched.
            FileInfo file = folder.Exists ? folder.GetFiles(fileName, SearchOption.AllDirectories).FirstOrDefault() : null;
            if (file == null)
            {
                return;
            }
            // A fresh DeviceInfo is filled and assigned only after reading finishes, so a read
            // that throws leaves the previous description in place.
            var info = new global::Utilities.DeviceInfo();
            using (var reader = new XmlTextReader(file.FullName))
            {
                reader.MoveToContent();
                info.LoadFromXml(reader);
            }
            DeviceInfo = info;
        }

        #endregion

        #region ILinqXml

        public XElement ToXml()
        {
            // The description's XML is the only child element, which FromXml relies on by reading
            // the first child. The class ID is written with the invariant culture to match the
            // invariant parse.
            return new XElement(XML_ELEMENT,
                new XAttribute("ProductName", ProductName ?? string.Empty),
                new XAttribute("NodeClassID", NodeClassID.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("NodeClassName", NodeClassName ?? string.Empty),
                new XAttribute("GroupName", GroupName ?? string.Empty),
                DeviceInfo.ToXml());
        }

        public void FromXml(XElement element)
        {
            ProductName = (string)element.Attribute("ProductName") ?? string.Empty;
            // A missing NodeClassID reads as 0. A non-numeric value, or one above 65535, throws.
            NodeClassID = ushort.Parse((string)element.Attribute("NodeClassID") ?? "0", CultureInfo.InvariantCulture);
            NodeClassName = (string)element.Attribute("NodeClassName") ?? string.Empty;
            // Unlike the other names, GroupName stays null when absent; LoadDeviceInfo then builds
            // the file name without a group prefix.
            GroupName = (string)element.Attribute("GroupName");
            XElement deviceInfo = element.Elements().FirstOrDefault();
            if (deviceInfo != null)
            {
                // This fills the existing description object in place instead of replacing it with
                // a new one.
                DeviceInfo.FromXml(deviceInfo);
            }
        }

        #endregion

        public override string ToString()
        {
            return ProductName;
        }
    }
}
