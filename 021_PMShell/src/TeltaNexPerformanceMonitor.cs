/*
 * A Windows Forms window that shows memory and resource counts of the running process. A
 * one-second timer starts in the constructor and is disposed when the window closes. On each tick,
 * Sample takes a fresh Process snapshot and formats the figures into a single label.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Utilities;

namespace PMShell
{
    /// <summary>
    /// The debug ribbon's memory usage window: the program's memory, handles, user objects and
    /// threads, read again every second while it is open.
    /// </summary>
    public class TeltaNexPerformanceMonitor : Form
    {
        private readonly Label _usage = new Label { Dock = DockStyle.Fill, Font = new System.Drawing.Font("Consolas", 10f) };
        private readonly Timer _timer = new Timer { Interval = 1000 };

        public TeltaNexPerformanceMonitor()
        {
            Text = "Memory Usage";
            Width = 360;
            Height = 200;
            Controls.Add(_usage);
            _timer.Tick += (s, e) => Sample();
            _timer.Start();
            // Sampling right away fills the label before the first tick, one second later.
            Sample();
        }

        private void Sample()
        {
            using (var process = Process.GetCurrentProcess())
            {
                // Memory figures are divided by 1024 to give KB. For example, 52,428,800 bytes
                // show as 51,200 KB. GetTotalMemory(false) reads the managed heap without forcing
                // a collection first.
                _usage.Text = string.Format("Working set:   {0:N0} KB\nPrivate bytes: {1:N0} KB\nManaged heap:  {2:N0} KB\nHandles:       {3}\nUser objects:  {4}\nThreads:       {5}",
                    process.WorkingSet64 / 1024, process.PrivateMemorySize64 / 1024, GC.GetTotalMemory(false) / 1024,
                    process.HandleCount, UserObjectInterop.GetUserObjectCount(), process.Threads.Count);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Disposing the timer stops its ticks, so Sample no longer writes to the closed
            // window's label.
            _timer.Dispose();
            base.OnFormClosed(e);
        }
    }
}
