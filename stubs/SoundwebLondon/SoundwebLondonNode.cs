// Stand-in for the Soundweb London device library: its device kind (a configurable signal
// processor on the HiQnet network), which is not rebuilt. The program loads the library from its
// devices folder, takes its product, and makes its devices through the library's node factory. A
// device keeps its settings, is found online through the program's discovery, hands its event-log
// import the FTP client factory it is given, and holds no audio design: no processing or logic
// objects, control ports, meters or links.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace SoundwebLondon
{
    /// <summary>
    /// The library's node factory: makes the device class the product names from this library,
    /// and hands the program's catalogue its one product, London (class SoundwebLondon).
    /// </summary>
    public class SoundwebLondonNodeFactory : StorageNodeFactory
    {
        public override void LoadProducts(IProductHost host)
        {
            host.AddProduct(new ProductInfo("London", 0x100, "SoundwebLondon")
            {
                GroupName = "London",
                AssemblyClassName = typeof(SoundwebLondonNode).FullName,
                DllFileName = typeof(SoundwebLondonNode).Module.FullyQualifiedName
            });
        }
    }

    /// <summary>
    /// One London device of the venue.
    /// </summary>
    public class SoundwebLondonNode : Node, ISoundwebLondonNode
    {
        public SoundwebLondonNode(ushort address, bool online, IQMessaging messaging, IProductInfo productInfo)
            : base(address, online, messaging, KeyFactory.MakeNewKey(VenueElementKeyType.DeviceKey))
        {
            ProductInfo = productInfo;
            VirtualDevices.Add(VirtualDeviceFactory(0));
            Marker = Guid.NewGuid();
        }

        public SoundwebLondonNode(ushort address, bool online, IQMessaging messaging, XmlTextReader r, IProductInfo productInfo)
            : this(address, online, messaging, productInfo)
        {
            FromXml(r);
        }

        public event SampleRateChanged SampleRateChanged;
        public event IsDisposingHandler IsDisposing;

        public override void Dispose()
        {
            var disposing = IsDisposing;
            if (disposing != null) disposing(this);
            base.Dispose();
        }

        /// <summary>
        /// The device found online at this node's address, and its network details.
        /// </summary>
        public bool GetOnlineNode(out IDetectedNode node, out ITCPNetInfo netInfo)
        {
            var ncm = NodeCollectionManager.Instance;
            node = ncm == null || ncm.DiscoveryManager == null ? null : ncm.DiscoveryManager.GetOnlineNode(Address);
            netInfo = node == null ? null : node.NetInfo as ITCPNetInfo;
            return netInfo != null;
        }

        public IFTPClientFactory FTPClientFactory { get; set; }

        #region Settings

        public SampleRate SampleRate
        {
            get { return _sampleRate; }
            set
            {
                SampleRate old = _sampleRate;
                _sampleRate = value;
                var changed = SampleRateChanged;
                if (changed != null && old != value) changed(this, old, value);
            }
        }

        private SampleRate _sampleRate;

        public SampleRatePulldown SampleRatePulldown { get; set; }
        public bool SampleRate48KOnly { get { return false; } }
        public OnOff TwoChannelMode { get; set; }
        public BaudRate BaudRate { get; set; }
        public DataBits DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Parity Parity { get; set; }
        public YesOrNo ACK { get; set; }
        public YesOrNo OptimizedSubscriptions { get; set; }
        public YesOrNo OptimizedChangeBlock { get; set; }
        public YesOrNo SubscribeControlPorts { get; set; }
        public YesOrNo RecallControlPorts { get; set; }
        public FormId LondonNodeFormId { get; set; }
        public IDesignerPanel DevicePanel { get; set; }
        public bool IsLoaded { get; set; }
        public bool PoConfigurationNeedsReload { get; set; }
        public bool SyncSetBusy { get; set; }

        public void InvokeBusy(bool busy)
        {
            Busy = busy;
        }

        public void SetSafeMode(bool safeMode)
        {
        }

        /// <summary>
        /// Changes with each change of the device's configuration.
        /// </summary>
        public Guid Marker { get; private set; }

        public void PickNewMarker(string reason)
        {
            Marker = Guid.NewGuid();
        }

        public ErrorStatus GetErrorCondition()
        {
            return new ErrorStatus();
        }

        public ErrorStatus ValidateName(string name)
        {
            return string.IsNullOrWhiteSpace(name) ? new ErrorStatus("A device needs a name.") : new ErrorStatus();
        }

        #endregion

        #region I/O cards: those the device's creation settings chose

        public IIOCardConfiguration IOCards { get; private set; }
        public bool IsIOConfigurable { get { return false; } }

        public void Initialize(IDeviceCreationSettings settings)
        {
            IOCards = CardsOf(settings);
        }

        /// <summary>
        /// Settings that choose no cards fit a device that has none.
        /// </summary>
        public bool SettingsAreTheSame(IDeviceCreationSettings settings)
        {
            IIOCardConfiguration cards = CardsOf(settings);
            return cards == null ? IOCards == null : cards.TypesAreEqual(IOCards);
        }

        private static IIOCardConfiguration CardsOf(IDeviceCreationSettings settings)
        {
            var cardSettings = settings as IDeviceIOCardSettings;
            return cardSettings == null ? null : cardSettings.CardConfiguration;
        }

        public List<IProcessingObject> ChangeConfiguration(IIOCardConfiguration newCards)
        {
            IOCards = newCards;
            return new List<IProcessingObject>();
        }

        public bool HasNoSVsInPresetsOrUserWantsToContinueWithCardSetupChangeAnyway()
        {
            return true;
        }

        #endregion

        #region The audio design, which the stand-in does not hold

        public bool CanCreateAudioSurface { get { return false; } }
        public bool HasControlPorts { get { return false; } }
        public bool CanCreateControlPortConfiguration { get { return false; } }
        public List<IGenericControlPortConfiguration> ControlPortConfigurations { get { return new List<IGenericControlPortConfiguration>(); } }
        public IProcessingObjectFactory AudioFactory { get { return null; } }
        public ILogicObjectFactory LogicFactory { get { return null; } }
        public Guid AudioGuid { get { return Guid.Empty; } }
        public Guid LogicGuid { get { return Guid.Empty; } }
        public Guid ControlPortGuid { get { return Guid.Empty; } }
        public IEnumerable<IProcessingObjectType> AllKnownTypes { get { return Enumerable.Empty<IProcessingObjectType>(); } }
        public bool IsLondonArchitectXML { get { return false; } }
        public List<IQSurfaceDynamicMeterModel> PinnedDynamicMetersModelList { get; set; }
        public IDynamicMeterPO DynamicMeterPO { get { return null; } }
        public int DynamicMeterCount { get; set; }
        public int DynamicMetersAvailable { get; set; }

        public bool CanAddLO(LogicObjectType loType) { return false; }
        public bool PoPropertiesConsistent(bool showWarnings) { return true; }
        public void ReadInControlPorts() { }
        public void UpdatePendingControlPorts() { }
        public List<XElement> SerializeControlPortConfigFiles() { return new List<XElement>(); }
        public void DockStateChange(IWireDock dock, bool state) { }
        public void PreSerializationHook(XmlTextWriter w) { }
        public void PreDeserializationHook(XmlTextReader r) { }
        public void RemoveDynamicMeterModel(IQSurfaceDynamicMeterModel meterModel) { }
        public void ClearAllMeterModels() { }
        public XElement CreateConfigXML() { return null; }
        public XElement CreateInitialValuesXML() { return null; }
        public XElement CreateLogicXML() { return null; }
        public XElement CreateLinkingXML() { return null; }
        public XElement CreateSceneValuesXML() { return null; }
        public XElement CreateRecallsXML() { return null; }
        public XElement CreateDeviceXML() { return null; }
        public XElement GetDefaultControlPanel() { return null; }
        public IWirableVirtualDevice GetVirtualDevice(WireSurfaceType type) { return null; }
        public IHiQnetLinkVirtualDevice GetLinkingVirtualDevice() { return null; }
        public bool CanAcceptLinkForHiQnetThingType(HiQnetThingType type) { return false; }

        #endregion
    }
}
