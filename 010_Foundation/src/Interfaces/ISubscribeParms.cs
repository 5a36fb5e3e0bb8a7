/*
 * Gives subscription timing: one poll wait in milliseconds and two trend waits in seconds.
 */
namespace Foundation.Interfaces
{
    public interface ISubscribeParms
    {
        int PollWaitTimeMilliSeconds { get; }
        int TotalDownTrendWaitTimeSeconds { get; }
        int StartTrendCalculationWaitTimeSeconds { get; }
    }
}
