namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Foundation.Interfaces;

    /// <summary>
    /// Tells whether a venue file is loading. The venue file IO sets IsFileLoading around a read;
    /// when the load ends, the subscribers are called, lowest priority value first, so work that
    /// waits for the whole venue (linking subscribes with int.MaxValue) runs last.
    /// </summary>
    public class FileLoadNotifier : IFileLoadNotifier
    {
        private readonly List<KeyValuePair<Action, int>> _subscribers = new List<KeyValuePair<Action, int>>();
        private bool _isFileLoading;

        public bool IsFileLoading
        {
            get { return _isFileLoading; }
            set
            {
                var loadEnded = _isFileLoading && !value;
                _isFileLoading = value;
                if(!loadEnded) return;

                // A copy, so a callback may subscribe or unsubscribe while the list is walked.
                foreach(var subscriber in _subscribers.OrderBy(s => s.Value).ToList())
                    subscriber.Key();
            }
        }

        public void Subscribe(Action callback, int priority)
        {
            _subscribers.Add(new KeyValuePair<Action, int>(callback, priority));
        }

        public void Unsubscribe(Action callback)
        {
            _subscribers.RemoveAll(s => s.Key == callback);
        }
    }
}
