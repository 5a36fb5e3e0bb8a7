/*
 * Builds the storage and device-network layer and registers it in the kernel. Much of the work
 * runs eagerly inside Load, where a dispatcher-bound sync object, one preferences object and one
 * product collection are created first. These are then handed to static managers that are created
 * in a fixed order and exposed through bindings that return the captured instances. Several static
 * fields are also set here, so code outside Ninject reaches the same objects. The remaining
 * bindings are resolved on first request.
 */
using AccessControl;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using TELTANEX.VALRIBEX.Storage.Products;
using Ninject;
using Ninject.Modules;
using Ninject.Syntax;
using Storage;
using Storage.Database;
using Storage.Models;
using System.ComponentModel;
using System.Windows.Threading;
using Utilities;


namespace PMShell
{
    public class PMStorageModule : NinjectModule
    {
        public override void Load()
        {
            // One PMNodeCollectionFactory serves both factory interfaces.
            Bind<INodeCollectionFactory, IPMNodeCollectionFactory>().To<PMNodeCollectionFactory>().InSingletonScope();

            // DllLoader is reachable both as itself and as IProductHost, sharing one instance.
            Bind<DllLoader, IProductHost>().To<DllLoader>().InSingletonScope();
            Bind<DatabaseLoader>().To<DatabaseLoader>().InSingletonScope();

            // Dispatcher.CurrentDispatcher belongs to the thread running Load, so calls marshalled
            // through syncObject run on that thread; Load must run on the thread meant to own
            // them.
            var syncObject = new SyncObject(Dispatcher.CurrentDispatcher);
            // The static accessor gets the same object the binding below returns, so static and
            // injected callers share it.
            SyncAccessor.InitializeInstance(syncObject);
            Bind<ISynchronizeInvoke>().ToMethod(x => syncObject).InSingletonScope();
            Bind<IStateVariableChangedNotificationService, ISVNotificationProvider>().To<StateVariableChangedNotificationService>().InSingletonScope();

            // One PMPreferences object implements all the preference interfaces bound below, so a
            // setting changed through one is seen through the rest. It is also passed to the node
            // collection manager, along with its SyncPrefs.
            var preferences = new PMPreferences();
            Bind<IPreferences>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<IPMPreferences>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<INetworkPreferences>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<IDebugToolsPreferences>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<IGeneralSettingsPreferences>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<IApplicationCrashData>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<IAutoSaveSettings>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<IRealTimeLassoPreferences>().ToMethod(ctx => preferences).InSingletonScope();
            Bind<IPanelPreferences>().ToMethod(ctx => preferences).InSingletonScope();
            // Both key factory interfaces resolve to the static VenueElementKeyFactory.Instance.
            Bind<IVenueElementKeyFactory>().ToMethod(x => VenueElementKeyFactory.Instance).InSingletonScope();
            Bind<IRalrarexPresetKeyFactory>().ToMethod(x => VenueElementKeyFactory.Instance).InSingletonScope();

            var theproducts = new ProductInfoCollection();
            Bind<ProductInfoCollection>().ToMethod(ctx => theproducts).InSingletonScope();
            // The static field points at the same collection the binding returns.
            QuantityItem<IProductInfo>.TheProductInfoCollection = theproducts;

            // Must come after the sync object, preferences and product collection, which it takes
            // as arguments. It must also come before every read of NodeCollectionManager.Instance
            // below.
            NodeCollectionManager.CreateInstance(new NodeAggregatorArgs()
            {
                products = theproducts,
                synchronizeInvoke = syncObject,
                networkPrefs = preferences,
                syncPrefs = preferences.SyncPrefs,
                installDir = RegistryAccess.GetInstallDirectory(),
                BLUFirmwareHelper = new RALRAREX.Firmware.Firmware(),
                FirmwareBundleHelper = FirmwareUpdate.FirmwareUpdateBundle.FirmwareUpdate
            });
            var ncm = NodeCollectionManager.Instance;

            // ncm.DiscoveryManager is read on first request, then kept by the singleton scope.
            Bind<IDiscoveryManager>().ToMethod(ctx => ncm.DiscoveryManager).InSingletonScope();

            // Resolves IEventAggregator during Load, and this module does not bind it, so a
            // binding for it must already be present when the module loads.
            var ea = Kernel.Get<IEventAggregator>();
            // Needs the node collection manager created above; the static
            // AccessControlProvider.Manager is then pointed at the same manager that the binding
            // serves.
            AccessControlManager.CreateInstance(ea, NodeCollectionManager.Instance);
            AccessControlProvider.Manager = AccessControlManager.Instance;
            Bind<IAccessControlManager>().ToMethod(ctx => AccessControlManager.Instance).InSingletonScope();

            // The node collection manager answers four interfaces as one object.
            Bind<INodeAggregator>().ToMethod(ctx => ncm).InSingletonScope();
            Bind<IProductFactory>().ToMethod(ctx => ncm).InSingletonScope();
            Bind<INodeEvents>().ToMethod(ctx => ncm).InSingletonScope();
            Bind<INetworkInitializer>().ToMethod(ctx => ncm).InSingletonScope();
            // Transient, so each request gets a new ServingDevice.
            Bind<IServingDevice>().To<ServingDevice>().InTransientScope();

            // Each of these static managers is created first, then its Instance is captured and
            // bound.
            HiQnetObjectCollectionManager.CreateInstance();
            var hiQnetObjectCollectionManager = HiQnetObjectCollectionManager.Instance;
            Bind<IHiQnetObjectCollectionManager>().ToMethod(ctx => hiQnetObjectCollectionManager).InSingletonScope();

            HiQnetStateVariableCollectionManager.CreateInstance();
            var hiQnetStateVariableCollectionManager = HiQnetStateVariableCollectionManager.Instance;
            Bind<IHiQnetStateVariableCollectionManager>().ToMethod(ctx => hiQnetStateVariableCollectionManager).InSingletonScope();

            // Built from the node collection manager, so it has to be created after it.
            ControlLinkManager.CreateInstance(ncm);
            var clm = ControlLinkManager.Instance;
            Bind<IControlLinkManager>().ToMethod(ctx => clm).InSingletonScope();

            // The package makes the link manager, which takes the package.
            Bind<IHiQnetLinkEventService>().To<HiQnetLinkEventService>().InSingletonScope();
            Bind<IHiQnetLinkServicePackage>().To<HiQnetLinkServicePackage>().InSingletonScope();
            // Resolves the link manager through the package's HQLinkManager property; the
            // singleton scope keeps the first value returned.
            Bind<IHiQnetLinkManager>().ToMethod(ctx => ctx.Kernel.Get<IHiQnetLinkServicePackage>().HQLinkManager).InSingletonScope();

            Bind<IGenericSpeakerFactory>().To<GenericSpeakerFactory>().InSingletonScope();
            Bind<IGenericSpeakerManager>().To<GenericSpeakerManager>().InSingletonScope();

            var rackTemplateManager = RackTemplateManager.Instance;
            Bind<IRackTemplateManager>().ToMethod(ctx => rackTemplateManager).InSingletonScope();

            // One PMNodeCollectionManager, created eagerly, answers both its own interface and the
            // speaker and amplifier count interface.
            var pmNCM = new PMNodeCollectionManager();
            Bind<IPMNodeCollectionManager>().ToMethod(ctx => pmNCM).InSingletonScope();
            Bind<IHaveSpeakerAndAmplifierCount>().ToMethod(ctx => pmNCM).InSingletonScope();

            // Unlike the captured objects above, the cache is created on first request and then
            // kept by the singleton scope.
            Bind<IEnumDescConverterCache>().ToMethod(x => new EnumDescConverterCache()).InSingletonScope();
        }
    }
}
