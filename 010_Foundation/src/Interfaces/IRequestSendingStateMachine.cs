namespace Foundation.Interfaces
{
    /// <summary>
    /// A device state machine that sends the design to its device or receives the device's
    /// settings (Send and Receive of ISynchronizationBasedStateMachine).
    /// </summary>
    public interface IRequestSendingStateMachine : ISynchronizationBasedStateMachine
    {
    }
}
