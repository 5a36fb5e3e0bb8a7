/*
 * Starts Performance Manager as a single instance and wires Caliburn.Micro to a Ninject-backed
 * composition root. The constructor takes a machine-wide named mutex and then either exits or
 * calls Start. Caliburn next runs StartRuntime, which creates the container, and then Configure,
 * which registers components, fetches the reaper and event aggregator and builds the mode tree.
 * Each object Caliburn resolves through GetInstance is handed to the reaper with a callback that
 * releases it from the container. OnExit releases the two held services and then tears down the
 * composition root.
 */
namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Caliburn.Micro;
    using Controls;
    using Infragistics.Windows.Ribbon;
    using Foundation;
    using Foundation.Extensions;
    using Foundation.Interfaces;
    using Interfaces;
    using Utilities;

    public class PMAppBootstrapper : BootstrapperBase
    {
        private IContainer _container;
        private IGrimReaper _reaper;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Kept in a field for the life of the bootstrapper so the named mutex stays owned while
        /// the app runs, and a second process finds it already exists.
        /// </summary>
        private Mutex _systemLevelMutex;

        public PMAppBootstrapper()
            : base(true)
        {
            const string MUTEX_NAME = "PMAdler";

            bool ok;
            try
            {
                // ok receives the createdNew flag: it is true only when this call created the
                // mutex, and false when another process already has one with this name, which
                // sends control to the exit branch.
                _systemLevelMutex = new Mutex(true, MUTEX_NAME, out ok);
            }
            catch(Exception)
            {
                TelnetLog.Assert(false, $@"Can't create mutex: {MUTEX_NAME}");

                // A failure to create the mutex is handled like a second running instance, so the
                // app exits instead of starting.
                ok = false;
            }

            if(ok == false)
            {
                MessageBox.Show("Running two instances of Performance Manager is currently not supported.", "Performance Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                Environment.Exit(0); // Really intended to end the application. MessageBox.Close didn't quite cut it.
            }
            else
            {
                GC.Collect();
                Start();
            }
        }

        protected override void StartRuntime()
        {
            StartupPreamble.SetupUnhandledExceptionCatcher();

            // set up the layout container
            _container = new PMCompositionRootContainer();

            // Configure the debug logs
            LogManager.GetLog = t => new DebugLogger(t);

            // _container has to be assigned before this call, because the base StartRuntime runs
            // Configure, which uses it.
            base.StartRuntime();
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // Caliburn searches only these assemblies for views and view models. Every part builds
            // into this one assembly.
            return new[]
            {
                Assembly.GetExecutingAssembly()
            };
        }

        protected override void Configure()
        {
            // In the designer no container work is done, so design-time views open without
            // building the kernel.
            if(Execute.InDesignMode) return;

            //Composition root has to build components before we do anything
            //besides the LayoutContainer constructor.
            _container.Register();

            // The reaper is fetched straight from the container, not through the GetInstance
            // override. It must be set before any call to that override, which subscribes every
            // instance with _reaper.
            _reaper = (IGrimReaper)_container.GetInstance(typeof(IGrimReaper), null);
            _eventAggregator = (IEventAggregator)_container.GetInstance(typeof(IEventAggregator), null);

            ConfigureConventions();

            var stateMachine = (IStateMachine)GetInstance(typeof(IStateMachine), null);
            // Without a state machine, the mode tree, view locator and availability effect setup
            // are all skipped.
            if(stateMachine == null) return;

            //giving the modes concrete relationships

            CreateModeTree(stateMachine);

            //Caliburn / WPF styling only
            CaliburnHelpers.ConfigureViewLocator();
            CaliburnHelpers.ConfigureApplyAvailabilityEffect();

            // WPF Styling only
            // Winforms Style Buttons
            System.Windows.Forms.Integration.WindowsFormsHost.EnableWindowsFormsInterop(); // needed to use Winforms in WPF
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            // Releasing these two first removes them from the root's tracking table, so
            // FinalCleanup does not report them as never released.
            _container.Release(_reaper);
            _container.Release(_eventAggregator);

            _container.FinalCleanup();

            // Call Parent
            base.OnExit(sender, e);
        }

        #region Helper

        private static void ConfigureConventions()
        {
            // Caliburn WPF styling only
            BindingScope.GetNamedElements = CaliburnHelpers.GetFields;

            ConventionManager.AddElementConvention<EditableTextBlock>(TextBlock.TextProperty, "Text", "DataContextChanged"); // By default, EditableTextBlock.TextBox would be bound to DataContext, which is not supposed to happen.
            ConventionManager.AddElementConvention<GalleryItemPresenter>(null, "", "MouseDoubleClick");
            ConventionManager.AddElementConvention<MenuTool>(null, "", "Click");
            // MenuItem binds ItemsSource by name, passes its DataContext as the action parameter
            // and fires actions on Click.
            ConventionManager.AddElementConvention<MenuItem>(ItemsControl.ItemsSourceProperty, "DataContext", "Click");
            ConventionManager.AddElementConvention<GalleryTool>(GalleryTool.SelectedItemProperty, "", "");
        }

        public static void CreateModeTree(IStateMachine stateMachine)
        {
            PMModeTree.Create(stateMachine);
        }


        /// <summary>
        /// Each resolved object is registered with the reaper along with a callback that releases
        /// it from the container, so its release is driven by the reaper and not by the caller. The
        /// key is passed on, but the container ignores it.
        /// </summary>
        protected override object GetInstance(Type serviceType, string key)
        {
            object instance = _container.GetInstance(serviceType, key);

            // create the reaper for this object
            _reaper.SubscribeForFuneralInvitation(
                instance,
                (doomedResult) => _container.Release(doomedResult));

            return instance;
        }

        protected override IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return _container.GetAllInstances(serviceType);
        }

        protected override void BuildUp(object instance)
        {
            _container.BuildUp(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // The splash screen is skipped when running as a server.
            if(ApplicationState.IsServer == false)
            {
                ShowSplshScreen();
            }

            TeltaNexStrings.AppAssemblyName = "PMShell";
            ApplicationState.SetPerformanceManager();

            base.OnStartup(sender, e);

            // Runs after base.OnStartup and after the assembly name and Performance Manager state
            // are set, so the shell resolves through GetInstance with those in place.
            DisplayRootViewFor<IPMShell>();

            var stateMachine = (IStateMachine)GetInstance(typeof (IStateMachine), null);
        }

        private void ShowSplshScreen()
        {
            var splash = new SplashScreen("Resources/Performance Manager.png");
            // Passing true lets WPF close the splash automatically once the main window has
            // loaded.
            splash.Show(true);
        }

        #endregion
    }
}
