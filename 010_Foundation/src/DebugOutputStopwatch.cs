using System;
using System.Diagnostics;

namespace Foundation
{
    /// <summary>
    /// The unit a DebugOutputStopwatch reports in.
    /// </summary>
    public enum TimingIn
    {
        Milliseconds,
    }

    /// <summary>
    /// Times the block it is created for and writes the time taken, with its label, to the debug
    /// output when it is disposed.
    /// </summary>
    public sealed class DebugOutputStopwatch : IDisposable
    {
        private readonly string _label;
        private readonly TimingIn _unit;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public DebugOutputStopwatch(string label, TimingIn unit)
        {
            _label = label;
            _unit = unit;
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            Debug.WriteLine(string.Format("{0}: {1} {2}", _label, _stopwatch.ElapsedMilliseconds, _unit));
        }
    }
}
