using System;
using System.Threading;
using System.Windows.Forms;
using Foundation;

namespace Utilities
{
    /// <summary>
    /// What the program does before anything else: claims its named mutexes and catches the
    /// exceptions nothing else handles.
    /// </summary>
    public static class StartupPreamble
    {
        /// <summary>
        /// Claims the session-wide mutex of the given name. <paramref name="running"/> is true when
        /// another holder of the name was running already, so this call did not create it. The
        /// caller keeps the name claimed until it disposes the result.
        /// </summary>
        public static IDisposable IsOtherAppRunning(out bool running, string appName)
        {
            bool created;
            var mutex = new Mutex(true, appName, out created);
            running = !created;
            return mutex;
        }

        /// <summary>
        /// Sends every exception that escapes a thread, the WinForms loop or the WPF dispatcher to
        /// the exception tracker.
        /// </summary>
        public static void SetupUnhandledExceptionCatcher()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Report(e.ExceptionObject as Exception);
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            System.Windows.Forms.Application.ThreadException += (s, e) => Report(e.Exception);
            if (System.Windows.Application.Current != null)
                System.Windows.Application.Current.DispatcherUnhandledException += (s, e) => Report(e.Exception);
        }

        private static void Report(Exception e)
        {
            if (e == null) return;
            TelnetLog.Fail("Unhandled exception: {0}", e);
            ExceptionTracker.SendUE(e);
        }
    }

    public static class ProcessStarter
    {
        /// <summary>
        /// Starts the program <paramref name="exeName"/> in <paramref name="directory"/> unless a
        /// process named <paramref name="processName"/> is already running.
        /// </summary>
        public static void StartProcess(string directory, string exeName, string processName)
        {
            if (System.Diagnostics.Process.GetProcessesByName(processName).Length > 0) return;
            var path = System.IO.Path.Combine(directory, exeName);
            if (!System.IO.File.Exists(path))
            {
                TelnetLog.Fail("Can't start {0}: not found.", path);
                return;
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { WorkingDirectory = directory });
        }
    }
}
