namespace Utilities
{
    #region Includes

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Foundation;

    using Foundation.Interfaces;

    #endregion Includes

    /// <summary>
    /// This class defines a programing interface that allows any part of PM to get information about a device.
    /// A list of DeviceInfo objects will be built at startup by looking in a secific directory for DeviceInfo XML files
    /// that describe the various devices
    /// </summary>
    public class DeviceInfo : IDeviceInfo
    {
        #region Constructors & Destructor

        /// <summary>
        /// Defaults describe a device with nothing declared. Order is ushort.MaxValue so an
        /// unordered device sorts after ordered devices of the same brand and family. The rack
        /// footprint is 1 x 1. Grouping and renaming default to allowed, so the XML only ever
        /// carries their opt-out markers (noGrouping, denyNameChange).
        /// </summary>
        public DeviceInfo()
        {
            this.Brand = string.Empty;
            this.Family = string.Empty;
            this.Model = string.Empty;
            // 65535 is also the value FromXml falls back to when the order text cannot be parsed.
            this.Order = ushort.MaxValue;
            this.Category = DeviceCategory.None;
            this.NumberOfChannels = 0;
            this.ContainerType = DeviceContainerType.None;
            this.CustomType = CustomDeviceType.None;
            this.DefaultPanelName = string.Empty;
            this.RackHeightUnits = 1.0;
            this.RackWidthUnits = 1.0;
            this.ExecutablePath = string.Empty;
            this.IsRackType = false;
            this.IsUsb = false;
            this.HasAvb = false;
            this.AvbTalkerBlockVersion = 0;
            this.AvbListenerBlockVersion = 0;
            this.HasAvbPool = false;
            this.SupportsGrouping = true;
            this.ImplementsVenueData = false;
            this.VenueDataAwareVersion = String.Empty;
            this.ImplementsVenueDataV3 = false;
            this.VenueDataV3AwareVersion = String.Empty;
            this.HasScheduler = false;
            this.HasMediaPlayer = false;
            this.AllowsNameChange = true;
            this.ToolboxImage = string.Empty;
            this.SystemViewImage = string.Empty;
            this.TreeviewImage = string.Empty;
            this.AlternateImage = string.Empty;
            // ChildDevices starts as an empty list rather than null. ToXml reads its Count without
            // a null check.
            this.ChildDevices = new List<string>();
            this.PMSpeakerContainerConstraint = SpeakerContainers.None;
            this.SuppressArrayFrame = false;
            this.IsSpeakerCS = false;
        }

        #endregion Constructors & Destructor

        #region Properties

        /// <summary>
        /// Gets/Sets the Brand Name of the device
        /// </summary>
        public string Brand { get; private set; }

        /// <summary>
        /// Gets/Sets the Family of the device
        /// </summary>
        public string Family { get; private set; }

        /// <summary>
        /// Gets/Sets the Model Name of the device
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// Gets/Sets the position used when sorting devices of the same brand/family
        /// </summary>
        public ushort Order { get; private set; }

        /// <summary>
        /// PM Device Category for displaying in DeviceXplorer
        /// </summary>
        public DeviceCategory Category { get; private set; }

        /// <summary>
        /// Gets/Sets the number of output channels of the device typically found in an XMX
        /// </summary>
        public int NumberOfChannels { get; private set; }

        /// <summary>
        /// Determines what type of device element will contain this device. An "Actual" container holds a single device.
        /// Other container types can be added to a persisted venue and contain multiple devices, e.g. a group, hangset, array 
        /// DeviceContainerType enumerant values are:  Actual, Group, Hangset, Array
        /// </summary>
        public DeviceContainerType ContainerType { get; set; }

        /// <summary>
        /// Gets/Sets the executable used to communicate with this device
        /// </summary>
        public string ExecutablePath { get; private set; }

        /// <summary>
        /// Gets/Sets whether this device is meant to be studied in PM "Rack" MPE
        /// </summary>
        public bool IsRackType { get; private set; }

        /// <summary>
        /// How wide in Rack the device is represented
        /// </summary>
        public double RackWidthUnits { get; private set; }

        /// <summary>
        /// How tall in Rack is the device represented
        /// </summary>
        public double RackHeightUnits { get; private set; }

        /// <summary>
        /// See if the device is a passive speaker loaded from file, or
        /// a custom device
        /// </summary>
        public CustomDeviceType CustomType { get; private set; }

        /// <summary>
        /// Gets/Sets the name of the panel (without the framework) that should be displayed on double click
        /// </summary>
        public string DefaultPanelName { get; private set; }

        /// <summary>
        /// Gets child 'important/heritage' DeviceInfo device models - most likely does not belong in IDeviceInfo interface
        /// </summary>
        public List<string> ChildDevices { get; private set; }

        /// <summary>
        /// Determines if the name can be changed
        /// </summary>
        public bool AllowsNameChange { get; private set; }

        /// <summary>
        /// Determines if this device has AVB services
        /// </summary>
        public bool HasAvb { get; private set; }

        /// <summary>
        /// Determines the AVB talker block version that this device will report
        /// </summary>
        public ushort AvbTalkerBlockVersion { get; private set; }

        /// <summary>
        /// Determines the AVB listener block version that this device will report
        /// </summary>
        public ushort AvbListenerBlockVersion { get; private set; }

        /// <summary>
        /// Determines if this device has an AVB pool service
        /// </summary>
        public bool HasAvbPool { get; private set; }

        /// <summary>
        /// Determines if this device supports the use of VGPO in groups and arrays
        /// </summary>
        public bool SupportsGrouping { get; private set; }

        /// <summary>
        /// Determines if this device NOW implements VenueData (QDSDevice does)
        /// </summary>
        public bool ImplementsVenueData { get; private set; }

        /// <summary>
        /// The version at which PM's IVIC started implementing VenueData. Only set if ImplementsVenueData is true.
        /// </summary>
        public string VenueDataAwareVersion { get; set; }

        /// <summary>
        /// Determines if this device NOW implements VenueData V3
        /// </summary>
        public bool ImplementsVenueDataV3 { get; private set; }

        /// <summary>
        /// The version at which PM's IVIC started implementing VenueData Version 3. Only set if ImplementsVenueDataV3 is true.
        /// Some hardware received an updated software version as late as PM 4.7, so integratos were not able to rely on the 
        /// PM 4.0 version indication.
        /// </summary>
        public string VenueDataV3AwareVersion { get; set; }

        /// <summary>
        /// This PM Device About info to be displayed in pbreak for vendor info 
        /// </summary>
        public string AboutDevice { get; private set; }

        /// <summary>
        /// Gets the PM group name of the device
        /// </summary>
        public string PMGroup { get; private set; }

        /// <summary>
        /// Determines if the device has the capability of being programmed with a schedule
        /// </summary>
        public bool HasScheduler { get; private set; }

        /// <summary>
        /// Determines if the device has the ability to play media
        /// </summary>
        public bool HasMediaPlayer { get; private set; }

        /// <summary>
        /// Determines if device is used via USB
        /// </summary>
        public bool IsUsb { get; private set; }

        /// <summary>
        /// Determines if device is in the TM Chain
        /// </summary>
        public bool IsTourManagerDevice { get; private set; }

        /// <summary>
        /// Determines if this is a Passive Speaker
        /// </summary>
        public bool IsPassive => CustomType == CustomDeviceType.Passive;

        /// <summary>
        /// Determines if this is a Composite Speaker
        /// </summary>
        public bool IsComposite => CustomType == CustomDeviceType.Composite;

        /// <summary>
        /// Determines if this is a custom device that has no functionality, only passive representation
        /// </summary>
        public bool IsBlank => CustomType == CustomDeviceType.Blank;

        /// <summary>
        /// Gets the image used in the toolbox for the device in Device Explorer panel
        /// </summary>
        public string ToolboxImage { get; private set; }

        /// <summary>
        /// For the circle representation in PM SystemView
        /// </summary>
        public string SystemViewImage { get; private set; }

        /// <summary>
        /// Gets/Sets the device icon used in the DeviceXplorer
        /// </summary>
        public string TreeviewImage { get; private set; }

        /// <summary>
        /// Gets/Sets the Alternate device image used for various applications of PM
        /// </summary>
        public string AlternateImage { get; private set; }

        /// <summary>
        /// Gets/Sets what kind of Speaker Containers are allowed to contain this device
        /// </summary>
        public SpeakerContainers PMSpeakerContainerConstraint { get; private set; }

        /// <summary>
        /// This is a temporary fix / override, so that ArrayFrame XML is not
        /// written for all speakers. 
        /// </summary>
        public bool SuppressArrayFrame { get; private set; }

        /// <summary>
        /// Gets the generic speaker, if one exists
        /// </summary>
        public IGenericSpeaker GenericSpeaker { get; private set; }

        /// <summary>
        /// Determines if the model name identifies a CS xVT series speaker
        /// </summary>
        public bool IsSpeakerCS { get; private set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Builds a DeviceInfo interface from an XMLTextReader
        /// </summary>
        /// <param name="reader">The XMLTextReader to load the XML file from</param>
        public void LoadFromXml(XmlTextReader reader)
        {
            // The serialization culture is pushed before parsing so values read during FromXml are
            // interpreted under that culture rather than the user's. It is popped after loading
            // completes.
            TeltaNexCulture.PushSerializationVenueCulture();

            try
            {
                // XElement.Load reads the whole element from the reader's current position, so the
                // reader should be positioned at the deviceInfo element.
                var deviceInfo = XElement.Load(reader);
                this.FromXml(deviceInfo);
            }
            finally
            {
                TeltaNexCulture.PopVenueCulture();
            }
        }

        /// <summary>
        /// reads XML stringreader.
        /// </summary>
        /// <param name="sr"></param>
        /// <returns></returns>
        public bool ReadDeviceInfo(StringReader sr)
        {
            try
            {
                using (XmlTextReader reader = new XmlTextReader(sr))
                {
                    // Whitespace nodes are skipped so that element Value text is not padded by
                    // formatting in the file.
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    this.LoadFromXml(reader);
                    reader.Close();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any load failure is reported and turned into false. Fields assigned before the
                // failure keep their new values, so a false result can leave this object partly
                // filled.
                ExceptionTracker.Send(ex);
                return false;
            }
        }

        public void Dispose()
        {
            // After Dispose, ChildDevices is null. ToXml and FromXml both use the list, so they
            // must not be called on a disposed object.
            if (this.ChildDevices != null)
            {
                this.ChildDevices.Clear();
                this.ChildDevices = null;
            }
        }

        /// <summary>
        /// Collects the device images from the supplied element, if they exist, and puts them into the data members.
        /// </summary>
        /// <param name="deviceImages"></param>
        private void CollectDeviceImages(XElement deviceImages)
        {
            // Only these four child element names are read. Any other child of deviceImages is
            // ignored.
            string[] imageTypes = { "systemViewImage", "toolboxImage", "treeviewImage", "alternateImage" };
            foreach (var imageType in imageTypes)
            {
                XElement element = deviceImages.Element(imageType);
                if (element != null)
                {
                    // Each image name becomes a full path under the startup folder. For example,
                    // "amp.png" becomes StartupPath\devices\amp.png. ToXml writes back only
                    // Path.GetFileName of the stored path, so any subfolder in the original value
                    // is not written out again.
                    var imagePath = Path.Combine(
                        TeltaNexStrings.StartupPath,
                        $"devices\\{element.Value}");
                    if (imageType == "toolboxImage")
                    {
                        this.ToolboxImage = imagePath;
                    }
                    else if (imageType == "systemViewImage")
                    {
                        this.SystemViewImage = imagePath;
                    }
                    else if (imageType == "treeviewImage")
                    {
                        this.TreeviewImage = imagePath;
                    }
                    else if (imageType == "alternateImage")
                    {
                        this.AlternateImage = imagePath;
                    }
                }
            }
        }

        #region Generic Speaker Support

        /// <summary>
        /// Builds an in-memory description for a generic passive speaker. speaker must not be null,
        /// because its Name and Bands are read here. Fields not listed keep the constructor
        /// defaults.
        /// </summary>
        public static DeviceInfo CreateGenericDeviceInfo(IGenericSpeaker speaker)
        {
            var d = new DeviceInfo
            {
                Brand = TELTANEX.VALRIBEX.Storage.GenericSpeakerHelpers.GenericBrandName,
                Family = "Generic Speakers",
                ContainerType = DeviceContainerType.None,
                CustomType = CustomDeviceType.Passive,
                Category = DeviceCategory.Container,
                IsTourManagerDevice = true,
                GenericSpeaker = speaker,
                Model = speaker.Name,
                NumberOfChannels = speaker.Bands.Count, //do after set of GenericSpeaker!
                PMSpeakerContainerConstraint = SpeakerContainers.PowerSpeakers,
            };

            return d;
        }

        /// <summary>
        /// Determines if a similarly named device has conflicting content.
        /// </summary>
        /// <param name="other">Another device with the same model name</param>
        /// <returns>true if there is a conflict</returns>
        public bool IsGenericSpeakerConflict(IDeviceInfo other)
        {
            // This is a reference comparison; a device never conflicts with itself.
            if (this == other)
            {
                return false;
            }

            // Only devices with the same model name can conflict. Different models always return
            // false.
            if (this.Model != other.Model)
            {
                return false;
            }

            // Nothing to do if we're not generic speakers.
            if (this.GenericSpeaker == null || other.GenericSpeaker == null)
            {
                return false;
            }

            // Of all the possibilities, the only one that maters is the bands and the
            // files for presets in each band.
            // Anything else is a conflict in-and-of itself and needs to be noted as a conflict
            if (this.Brand != other.Brand
                || this.Family != other.Family
                || this.Category != other.Category
                || this.NumberOfChannels != other.NumberOfChannels
                || this.CustomType != other.CustomType)
            {
                return true;
            }

            // Equal band counts also guarantee that index i below is valid for
            // other.GenericSpeaker.Bands.
            if (this.GenericSpeaker.Bands.Count != other.GenericSpeaker.Bands.Count)
            {
                return true;
            }

            // No filename conflicts
            for (int i = 0; i < this.GenericSpeaker.Bands.Count; i++)
            {
                // Only preset keys on this side are checked. A key that exists only in the other
                // speaker's band is not counted as a conflict. A key missing on the other side, or
                // one pointing at a different file, is a conflict.
                foreach (var pair in this.GenericSpeaker.Bands[i].PresetDataDictionary)
                {
                    var otherPreset = other.GenericSpeaker.Bands[i].SpeakerPresetData(pair.Key);
                    if (otherPreset == null || pair.Value.File != otherPreset.File)
                    {
                        return true;
                    }
                }
            }

            // No conflicts
            return false;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Write a device info to an XMLTextWriter
        /// </summary>
        /// <param name="writer"></param>
        public void ToXml(XmlTextWriter writer)
        {
            XElement deviceInfo = this.ToXml();

            deviceInfo.WriteTo(writer);
        }

        /// <summary>
        /// Builds the deviceInfo element. Empty strings, None enums, zero channels and default
        /// flags are left out, so FromXml restores them from the constructor defaults.
        /// </summary>
        public XElement ToXml()
        {
            // The version attribute is always written as 1.0; FromXml does not read it.
            XElement root =
                new XElement(
                    "deviceInfo",
                    new XAttribute("version", "1.0"));

            if (!string.IsNullOrEmpty(this.Brand))
            {
                XElement brandElement = new XElement("brand", this.Brand);
                root.Add(brandElement);
            }

            if (!string.IsNullOrEmpty(this.Family))
            {
                XElement familyElement = new XElement("family", this.Family);
                root.Add(familyElement);
            }

            if (!string.IsNullOrEmpty(this.Model))
            {
                XElement modelElement = new XElement("model", this.Model);
                root.Add(modelElement);
            }

            if (!string.IsNullOrEmpty(this.ExecutablePath))
            {
                XElement executablePathElement = new XElement("executablepath", this.ExecutablePath);
                root.Add(executablePathElement);
            }

            // We always over-write order so this will always be written
            XElement orderElement = new XElement("order", this.Order);
            // Order has no omitted state. The default 65535 is written as well.
            root.Add(orderElement);

            if (this.Category != DeviceCategory.None)
            {
                XElement categoryElement = new XElement("category", this.Category.ToString());
                root.Add(categoryElement);
            }

            if (!string.IsNullOrEmpty(this.AboutDevice))
            {
                XElement productPage = new XElement("AboutDevice", this.AboutDevice);
                root.Add(productPage);
            }

            if (!string.IsNullOrEmpty(this.PMGroup))
            {
                XElement group = new XElement("PMGroup", this.PMGroup);
                root.Add(group);
            }

            if (this.NumberOfChannels > 0)
            {
                XElement numChannelsElement = new XElement("numberOfChannels", this.NumberOfChannels.ToString());
                root.Add(numChannelsElement);
            }

            if (this.ContainerType != DeviceContainerType.None)
            {
                XElement containerTypeElement = new XElement("containerType", this.ContainerType.ToString());
                root.Add(containerTypeElement);
            }

            // Rack units are formatted with the current thread culture, the same culture
            // LoadFromXml pushes while reading.
            if (this.RackWidthUnits > 0)
            {
                XElement rackWidthUnitsElement = new XElement("rackWidthUnits", this.RackWidthUnits.ToString());
                root.Add(rackWidthUnitsElement);
            }

            if (this.RackHeightUnits > 0)
            {
                XElement rackHeightUnitsElement = new XElement("rackHeightUnits", this.RackHeightUnits.ToString());
                root.Add(rackHeightUnitsElement);
            }

            // Boolean capabilities are stored as marker elements. The element's presence
            // sets the value, and its absence means the default.
            if (!this.AllowsNameChange)
            {
                root.Add(new XElement("denyNameChange"));
            }

            if (this.HasAvb)
            {
                root.Add(new XElement(
                    "hasAvb",
                    new XAttribute("talkerBlockVersion", this.AvbTalkerBlockVersion),
                    new XAttribute("listenerBlockVersion", this.AvbListenerBlockVersion)));
            }

            if (this.HasAvbPool)
            {
                root.Add(new XElement("hasAvbPool"));
            }

            if (!this.SupportsGrouping)
            {
                root.Add(new XElement("noGrouping"));
            }

            if (this.HasScheduler)
            {
                root.Add(new XElement("hasScheduler"));
            }

            if (this.HasMediaPlayer)
            {
                root.Add(new XElement("hasMediaPlayer"));
            }

            if (this.IsUsb)
            {
                root.Add(new XElement("isUsb"));
            }

            if (this.ImplementsVenueData)
            {
                root.Add(new XElement("implementsVenueData", this.VenueDataAwareVersion ?? string.Empty));
            }

            // FromXml reads this marker only when implementsVenueData is also present. A V3 marker
            // on its own is ignored on load.
            if (this.ImplementsVenueDataV3)
            {
                root.Add(new XElement("implementsVenueDataV3", this.VenueDataV3AwareVersion ?? string.Empty));
            }

            if (this.IsTourManagerDevice)
            {
                root.Add(new XElement("tourmanager"));
            }

            if (this.CustomType != CustomDeviceType.None)
            {
                XElement customTypeElement = new XElement("customType", this.CustomType.ToString());
                root.Add(customTypeElement);
            }

            if (!string.IsNullOrEmpty(this.DefaultPanelName))
            {
                XElement panelElement = new XElement("defaultPanel", this.DefaultPanelName);
                root.Add(panelElement);
            }

            // Child model names are written in list order, one model element each, and read back
            // in the same order.
            if (this.ChildDevices.Count > 0)
            {
                XElement devicesElement = new XElement("devices");
                this.ChildDevices.ForEach(deviceModel => devicesElement.Add(new XElement("model", deviceModel)));
                root.Add(devicesElement);
            }

            if (!string.IsNullOrEmpty(this.SystemViewImage)
                || !string.IsNullOrEmpty(this.ToolboxImage)
                || !string.IsNullOrEmpty(this.TreeviewImage)
                || !string.IsNullOrEmpty(this.AlternateImage))
            {
                XElement imagesElement = new XElement("deviceImages");
                // deviceImages is written only when at least one image path is set, and each image
                // is stored by file name only.
                root.Add(imagesElement);
                if (!string.IsNullOrEmpty(this.SystemViewImage))
                {
                    imagesElement.Add(new XElement("systemViewImage", Path.GetFileName(this.SystemViewImage)));
                }
                if (!string.IsNullOrEmpty(this.ToolboxImage))
                {
                    imagesElement.Add(new XElement("toolboxImage", Path.GetFileName(this.ToolboxImage)));
                }

                if (!string.IsNullOrEmpty(this.TreeviewImage))
                {
                    imagesElement.Add(new XElement("treeviewImage", Path.GetFileName(this.TreeviewImage)));
                }

                if (!string.IsNullOrEmpty(this.AlternateImage))
                {
                    imagesElement.Add(new XElement("alternateImage", Path.GetFileName(this.AlternateImage)));
                }
            }

            if (this.PMSpeakerContainerConstraint != SpeakerContainers.None)
            {
                var constraintElement = new XElement("speakerContainerConstraint", this.PMSpeakerContainerConstraint.ToString());
                root.Add(constraintElement);
            }

            if (this.SuppressArrayFrame)
            {
                root.Add(new XElement("suppressArrayFrame", "true"));
            }

            // The generic speaker serializes itself as a nested element. FromXml looks for it
            // under the name genericSpeaker.
            if (this.GenericSpeaker != null)
            {
                root.Add(this.GenericSpeaker.ToXml());
            }

            return root;
        }



        /// <summary>
        /// Fills this object from a deviceInfo element. Only values whose elements are present are
        /// assigned, so loading into an already used object keeps its earlier values for anything
        /// the XML leaves out.
        /// </summary>
        public void FromXml(XElement deviceInfo)
        {
            // A wrong root element is logged and nothing is loaded. The object keeps its current
            // values, and the caller gets no exception.
            if (deviceInfo.Name.LocalName != "deviceInfo")
            {
                TelnetLog.Fail("DeviceInfo.LoadFromXml could not find a required 'deviceInfo' element.");
                return;
            }

            XElement element = deviceInfo.Element("brand");
            if (element != null)
            {
                this.Brand = element.Value;
            }

            element = deviceInfo.Element("family");
            if (element != null)
            {
                this.Family = element.Value;
            }

            element = deviceInfo.Element("model");
            if (element != null)
            {
                this.Model = element.Value;
            }

            element = deviceInfo.Element("executablepath");
            if (element != null)
            {
                this.ExecutablePath = element.Value;
            }

            element = deviceInfo.Element("order");
            if (element != null)
            {
                try
                {
                    // Text that is not a number, or lies outside 0 to 65535, falls back to 65535,
                    // which sorts last.
                    this.Order = Convert.ToUInt16(element.Value);
                }
                catch
                {
                    this.Order = ushort.MaxValue;
                }
            }

            element = deviceInfo.Element("category");
            if (element != null)
            {
                try
                {
                    // Enum names are matched case-insensitively. An unknown name is logged and the
                    // value falls back to None, which ToXml then leaves out.
                    this.Category = (DeviceCategory)Enum.Parse(typeof(DeviceCategory), element.Value, true);
                }
                catch (Exception e)
                {
                    TelnetLog.Fail("'category' element in DeviceInfo.FromXml is not valid ", new object[] { e.Message });
                    this.Category = DeviceCategory.None;
                }
            }

            element = deviceInfo.Element("AboutDevice");
            if (element != null)
            {
                this.AboutDevice = element.Value;
            }

            element = deviceInfo.Element("PMGroup");
            if (element != null)
            {
                this.PMGroup = element.Value;
            }

            element = deviceInfo.Element("numberOfChannels");
            if (element != null)
            {
                // Channel text is converted with Safe.ToInt instead of throwing.
                this.NumberOfChannels = Safe.ToInt(element.Value);
            }

            element = deviceInfo.Element("containerType");
            if (element != null)
            {
                try
                {
                    this.ContainerType = (DeviceContainerType)Enum.Parse(typeof(DeviceContainerType), element.Value, true);
                }
                catch (Exception e)
                {
                    TelnetLog.Fail("'containerType' element in DeviceInfo.FromXml is not valid ", new object[] { e.Message });
                    this.ContainerType = DeviceContainerType.None;
                }
            }

            element = deviceInfo.Element("rackWidthUnits");
            if (element != null)
            {
                this.RackWidthUnits = Safe.ToDouble(element.Value);
            }

            element = deviceInfo.Element("rackHeightUnits");
            if (element != null)
            {
                this.RackHeightUnits = Safe.ToDouble(element.Value);
            }

            element = deviceInfo.Element("denyNameChange");
            if (element != null)
            {
                this.AllowsNameChange = false;
            }

            element = deviceInfo.Element("hasAvb");
            if (element != null)
            {
                // The AVB block versions are optional attributes. Missing, non-numeric or
                // out-of-range values leave them at 0 without any report.
                this.HasAvb = true;

                XAttribute versionAttribute = element.Attribute("talkerBlockVersion");
                if (versionAttribute != null)
                {
                    try
                    {
                        this.AvbTalkerBlockVersion = Convert.ToUInt16(versionAttribute.Value);
                    }
                    catch
                    {
                    }
                }

                versionAttribute = element.Attribute("listenerBlockVersion");
                if (versionAttribute != null)
                {
                    try
                    {
                        this.AvbListenerBlockVersion = Convert.ToUInt16(versionAttribute.Value);
                    }
                    catch
                    {
                    }
                }
            }

            element = deviceInfo.Element("hasAvbPool");
            if (element != null)
            {
                this.HasAvbPool = true;
            }

            element = deviceInfo.Element("noGrouping");
            if (element != null)
            {
                this.SupportsGrouping = false;
            }

            element = deviceInfo.Element("hasScheduler");
            if (element != null)
            {
                this.HasScheduler = true;
            }

            element = deviceInfo.Element("hasMediaPlayer");
            if (element != null)
            {
                this.HasMediaPlayer = true;
            }

            element = deviceInfo.Element("isUsb");
            if (element != null)
            {
                this.IsUsb = true;
            }

            element = deviceInfo.Element("implementsVenueData");
            if (element != null)
            {
                this.ImplementsVenueData = true;
                // The aware version is the element's text, so an empty marker element yields an
                // empty version string.
                this.VenueDataAwareVersion = element.Value;
                // The V3 flags are set only inside this branch. A device must implement VenueData
                // before V3 is recognised.
                var venueDataV3Element = deviceInfo.Element("implementsVenueDataV3");
                if (venueDataV3Element != null)
                {
                    ImplementsVenueDataV3 = true;
                    VenueDataV3AwareVersion = venueDataV3Element.Value;
                }
            }

            element = deviceInfo.Element("customType");
            if (element != null)
            {
                try
                {
                    this.CustomType = (CustomDeviceType)Enum.Parse(typeof(CustomDeviceType), element.Value, true);
                }
                catch (Exception e)
                {
                    TelnetLog.Fail("'customType' element in DeviceInfo.FromXml is not valid ", new object[] { e.Message });
                    this.CustomType = CustomDeviceType.None;
                }
            }

            element = deviceInfo.Element("defaultPanel");
            if (element != null)
            {
                this.DefaultPanelName = element.Value;
            }

            element = deviceInfo.Element("devices");
            if (element != null)
            {
                // Models are appended, not replaced. Calling FromXml twice on the same object
                // accumulates child devices.
                foreach (var deviceModel in from deviceInformationElement in element.Elements("model")
                                            select deviceInformationElement.Value)
                {
                    this.ChildDevices.Add(deviceModel);
                }
            }

            element = deviceInfo.Element("tourmanager");
            if (element != null)
            {
                IsTourManagerDevice = true;
            }

            element = deviceInfo.Element("deviceImages");
            if (element != null)
            {
                CollectDeviceImages(element);
            }

            element = deviceInfo.Element("speakerContainerConstraint");
            if (element != null)
            {
                // Unlike the other enums, an unknown constraint name is not caught here. The
                // exception leaves FromXml, and ReadDeviceInfo turns it into false.
                this.PMSpeakerContainerConstraint =
                    (SpeakerContainers)Enum.Parse(typeof(SpeakerContainers), element.Value, true);
            }

            element = deviceInfo.Element("suppressArrayFrame");
            // Here the element text must parse as a Boolean such as "true" or "false". An empty
            // element leaves the flag false, and any other text throws.
            if (element != null && !string.IsNullOrEmpty(element.Value))
            {
                this.SuppressArrayFrame = Boolean.Parse(element.Value);
            }

            // This is derived from the final Model, so it must stay after the model element has
            // been read.
            this.IsSpeakerCS = TELTANEX.VALRIBEX.Storage.SpeakerModel.IsSpeakerNameCS(Model);

            element = deviceInfo.Element("genericSpeaker");
            if (element != null)
            {
                // The generic speaker is created through the service locator. An
                // IGenericSpeakerFactory must be registered before any file containing a
                // genericSpeaker element is loaded.
                var factory = ServiceLocator.Instance.GetService<IGenericSpeakerFactory>();
                this.GenericSpeaker = factory.CreateGenericSpeaker();
                this.GenericSpeaker.FromXml(element);
            }
        }
        #endregion

        #endregion Public Methods
    }
}
