/*
 * Declares one argument-free BatchProcessComplete callback for implementers.
 */
namespace Foundation
{
    public interface IWantNotificationWhenBatchProcessingFinishes
    {
        void BatchProcessComplete();
    }
}
