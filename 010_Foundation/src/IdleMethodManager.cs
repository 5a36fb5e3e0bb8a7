using System;
using System.Collections.Generic;
using System.Windows.Interop;

namespace Foundation
{
    /// <summary>
    /// Runs queued methods once the UI thread is idle. A method queued again before it has run
    /// runs once. Nothing runs while Pause is set or before Create.
    /// </summary>
    public static class IdleMethodManager
    {
        public delegate void IdleMethod();

        private static readonly List<IdleMethod> _queue = new List<IdleMethod>();
        private static readonly object _lock = new object();
        private static bool _created;

        public static bool Pause { get; set; }

        public static void Create()
        {
            if (_created) return;
            ComponentDispatcher.ThreadIdle += OnThreadIdle;
            _created = true;
        }

        public static void Destroy()
        {
            if (!_created) return;
            ComponentDispatcher.ThreadIdle -= OnThreadIdle;
            _created = false;
            lock (_lock) _queue.Clear();
        }

        public static void Queue(IdleMethod method)
        {
            if (method == null) return;
            lock (_lock)
            {
                if (!_queue.Contains(method)) _queue.Add(method);
            }
        }

        private static void OnThreadIdle(object sender, EventArgs e)
        {
            if (Pause) return;
            List<IdleMethod> methods;
            lock (_lock)
            {
                if (_queue.Count == 0) return;
                // Taken out first, so a method that queues more work runs it on a later idle.
                methods = new List<IdleMethod>(_queue);
                _queue.Clear();
            }
            foreach (var method in methods) method();
        }
    }
}
