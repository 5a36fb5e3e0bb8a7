using Foundation.Interfaces;

namespace NetworkSynchronization
{
    /// <summary>
    /// What a device view or explorer item holds of its element's synchronization: the element's
    /// state machine, kept by the mediator, through which it sends.
    /// </summary>
    public class SynchronizationViewModel : ISynchronizeDevices
    {
        public SynchronizationViewModel(ISynchronizationBasedStateMachine stateMachine)
        {
            StateMachine = stateMachine;
        }

        public ISynchronizationBasedStateMachine StateMachine { get; private set; }

        public void Send()
        {
            if (StateMachine.CanSendSync.Value)
            {
                StateMachine.Send();
            }
        }
    }
}
