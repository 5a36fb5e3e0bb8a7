/*
 * Backs a floating dock pane that shows system test results and lives only while the online
 * control system test mode is active. It creates its window remote from the factory, passing
 * itself through a lambda. It subscribes to the SystemTest mode, and any mode change that leaves
 * that mode clears the shared circuit test report and closes the window.
 */
using System;
using Caliburn.Micro;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using System.Windows;
using Foundation;

namespace PMComponents.ViewModels
{
    public class TestSystemResultWindowViewModel : Screen, ITestSystemResult, IHaveCustomVisibilityConditions, IHandleModeChanged<IModeChangedMessage>
    {
        private readonly IWindowRemote _remote;
        private IStateMachine _stateMachine;
        public TestSystemResultWindowViewModel(ICommonRemoteFactory commonremoteFactory, IStateMachine stateMachine)
        {
            _remote = commonremoteFactory.CreateRemote(() => this);
            DisplayName = String.Empty;
            _stateMachine = stateMachine;
            _stateMachine.Subscribe(this, PMOnlineControl.SystemTest);
        }

        public IWindowRemote Remote { get { return _remote; } }
        public DockManagerSettings DefaultDisplaySettings { get { return new DockManagerSettings(true, PaneLocation.Floating, true, true, false, false, false, false, null); } }
        public DocumentOrderOptions DockOrder { get { return DocumentOrderOptions.None; } }
        public IVenueElementKey AssociatedElementKey { get { return null; } }
        public bool ReplacesViewsOfSameOrder { get { return false; } }
        public bool CustomVisibilityCondition { get { return true; } }
        public void Handle(IModeChangedMessage message)
        {
            // Leaving SystemTest empties the static circuit report before closing, so the next
            // test run starts with no stale results.
            if (!_stateMachine.IsInMode(PMOnlineControl.SystemTest))
            {
                TestReportViewModel.CircuitTestReport.Clear();
                TryClose();
            }
        }
    }
}
