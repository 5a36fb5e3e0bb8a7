/*
 * Tracks one venue element's synchronization state and derives every progress and action flag from
 * it. Each flag is a broadcasting sync that views can watch. Setting State fires the state sync's
 * change handler, which runs Follow to recompute the flags. Load, Receive and Send each check
 * their flag, move to a busy state and then pass a request type to the request function. Without a
 * request function, no action flag is ever true, so those calls do nothing.
 */
using System;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace NetworkSynchronization
{
    /// <summary>
    /// The synchronization state of one venue element. A device's machine hands its send, receive
    /// and load requests to the device sync queue (the request function); a collection or a device
    /// off the network has nothing to exchange, so it stays synchronized and offers no action.
    /// Every other value follows from the current state.
    /// </summary>
    public class SynchronizationStateMachine : IRequestSendingStateMachine
    {
        /// <summary>
        /// May be null. Follow then keeps CanLoad, CanReceive and CanSend false, so Request always
        /// returns before calling it.
        /// </summary>
        private readonly Action<SyncRequestType> _request;
        private readonly UnitSync<float> _progress = Create(0f);
        private readonly UnitSync<bool> _isProgressIndeterminate = Create(false);
        private readonly UnitSync<SynchronizationState> _currentState;
        private readonly UnitSync<bool> _isInMixedState = Create(false);
        private readonly UnitSync<bool> _readyForAction = Create(false);
        private readonly UnitSync<bool> _canLoad = Create(false);
        private readonly UnitSync<bool> _canReceive = Create(false);
        private readonly UnitSync<bool> _canSend = Create(false);

        public SynchronizationStateMachine(Action<SyncRequestType> request, SynchronizationState initialState)
        {
            _request = request;
            _currentState = new UnitSync<SynchronizationState>(new SyncSettings<SynchronizationState>
            {
                InitialValue = initialState,
                ValueChanged = (oldState, newState, tag) => Follow(newState)
            });
            // Brings the flags, which all start at their defaults above, in line with the initial
            // state from the start.
            Follow(initialState);
        }

        private static UnitSync<T> Create<T>(T initialValue)
        {
            return new UnitSync<T>(new SyncSettings<T> { InitialValue = initialValue });
        }

        public IBroadcastingUnitSync<float> ProgressSync { get { return _progress; } }
        public IBroadcastingUnitSync<bool> IsProgressIndeterminateSync { get { return _isProgressIndeterminate; } }
        public IBroadcastingUnitSync<SynchronizationState> CurrentStateSync { get { return _currentState; } }
        public IBroadcastingUnitSync<bool> IsInMixedState { get { return _isInMixedState; } }
        public IBroadcastingUnitSync<bool> ReadyForActionSync { get { return _readyForAction; } }
        public IBroadcastingUnitSync<bool> CanLoadSync { get { return _canLoad; } }
        public IBroadcastingUnitSync<bool> CanReceiveSync { get { return _canReceive; } }
        public IBroadcastingUnitSync<bool> CanSendSync { get { return _canSend; } }

        public SynchronizationState State
        {
            get { return _currentState.Value; }
            set { _currentState.SettableValue = value; }
        }

        public bool IsBusy
        {
            get { return IsBusyState(State); }
        }

        public void Load()
        {
            Request(_canLoad, SyncRequestType.ALL, SynchronizationState.Loading);
        }

        public void Receive()
        {
            Request(_canReceive, SyncRequestType.ForceReceive, SynchronizationState.Recieving);
        }

        public void Send()
        {
            Request(_canSend, SyncRequestType.ForceSend, SynchronizationState.Sending);
        }

        /// <summary>
        /// The state is set before the request is sent. Follow then clears the flag at once, so a
        /// second call made while busy is refused. For example, Send from NeedsSynchronizing moves
        /// to Sending, which makes CanSend false.
        /// </summary>
        private void Request(UnitSync<bool> can, SyncRequestType request, SynchronizationState busyState)
        {
            if (!can.Value)
            {
                return;
            }
            State = busyState;
            _request(request);
        }

        private static bool IsBusyState(SynchronizationState state)
        {
            return state == SynchronizationState.Loading || state == SynchronizationState.Sending || state == SynchronizationState.Recieving;
        }

        /// <summary>
        /// Take NeedsSynchronizing with a request function: busy is false and exchangeable is true.
        /// Progress becomes 0, ReadyForAction becomes true, CanLoad becomes false, and CanReceive
        /// and CanSend become true. Synchronized gives the same flags but with progress 1.
        /// </summary>
        private void Follow(SynchronizationState state)
        {
            bool busy = IsBusyState(state);
            bool exchangeable = _request != null && (state == SynchronizationState.NeedsSynchronizing || state == SynchronizationState.Synchronized);
            // Progress has no known amount while an action runs, so views show it as
            // indeterminate.
            _isProgressIndeterminate.SettableValue = busy;
            _progress.SettableValue = state == SynchronizationState.Synchronized ? 1f : 0f;
            // No action is offered while busy, nor for Uninitialized or Missing.
            _readyForAction.SettableValue = !busy && state != SynchronizationState.Uninitialized && state != SynchronizationState.Missing;
            // Loading is offered only from NeedsLoading or LoadingErrorOccured, so a failed load
            // can be retried.
            _canLoad.SettableValue = _request != null && (state == SynchronizationState.NeedsLoading || state == SynchronizationState.LoadingErrorOccured);
            _canReceive.SettableValue = exchangeable;
            _canSend.SettableValue = exchangeable;
        }
    }
}
