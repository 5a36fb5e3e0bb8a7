// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// running work on the UI thread. Without a WPF application (no UI dispatcher handed over by the bootstrapper) the
// action runs at once on the calling thread. No WPF type is named here, so this loads where WPF does not.
using System;

namespace Caliburn.Micro
{
    public static class Execute
    {
        private static Action<System.Action> _onUIThread;
        private static bool _inDesignMode;

        /// <summary>Called by the bootstrapper with the way to run an action on the UI thread and wait for it.</summary>
        internal static void Initialize(Action<System.Action> onUIThread, bool inDesignMode)
        {
            _onUIThread = onUIThread;
            _inDesignMode = inDesignMode;
        }

        public static bool InDesignMode
        {
            get { return _inDesignMode; }
        }

        public static void OnUIThread(System.Action action)
        {
            var onUIThread = _onUIThread;
            if (onUIThread == null)
                action();
            else
                onUIThread(action);
        }
    }
}
