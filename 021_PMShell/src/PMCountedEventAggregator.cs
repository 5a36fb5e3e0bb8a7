/*
 * Wraps Caliburn.Micro's event aggregator and keeps two tallies keyed by runtime type: one for
 * subscribers, kept at all times, and one for published messages, kept only while counting is
 * switched on. Subscribe and Unsubscribe adjust the subscriber tally before handing the instance
 * to the base class. Publish counts the message first when counting is on, then delivers it as
 * usual. Both tallies are read as fresh lists of (count, type name) pairs. Start and Stop of
 * published counting each clear the published tally.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace PMShell
{
    class PMCountedEventAggregator : EventAggregator, ICountedEventAggregator
    {
        /// <summary>
        /// Counts subscribers per concrete subscriber type. Entries are never removed, so a type
        /// whose instances have all unsubscribed stays listed with a count of 0.
        /// </summary>
        private Dictionary<Type, int> _subscribersCountByType;
        private Dictionary<Type, int> _publishedCountByType;
        /// <summary>
        /// Off by default, so Publish tallies nothing until StartCountingPublishedEvents is called.
        /// </summary>
        bool _countingPublishedEvents;

        public PMCountedEventAggregator()
        {
            _subscribersCountByType = new Dictionary<Type, int>();
            _publishedCountByType = new Dictionary<Type, int>();

            _countingPublishedEvents = false;
        }

        public override void Publish(object message, Action<System.Action> marshal)
        {
            if (_countingPublishedEvents)
            {
                // Tallied before the base class delivers the message, so the count reflects calls
                // to Publish, not the number of handlers reached.
                Type type = message.GetType();
                if (_publishedCountByType.ContainsKey(type))
                    _publishedCountByType[type]++;
                else
                    _publishedCountByType[type] = 1;
            }
            base.Publish(message, marshal);
        }

        public override void Subscribe(object instance)
        {
            Type type = instance.GetType();
            if (_subscribersCountByType.ContainsKey(type))
                _subscribersCountByType[type]++;
            else
                _subscribersCountByType[type] = 1;
            base.Subscribe(instance);
        }

        public override void Unsubscribe(object instance)
        {
            Type type = instance.GetType();
            // Only a type already seen by Subscribe is decremented. An unknown type leaves the
            // tally untouched but is still passed on to the base class.
            if (_subscribersCountByType.ContainsKey(type))
                _subscribersCountByType[type]--;
            base.Unsubscribe(instance);
        }

        public IEnumerable<Tuple<int, string>> EventSubscribers
        {
            get
            {
                // A new list is built on each read, so callers get a snapshot. Only Type.Name is
                // used, so two types with the same name in different namespaces appear as two
                // entries with the same string.
                List<Tuple<int, string>> tupList = new List<Tuple<int, string>>();
                _subscribersCountByType.Apply(pair => tupList.Add(Tuple.Create<int, string>(pair.Value, pair.Key.Name)));
                return tupList;
            }
        }
        public IEnumerable<Tuple<int, string>> EventsPublished
        {
            get
            {
                List<Tuple<int, string>> tupList = new List<Tuple<int, string>>();
                _publishedCountByType.Apply(pair => tupList.Add(Tuple.Create<int, string>(pair.Value, pair.Key.Name)));
                return tupList;
            }
        }

        public void ResetPublishedTypeCounter()
        {
            _publishedCountByType.Clear();
        }

        public void StartCountingPublishedEvents()
        {
            // The tally is cleared before counting resumes, so each counting session starts from
            // zero. Stop also clears it, so reading EventsPublished after Stop gives an empty
            // list.
            ResetPublishedTypeCounter();
            _countingPublishedEvents = true;
        }

        public void StopCountingPublishedEvents()
        {
            _countingPublishedEvents = false;
            ResetPublishedTypeCounter();
        }

    }
}
