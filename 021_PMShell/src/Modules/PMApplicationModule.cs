/*
 * Registers with a Ninject kernel the implementations that the shell and its components get when
 * they ask for these interfaces. There are three kinds of binding: concrete classes, static
 * instances that already exist, and objects that Moq generates for an interface. Most bindings use
 * singleton scope, so every consumer resolved from the kernel shares one object per interface. The
 * kernel resolves bindings only when something asks for them, so their order in Load does not
 * matter. The exceptions are the DeskTopCollection and RoomPanelPresenter instances, which are
 * read once while the module loads.
 */
#region Using
using System;
using Caliburn.Micro;
using ControlPanels;
using Controls;
using Controls.ViewModels;
using EventLog;
using Explorer;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.VELROVEL;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Controls;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces.Storage;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.AVB;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Moq;
using AccessControl;
using NetworkUtils;
using Venue;
using Ninject.Modules;
using PMComponents;
using PMComponents.ViewModels;
using PMShell.Factories;
using PMShell.Interfaces;
using PMShell.Options;
using PMShell.Options.ViewModels;
using PMShell.ViewModels;
using Utilities;
#endregion

namespace PMShell.Modules
{
    /// <summary>
    /// Ninject module with a single Load override; loading this module into a kernel makes every
    /// binding below available from that kernel.
    /// </summary>
    public class PMApplicationModule : NinjectModule
    {
        #region Public Methods

        #region NinjectModule Methods

        /// <summary>
        /// Ninject calls this once, when the module is loaded. Each call to Bind only records a
        /// rule, and nothing is constructed until a request for that interface arrives, apart from
        /// the statements that run right away.
        /// </summary>
        public override void Load()
        {
            Bind<IPMShell>().To<PMShellViewModel>().InSingletonScope();
            Bind<IApplicationDependency>().To<PMStartupDependencies>().InSingletonScope();

            // One event aggregator for the whole kernel, so a message published by any component
            // reaches every subscriber that was handed the same instance.
            Bind<IEventAggregator>().To<PMCountedEventAggregator>().InSingletonScope();
            
            Bind<IActiveDocumentTracker>().To<PMActiveDocumentTracker>().InSingletonScope();
            // Transient scope: each request builds a new helper rather than sharing one.
            Bind<IWinformsToWpfHelper>().To<WinformsToWpfHelper>().InTransientScope();
            Bind<IBrowser>().To<BrowserBarViewModel>().InSingletonScope();
            // The lambda returns the class's static instance. Singleton scope makes Ninject cache
            // the first result, so later requests get that object again without calling the
            // lambda.
            Bind<IGrimReaper>().ToMethod(x => GrimReaper.Instance).InSingletonScope();
            // No scope is given, and Ninject's default is transient, so each request builds a new
            // factory.
            Bind<IGenericViewModelFactory>().To<PMGenericViewModelFactory>();
            Bind<IStateVariableItemService>().To<StateVariableItemService>().InSingletonScope();
            // The collection is created and captured now, while the module loads, rather than on
            // first request. Every later request for DeskTopCollection therefore returns this
            // exact object.
            DeskTopCollection.CreateInstance();
            var deskTopCollection = DeskTopCollection.Instance;
            Bind<DeskTopCollection>().ToMethod(x => deskTopCollection).InSingletonScope();
            // Moq builds an object for the interface. Under Moq's default loose behaviour its
            // members run no code and return default values, and this module sets up nothing on
            // any of these Moq objects.
            var mockPoFactory = new Mock<IProcessingObjectFactory>();
            Bind<IProcessingObjectFactory>().ToMethod(x => mockPoFactory.Object).InSingletonScope();
            // One binding serves both interfaces, so a request for either one returns the same
            // shared info bar instance.
            Bind<INotifyOfDeviceCount, INotifyOfSyncedDeviceCount>().To<PMShellInfoBar>().InSingletonScope();
            Bind<IObjectNotificationProvider>().To<ObjectNotificationProvider>().InSingletonScope();
            Bind<IInitializeTeltanexApp>().To<PMInitializeTeltaNexApp>().InSingletonScope();
            var mockIoCardDialog = new Mock<IIOCardDialogFactory>();
            Bind<IIOCardDialogFactory>().ToMethod(x => mockIoCardDialog.Object).InSingletonScope();
            // A request for IDeviceCount gets a new NumericPadViewModel each time.
            Bind<IDeviceCount>().To<Controls.ViewModels.NumericPadViewModel>().InTransientScope();
            Bind<IContainerPanelFactory>().To<PMContainerPanelFactory>().InSingletonScope();
            Bind<IFTPClientFactory>().To<FTPClientFactory>().InTransientScope();
            Bind<IBSSEventLogDefReader>().To<BSSEventLogDefReader>().InSingletonScope();
            // Both menu interfaces share one PMApplicationMenuViewModel instance through this
            // single binding.
            Bind<IPMApplicationMenuViewModel, IApplicationMenuViewModel>().To<PMApplicationMenuViewModel>().InSingletonScope();
            Bind<IHaveDefaultState>().To<PMCleanupDependencies>().InSingletonScope();
            Bind<IPaneFinder>().To<PaneFinder>().InSingletonScope();
            Bind<IPropertiesGrid>().To<PMPropertiesGrid>().InSingletonScope();
            Bind<ICompilerReport>().To<Venue.ViewModels.CompilerReportViewModel>().InSingletonScope();
            var mockClipboardWrapper = new Mock<IClipboardWrapper>();
            Bind<IClipboardWrapper>().ToMethod(x => mockClipboardWrapper.Object).InSingletonScope();
            var mockAutoSave = new Mock<IAutoSave>();
            Bind<IAutoSave>().ToMethod(x => mockAutoSave.Object).InSingletonScope();
            Bind<IPreferencesSettingsFactory>().To<PMPreferencesSettingsFactory>().InSingletonScope();
            // Both option interfaces share one preferences container. Ninject passes true to the
            // constructor parameter named okToStartNetworking when it builds that container.
            Bind<ISupportOptions, IPMSupportOptions>().To<PMPreferencesContainer>().InSingletonScope()
                .WithConstructorArgument("okToStartNetworking", true);
            // The static instance is read when the interface is first requested, not at load time,
            // and singleton scope then keeps that result.
            Bind<ICustomPanelNamesAndIDs>().ToMethod(context => CustomPanelModel.Instance).InSingletonScope();
            // The master panel manager singleton serves as the source of master panel names and
            // IDs, as the custom panel model does for custom panels.
            Bind<IMasterPanelNamesAndIDs>().ToMethod(context => MasterControlPanelManager.Instance).InSingletonScope();
            // Unlike the custom panel binding above, the presenter instance is read here during
            // Load, so the object that exists at this moment is the one every request receives.
            var roomPanelPresenter = RoomPanelPresenter.Instance;
            Bind<IRoomPanelPresenter>().ToMethod(x => roomPanelPresenter).InSingletonScope();
            var mockRoomPanelFactory = new Mock<IRoomPanelFactory>();
            Bind<IRoomPanelFactory>().ToMethod(x => mockRoomPanelFactory.Object).InSingletonScope();
            Bind<IMasterPanelGalleryViewModel>().To<MasterPanelGalleryViewModel>().InSingletonScope();
            Bind<IFormFactory>().To<PMFormFactory>().InSingletonScope();
            Bind<IPanelAccessHelper>().To<PanelAccessHelper>().InSingletonScope();
            Bind<IValidModeEnforcer>().To<ValidModeEnforcer>().InSingletonScope();
            var mockPoToolbox = new Mock<IPoToolbox>();
            Bind<IPoToolbox>().ToMethod(x => mockPoToolbox.Object).InSingletonScope();
            var mockLoToolbox = new Mock<ILoToolbox>();
            Bind<ILoToolbox>().ToMethod(x => mockLoToolbox.Object).InSingletonScope();
            // Hands out the bus manager's static instance, looked up on first request and then
            // cached.
            Bind<IBLULinkBusManager>().ToMethod(x => TELTANEX.VALRIBEX.Storage.BLULink.BLULinkBusManager.Instance).InSingletonScope();
            Bind<ICrownFunctionSVStore>().To<CrownFunctionSVStore>().InSingletonScope();
            Bind<IPresetExplorerItemFactory>().To<PresetExplorerItemFactory>().InSingletonScope();
            var mockRoomCombineNavigationViewModel = new Mock<IRoomCombineNavigationViewModel>();
            // Transient scope calls the lambda on every request, but the lambda always returns the
            // same Moq object, so every consumer still shares it.
            Bind<IRoomCombineNavigationViewModel>().ToMethod(x => mockRoomCombineNavigationViewModel.Object).InTransientScope();
            Bind<IDeleteContainer>().To<DeleteContainer>().InSingletonScope();
            Bind<ICrashReporterOption>().To<CrashReporterOption>().InSingletonScope();
            Bind<IRaygunDisclaimerViewModel>().To<RaygunDisclaimerViewModel>().InSingletonScope();
            Bind<ISurfaceFactory>().To<PMSurfaceFactory>().InSingletonScope();
            Bind<INavigationElement>().To<PMNavigationBarViewModel>().InSingletonScope();
            Bind<ILayerConductor>().To<LayerConductor>().InSingletonScope();
            // A new GridInfo is built for each request, so consumers do not share grid state.
            Bind<IGridInfo>().To<GridInfo>().InTransientScope();
            Bind<IViewModelUndoStore>().To<ViewModelUndoStore>().InSingletonScope();
            // The venue file and its IO service are each a single instance for the kernel, so
            // every consumer sees the same loaded venue through them.
            Bind<IVenueFile>().To<VenueFile>().InSingletonScope();
            Bind<IVenueFileIO>().To<PMVenueFileIO>().InSingletonScope();
            Bind<IFileDialog>().To<FileDialog>().InSingletonScope();
            var mockImportExport = new Mock<IImportExport>();
            Bind<IImportExport>().ToMethod(x => mockImportExport.Object).InSingletonScope();
            // Each request builds a new VELROVEL4 device view model for the IAKG4DeviceViewModel
            // interface.
            Bind<IAKG4DeviceViewModel>().To<Venue.ViewModels.VELROVEL4DeviceViewModel>().InTransientScope();
            var mockVELROVEL4ScreenFactory = new Mock<IAKG4ScreenFactory>();
            Bind<IAKG4ScreenFactory>().ToMethod(x => mockVELROVEL4ScreenFactory.Object).InSingletonScope();
            Bind<IOnlineWindowOrganizer>().To<OnlineWindowOrganizer>().InSingletonScope();
            Bind<IRunVenueFullScreenOrganizer>().To<RunVenueFullScreenOrganizer>().InSingletonScope();
            var mockRouteAudioAVBPropertiesViewModel = new Mock<IRouteAudioAVBPropertiesViewModel>();
            Bind<IRouteAudioAVBPropertiesViewModel>().ToMethod(x => mockRouteAudioAVBPropertiesViewModel.Object).InSingletonScope();
            var mockRouteAudioBLULinkPropertiesViewModel = new Mock<IRouteAudioBLULinkPropertiesViewModel>();
            Bind<IRouteAudioBLULinkPropertiesViewModel>().ToMethod(x => mockRouteAudioBLULinkPropertiesViewModel.Object).InSingletonScope();
            var mockRoomCombineExplorerMediator = new Mock<IRoomCombineExplorerMediator>();
            Bind<IRoomCombineExplorerMediator>().ToMethod(x => mockRoomCombineExplorerMediator.Object).InSingletonScope();
            var mockPartitionRemovalService = new Mock<IPartitionRemovalService>();
            Bind<IPartitionRemovalService>().ToMethod(x => mockPartitionRemovalService.Object).InSingletonScope();
            var mockPartitionHelper = new Mock<IPartitionHelper>();
            Bind<IPartitionHelper>().ToMethod(x => mockPartitionHelper.Object).InSingletonScope();
            var mockRoomViewModelTracker = new Mock<IRoomViewModelTracker>();
            Bind<IRoomViewModelTracker>().ToMethod(x => mockRoomViewModelTracker.Object).InSingletonScope();
            var mockThirdPartyPropertiesScreen = new Mock<IThirdPartyPropertiesScreen>();
            Bind<IThirdPartyPropertiesScreen>().ToMethod(x => mockThirdPartyPropertiesScreen.Object).InSingletonScope();
            Bind<IDisplayEventLog>().To<EventLogStartStopDisplay>().InSingletonScope();
            Bind<IAddNetworkConnection>().To<NetworkAddConnectionViewModel>().InSingletonScope();
            Bind<IProxyInfoParser>().To<ProxyInfoParser>().InSingletonScope();
            Bind<ICustomizeWarningsDialog>().To<CustomizeWarningsDialogViewModel>().InSingletonScope();
            // Transient, so each request for the options dialog gets a new view model, while the
            // preference settings behind it remain singletons.
            Bind<IOptionsDialog>().To<OptionsDialogViewModel>().InTransientScope();
            Bind<IFunctionStateVariableFactory>().To<FunctionStateVariableFactory>().InSingletonScope();
            Bind<ISVFunctionFactory>().To<SVFunctionFactory>().InSingletonScope();
            Bind<IBehaviorStore>().To<BehaviorStore>().InSingletonScope();
            // Each request gets its own LogEvents object.
            Bind<ILogEvents>().To<LogEvents>().InTransientScope();
            // Returns the talker stream manager's static instance, read on first request and then
            // cached.
            Bind<INonHiQNetAVBTalkerStreamManager>().ToMethod(x => NonHiQNetAVBTalkerStreamManager.Instance).InSingletonScope();
            Bind<ISignalFollowingEngine>().To<SignalFollowingEngine>().InSingletonScope();
            Bind<IEthernetAVBHealthPanel>().To<EthernetAVBHealthPanelViewModel>().InSingletonScope();
            Bind<IGenericExplorerItemFactory>().To<GenericExplorerItemFactory>().InSingletonScope();
            Bind<IGoOnlineGatekeeper>().To<GoOnlineGatekeeper>().InSingletonScope();
            Bind<IGlobalContextTracker>().To<GlobalContextTracker>().InSingletonScope();
            Bind<IFileFactory>().To<FileFactory>().InSingletonScope();
            Bind<ITimeZoneSettings>().To<TimeZoneSettings>().InSingletonScope();
            Bind<IFileVersionSettings>().To<FileVersionSettings>().InSingletonScope();
            // The type name is fully qualified to choose the Venue.Models class as the
            // implementation.
            Bind<ISelfHealingVenueOptions>().To<Venue.Models.SelfHealingVenueOptions>().InSingletonScope();
            Bind<IRoomColorSettings>().To<RoomColorSettings>().InSingletonScope();
            var mockPresetConfigurationViewModel = new Mock<IPresetConfigurationViewModel>();
            Bind<IPresetConfigurationViewModel>().ToMethod(x => mockPresetConfigurationViewModel.Object).InSingletonScope()
                .WithConstructorArgument("subscribeToBlockColumnFieldActions", true);
            var mockAsynchronousLogicRenderer = new Mock<IAsynchronousLogicRenderer>();
            Bind<IAsynchronousLogicRenderer>().ToMethod(x => mockAsynchronousLogicRenderer.Object).InSingletonScope();
            // Resolves the preset recall service by asking the kernel for IVenuePresetRecall,
            // which is bound to the VenuePresetRecallManager singleton further down. Both
            // interfaces therefore share one manager object. The cast happens on each first
            // resolution, so if the class bound to IVenuePresetRecall stopped implementing
            // IVenuePresetRecallService, resolving this interface would throw an
            // InvalidCastException. The binding being declared later in Load does no harm, because
            // the lookup runs only when something requests this service.
            Bind<IVenuePresetRecallService>().ToMethod(x => (IVenuePresetRecallService)x.Kernel.Get<IVenuePresetRecall>()).InSingletonScope();
            Bind<IFileLoadNotifier>().To<FileLoadNotifier>().InSingletonScope();
            var mockCombinableRoomManager = new Mock<ICombinableRoomManager>();
            Bind<ICombinableRoomManager>().ToMethod(x => mockCombinableRoomManager.Object).InSingletonScope();
            var mockPartitionManager = new Mock<IPartitionManager>();
            Bind<IPartitionManager>().ToMethod(x => mockPartitionManager.Object).InSingletonScope();
            var mockSupportSchedulerIO = new Mock<ISupportSchedulerIO>();
            Bind<ISupportSchedulerIO>().ToMethod(x => mockSupportSchedulerIO.Object).InSingletonScope();
            Bind<IRuleEngine>().To<RuleEngine>().InSingletonScope();
            var mockRoomConfigManager = new Mock<IRoomConfigManager>();
            Bind<IRoomConfigManager>().ToMethod(x => mockRoomConfigManager.Object).InSingletonScope();
            var mockRoomGroupsToPOMappingStore = new Mock<IRoomGroupsToPOMappingStore>();
            Bind<IRoomGroupsToPOMappingStore>().ToMethod(x => mockRoomGroupsToPOMappingStore.Object).InSingletonScope();
            // The global:: prefix makes the name resolve from the root namespace, away from the
            // TELTANEX.VALRIBEX.Storage namespaces imported above.
            Bind<IFSVExplorerService>().To<global::Storage.Explorer.FSVExplorerService>().InSingletonScope();
            var mockSystemFunctions = new Mock<ISystemFunctions>();
            Bind<ISystemFunctions>().ToMethod(x => mockSystemFunctions.Object).InSingletonScope();
            // This binding also supplies the instance behind IVenuePresetRecallService, so
            // replacing it changes what both interfaces return.
            Bind<IVenuePresetRecall>().To<VenuePresetRecallManager>().InSingletonScope();
        }

        #endregion

        #endregion
    }
}
