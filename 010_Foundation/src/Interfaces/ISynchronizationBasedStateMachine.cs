namespace Foundation.Interfaces
{
    /// <summary>
    /// Each value is exposed as a broadcasting sync unit, so observers are told when it changes.
    /// </summary>
    public interface ISynchronizationBasedStateMachine
    {
        IBroadcastingUnitSync<float> ProgressSync { get; }
        IBroadcastingUnitSync<bool> IsProgressIndeterminateSync { get; }
        IBroadcastingUnitSync<SynchronizationState> CurrentStateSync { get; }

        /// <summary>
        /// True if current state is mixed state. Onwer of the speaker modified it.
        /// </summary>
        IBroadcastingUnitSync<bool> IsInMixedState { get; }

        IBroadcastingUnitSync<bool> ReadyForActionSync { get; }

        /// <summary>
        /// Check each Can flag before calling the matching Load, Receive or Send.
        /// </summary>
        IBroadcastingUnitSync<bool> CanLoadSync { get; }
        void Load();
        IBroadcastingUnitSync<bool> CanReceiveSync { get; }
        void Receive();
        IBroadcastingUnitSync<bool> CanSendSync { get; }
        void Send();
    }
}
