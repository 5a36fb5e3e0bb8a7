/*
 * Declares no named members; without a cast only 0 exists.
 */
namespace Foundation.Interfaces
{
    public enum EventLogPurgingPeriod
    {

    }
}
