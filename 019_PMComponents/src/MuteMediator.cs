/*
 * Tracks mute-protection and solo-selection state by reacting to state-machine mode enter and
 * leave messages, and publishes derived flags such as AreToggleButtonsEnabled through
 * property-change notifications. The constructor registers with the event aggregator and the state
 * machine and stores itself as the static instance. Initialize must then be called to hook the
 * instance's own SoloMultipleOrMuteProtectionChanged event and to subscribe to further modes.
 * Setting IsMuteProtectionEnabled or IsSoloSelection raises SoloMultipleOrMuteProtectionChanged,
 * and that event becomes an AreToggleButtonsEnabled notification. The muting methods set IsMuted
 * inside a Muting SuspendAction scope and then raise MutingChanged once, provided no Muting
 * suspension is still active.
 */
using Caliburn.Micro;
using Components;
using Foundation;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using PMComponents.ViewModels;
using IEventAggregator = Caliburn.Micro.IEventAggregator;

namespace PMComponents
{
    public class MuteMediator : IDisposable, INotifyPropertyChanged, IMuteMediator, IHaveDefaultState, IDependency, IHandleModeChanged<IModeChangedMessage>
    {
        /// <summary>
        /// Set by the constructor, so Instance only turns to the service locator when no
        /// MuteMediator has been constructed yet.
        /// </summary>
        private static MuteMediator _instance;

        private readonly IStateMachine _stateMachine;

        public event EventHandler SoloMultipleOrMuteProtectionChanged;
        public event EventHandler MutingChanged;

        public MuteMediator(IEventAggregator events, IStateMachine stateMachine)
        {
            events.Subscribe(this);

            _stateMachine = stateMachine;
            _stateMachine.Subscribe(this, PMPreShowWorkflow.MuteProtection);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.MuteProtection);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.SoloMode);
            
            // Constructing a second MuteMediator replaces the static instance with the newer one.
            _instance = this; // we are the singleton
        }

        static readonly object Padlock = new object(); // thread-safe implementation of singleton pattern
        public static MuteMediator Instance
        {
            get
            {
                // Once the instance exists, this fast path skips the lock. The null check is
                // repeated inside the lock so that threads racing here resolve the service only
                // once. If the registered IMuteMediator is not a MuteMediator, the cast yields
                // null and Instance returns null.
                if (_instance != null) return _instance;

                lock (Padlock)
                    if (_instance == null)
                        _instance = ServiceLocator.Instance.GetService<IMuteMediator>() as MuteMediator;
                return _instance;
            }
        }

        /// <summary>
        /// Attaches the handler through Instance, which is normally this object because the
        /// constructor set it. Dispose removes the same handler through Instance.
        /// </summary>
        public void Initialize()
        {
            Instance.SoloMultipleOrMuteProtectionChanged += Instance_SoloMultipleOrMuteProtectionChanged;
            _stateMachine.Subscribe(this, PMRootWorkflow.Default);
            _stateMachine.Subscribe(this, PMMuteProtection.Default);
            _stateMachine.Subscribe(this, PMSoloMode.SoloSelection);
        }

        #region IDisposable interface

        public void Dispose()
        {
            Instance.SoloMultipleOrMuteProtectionChanged -= Instance_SoloMultipleOrMuteProtectionChanged;
        }

        #endregion IDisposable interface
        #region New Toggle Buttons

	    public bool ModebasedVisibility
	    {
	        get { return _stateMachine.IsInMode(PMOnlineControl.On); }
	    }

        private GroupingToolboxViewModel _groupingToolBoxVM;

	    public GroupingToolboxViewModel GroupingToolboxVM
         {
            // The setter stores nothing. It only asserts that the assigned value equals the one
            // the getter resolves, so the view model always comes from the service locator.
            set { TelnetLog.Assert(value == GroupingToolboxVM); }
             // The view model is resolved on first read and cached. If the service is not a
             // GroupingToolboxViewModel, the field stays null and the lookup is retried on the
             // next read.
             get { return _groupingToolBoxVM ?? (_groupingToolBoxVM = ServiceLocator.Instance.GetService<IGroupingToolboxViewModel>() as GroupingToolboxViewModel); }
	    }

	    public bool IsUsedForMuting
	    {
	        get { return _stateMachine.IsInMode(PMModeFunctions.Mute); }
	    }

	    private bool _isMuteProtectionEnabled;

        public bool IsMuteProtectionEnabled
	    {
	        get { return _isMuteProtectionEnabled; }
	        set
	        {
	            // Returning early on an unchanged value means repeated mode messages raise no
	            // extra events or notifications.
	            if (_isMuteProtectionEnabled == value) return;
	            _isMuteProtectionEnabled = value;
                if (SoloMultipleOrMuteProtectionChanged != null)
                    SoloMultipleOrMuteProtectionChanged(this, new EventArgs());
                OnPropertyChanged("IsMuteProtectionEnabled");
	        }
        }

	    public bool AreToggleButtonsEnabled
	    {
	        // With mute protection off and solo off this returns true. If either one is on, it
	        // returns false.
	        get { return !IsMuteProtectionEnabled && !IsSoloSelection; }
	    }

	    private bool _isSoloSelection;

	    public bool IsSoloSelection
	    {
	        get { return _isSoloSelection; }
	        set
	        {
                if (_isSoloSelection == value) return;
                _isSoloSelection = value;
                if (SoloMultipleOrMuteProtectionChanged != null)
                    SoloMultipleOrMuteProtectionChanged(this, new EventArgs());
                OnPropertyChanged("IsSoloSelection");
	        }
	    }

	    /// <summary>
	    /// Returns true without asking when no venue view model offering bandpasses is registered,
	    /// or when every associated bandpass is already muted; an empty set also counts as all
	    /// muted. Otherwise it shows a Yes/No warning and returns true only if the user answers
	    /// Yes.
	    /// </summary>
	    public bool CanMovetoSoloSelection()
	    {
            var ihasAllBandpasses = ServiceLocator.Instance.GetService<IPMVenueViewModel>() as IHaveAllBandpasses;
	        if (ihasAllBandpasses == null) return true;
    
            if (ihasAllBandpasses.GetAllAssociatedBandpasses().All(bp => bp.IsMuted)) return true;

	        var result = WPFMessageBox.Show("Solo Mute Mode",
                "Selecting Solo WILL MUTE ALL BANDPASSES! \nDo You Wish to Continue?", WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);

            return (result == WPFMessageBoxResult.Yes);
        }

	    void Instance_SoloMultipleOrMuteProtectionChanged(object sender, EventArgs e)
	    {
	        OnPropertyChanged("AreToggleButtonsEnabled");
	    }

	    #endregion New Toggle Buttons

        /// <summary>
        /// The leaving and entering checks are independent, so a message that implements both
        /// interfaces is handled by both blocks, leaving first.
        /// </summary>
        public void Handle(IModeChangedMessage msg)
        {
            var leavingmessage = msg as IModeLeavingMessage;

            if (leavingmessage != null)
            {
                if (leavingmessage.CallingMode.Equals(PMMuteProtection.Default))
                    IsMuteProtectionEnabled = false;

                if (leavingmessage.CallingMode.Equals(PMSoloMode.SoloSelection))
                {
                   IsSoloSelection = false;
                   // Leaving solo selection re-derives mute protection from the current mode, so
                   // it turns back on if the state machine is still in mute protection.
                   IsMuteProtectionEnabled = _stateMachine.IsInMode(PMMuteProtection.Default);
                }
            }

            var enteringmessage = msg as IModeEnteringMessage;
            if (enteringmessage != null)
            {
                if (enteringmessage.CallingMode.Equals(PMMuteProtection.Default))
                    IsMuteProtectionEnabled = true;

                if (enteringmessage.CallingMode.Equals(PMSoloMode.SoloSelection))
                    IsSoloSelection = true;
            }

            // Raised for every message whatever mode it names, because ModebasedVisibility reads
            // the state machine directly.
            OnPropertyChanged("ModebasedVisibility");
        }

        public void MuteContainer(CircuitableGriddedNodeCollection model)
        {
            MuteCircuitBandpasses(true, model.GetCircuits());
        }

        public void UnMuteContainer(CircuitableGriddedNodeCollection model)
        {
            MuteCircuitBandpasses(false, model.GetCircuits());
        }

        /// <summary>
        /// Only associated bandpasses are touched, and each one gets the same muted state as its
        /// associated partner. MutingChange runs after the suspension scope ends, so listeners get
        /// one notification instead of one per bandpass.
        /// </summary>
        private void MuteCircuitBandpasses(bool doMute, IEnumerable<ICircuit> circuits)
        {
            using (new SuspendAction(SuspendAction.SuspendActionType.Muting))
            {
                foreach (var bandpass in circuits.SelectMany(circuit => circuit.Bandpasses).Where(bandpass=>bandpass.IsAssociated))
                {
                    var associatedBandpass = bandpass.AssociatedBandpass;
                    associatedBandpass.IsMuted = doMute;
                    bandpass.IsMuted = doMute;
                }
            }

            MutingChange();
        }

        /// <summary>
        /// Unlike the solo check, this covers all bandpasses, not only associated ones. The list is
        /// materialized before muting. MutingChange runs even when no venue view model is found.
        /// </summary>
        public void MuteAllBandpasses()
        {
            var ihasAllBandpasses = ServiceLocator.Instance.GetService<IPMVenueViewModel>() as IHaveAllBandpasses;
                    
            if (ihasAllBandpasses != null)
            {
                var bandpasses = ihasAllBandpasses.GetAllBandpasses().ToList();
                using (new SuspendAction(SuspendAction.SuspendActionType.Muting))
                    bandpasses.ForEach(bp => bp.Mute());
            }

            MutingChange();
        }

        public void MutingChange()
        {
            // Suppressed while any Muting suspension is active, for example when called from
            // inside another SuspendAction scope.
            if (MutingChanged != null && !SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Muting))
                MutingChanged(this, new EventArgs());
        }

        public void BandpassSelectionChanged()
        {
            GroupingToolboxVM.BandpassSelectionChanged();
        }

        public void RevertToDefault()
        {
            IsSoloSelection = false;
        }

        public delegate void AllSVsInSameStateEventHandler(object sender, bool muted);
        private event AllSVsInSameStateEventHandler _allSVsInSameState;
        /// <summary>
        /// The custom accessors keep each handler in the invocation list at most once. Adding a
        /// delegate that is already present does nothing, and removing one that is absent does
        /// nothing.
        /// </summary>
        public event AllSVsInSameStateEventHandler AllSVsInSameState
        {
            add
            {
                if (_allSVsInSameState == null || !_allSVsInSameState.GetInvocationList().Contains(value))
                    _allSVsInSameState += value;
            }
            remove
            {
                if (_allSVsInSameState != null && _allSVsInSameState.GetInvocationList().Contains(value))
                    _allSVsInSameState -= value;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
