using System;

namespace NetworkUtils
{
    /// <summary>
    /// A controller that waits in the event-log throttle's queue.
    /// </summary>
    public interface IThrottleQueueItem
    {
        ImportRALRAREXEventLogThrottle Throttle { get; set; }
        DateTime EnqueuedTimestamp { get; set; }
    }
}
