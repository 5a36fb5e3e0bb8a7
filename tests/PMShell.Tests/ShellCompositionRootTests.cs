using System;
using System.Collections.Generic;
using System.IO;
using AccessControl;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using NetworkUtils;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Storage.Database;
using TELTANEX.VALRIBEX.Storage.Products;
using Utilities;
using Venue;

namespace PMShell.Tests
{
    /// <summary>
    /// The composition root built as the bootstrapper builds it (all the shell's modules), without
    /// WPF: the services that the jobs without a screen use.
    /// </summary>
    [TestFixture]
    public class ShellCompositionRootTests
    {
        [TearDown]
        public void DestroyRoot()
        {
            PMCompositionRoot.DestroyInstance();
            // What starting the start-up dependencies leaves: the import's queue thread, the log's settings, the panel display.
            ImportRALRAREXEventLogThrottleInitializer.Throttle.Stop();
            TeltaNexLog.Preferences = null;
            TeltaNexApplication.IDisplayPanel = null;
        }

        [Test]
        public void CompositionRoot_ResolvesTheRealServicesOfTheJobsWithoutScreens()
        {
            var root = PMCompositionRoot.Instance;
            Assert.That(root.Registered, Is.True);

            var expected = new Dictionary<Type, Type>
            {
                { typeof(ITimeZoneSettings), typeof(TimeZoneSettings) },
                { typeof(IFileVersionSettings), typeof(FileVersionSettings) },
                { typeof(IStateVariableItemService), typeof(StateVariableItemService) },
                { typeof(IFTPClientFactory), typeof(FTPClientFactory) },
                { typeof(IBSSEventLogDefReader), typeof(BSSEventLogDefReader) },
                { typeof(IValidModeEnforcer), typeof(ValidModeEnforcer) },
                { typeof(IRuleEngine), typeof(RuleEngine) },
                { typeof(IVenuePresetRecall), typeof(VenuePresetRecallManager) },
                { typeof(IGenericSpeakerManager), typeof(GenericSpeakerManager) },
                { typeof(IStateMachine), typeof(ModeManager.StateMachine) },
                { typeof(ISVNotificationProvider), typeof(StateVariableChangedNotificationService) },
                { typeof(IFSVExplorerService), typeof(Storage.Explorer.FSVExplorerService) },
            };
            foreach (var pair in expected)
            {
                Assert.That(root.Resolve(pair.Key, false), Is.TypeOf(pair.Value), pair.Key.Name);
            }
            // The venue file writer and reader and the options pages share one set of settings.
            Assert.That(root.Resolve(typeof(ITimeZoneSettings), false), Is.SameAs(root.Resolve(typeof(ITimeZoneSettings), false)));
            // The venue surface's preferences are the program's.
            Assert.That(root.Resolve(typeof(IPreferences), false), Is.SameAs(root.Resolve(typeof(IPMPreferences), false)));
        }

        /// <summary>
        /// The start-up dependencies that the shell is given (IApplicationDependency), each resolved
        /// from the root and started as PMStartupDependencies starts them. Under Mono those that reach
        /// a WPF type (the window manager, the ribbon) cannot be made; none may lack a binding. The
        /// event log gets the loaded log settings, and the explorer is a pane the shell can show.
        /// </summary>
        [Test]
        public void CompositionRoot_ComposesAndStartsTheStartUpDependencies()
        {
            var root = PMCompositionRoot.Instance;
            var made = new List<Type>();
            foreach (var parameter in typeof(PMStartupDependencies).GetConstructors()[0].GetParameters())
            {
                object dependency;
                try
                {
                    dependency = root.Resolve(parameter.ParameterType, false);
                }
                catch (Exception e) when (e is TypeLoadException || (e is FileNotFoundException && e.Message.Contains("PresentationFramework")))
                {
                    continue;
                }
                Assert.That(dependency.GetType().Assembly, Is.SameAs(typeof(PMStartupDependencies).Assembly), parameter.Name);
                (dependency as IStartupDependency)?.Start();
                made.Add(dependency.GetType());
            }

            var options = (IPMSupportOptions)root.Resolve(typeof(ISupportOptions), false);
            Assert.That(made, Is.SupersetOf(new[] { typeof(DllLoader), options.GetType(), typeof(DatabaseLoader) }));
            Assert.That(TeltaNexLog.Preferences, Is.SameAs(options.Prefs.LogPrefs));
            var screens = (IParameterlessScreenFactory)root.Resolve(typeof(IParameterlessScreenFactory), false);
            Assert.That(screens.CreateExplorer(), Is.InstanceOf<IWindowViewModel>());
        }

        /// <summary>
        /// Settings is associated with the online explorer filter as PMModeTransitionManager.Initialize
        /// does. The pane's own filter passes the rules of the items the trees hold: devices
        /// (Apparatus), their virtual devices and objects (no FilterObjects), parameters
        /// (StateVariable, none of the narrowing flags) and the Application root (Documents).
        /// </summary>
        [Test]
        public void EnteringSettings_GivesTheExplorerTheOnlineFilter_AndLeavingItGivesBackThePanesOwn()
        {
            var root = PMCompositionRoot.Instance;
            var stateMachine = (IStateMachine)root.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(stateMachine);
            var explorer = (IExplorer)root.Resolve(typeof(IExplorer), false);
            var own = explorer.Filter;
            Assert.That(own & (ExplorerFilter.Apparatus | ExplorerFilter.StateVariable | ExplorerFilter.Documents | ExplorerFilter.FilterObjects
                | ExplorerFilter.SettableStateVariable | ExplorerFilter.GettableStateVariable | ExplorerFilter.SensorStateVariable),
                Is.EqualTo(ExplorerFilter.Apparatus | ExplorerFilter.StateVariable | ExplorerFilter.Documents));
            var filters = (IModeToFilterAssociationCollection)root.Resolve(typeof(IModeToFilterAssociationCollection), false);
            Assert.That(filters, Is.TypeOf<ModeManager.ModeToFilterAssociationCollection>());
            filters.AddAssociation(PMModeFunctions.Settings, ExplorerFilter.OnlineExplorer, true);

            // The pane then refreshes its trees' WPF collection views, which cannot load under Mono.
            Action<Enum> change = mode =>
            {
                try { stateMachine.ChangeMode(mode); }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException.Message.Contains("PresentationFramework")) { }
            };
            change(PMModeFunctions.Settings);
            Assert.That(explorer.Filter, Is.EqualTo(ExplorerFilter.OnlineExplorer));
            change(PMModeFunctions.Meters);
            Assert.That(explorer.Filter, Is.EqualTo(own));
        }
    }
}
