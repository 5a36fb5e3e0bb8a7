/*
 * Extends Caliburn.Micro's event aggregator with counting: it lists subscribers and published
 * events as int-and-string pairs, and it starts, stops and resets the published-event counter.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface ICountedEventAggregator : IEventAggregator
    {
        IEnumerable<Tuple<int, string>> EventSubscribers { get; }
        IEnumerable<Tuple<int, string>> EventsPublished { get; }
        void ResetPublishedTypeCounter();
        void StartCountingPublishedEvents();
        void StopCountingPublishedEvents();
    }
}
