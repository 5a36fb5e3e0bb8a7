namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Base of the meters: one shared timer moves every shown meter on (peak decay and the like)
    /// by the time since the last tick, and repaints those whose picture changed.
    /// </summary>
    public class TeltaNexMeterBase : TeltaNexSVControl
    {
        private static readonly List<TeltaNexMeterBase> _meters = new List<TeltaNexMeterBase>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static System.Windows.Forms.Timer _timer;
        private static double _lastTick;

        /// <summary>
        /// Holds the meter list still while many meters are taken down at once.
        /// </summary>
        public static void LockUpdate()
        {
            Monitor.Enter(_meters);
        }

        public static void UnlockUpdate()
        {
            Monitor.Exit(_meters);
        }

        public static void StopMeters()
        {
            if (_timer != null)
                _timer.Stop();
        }

        public static void RestartMeters()
        {
            _lastTick = _clock.Elapsed.TotalSeconds;
            if (_timer != null)
                _timer.Start();
        }

        /// <summary>
        /// Moves the meter on by deltaSecs; true when it must be repainted.
        /// </summary>
        protected virtual bool PrepareControlForInvalidateEx(double deltaSecs)
        {
            return false;
        }

        protected virtual void UpdateControl(double deltaSecs)
        {
            InvalidateEx();
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            lock (_meters)
            {
                _meters.Add(this);
                if (_timer == null)
                {
                    _timer = new System.Windows.Forms.Timer { Interval = 50 };
                    _timer.Tick += OnTick;
                    RestartMeters();
                }
            }
        }

        protected override void OnHandleDestroyed(System.EventArgs e)
        {
            lock (_meters)
                _meters.Remove(this);
            base.OnHandleDestroyed(e);
        }

        private static void OnTick(object sender, System.EventArgs e)
        {
            double now = _clock.Elapsed.TotalSeconds;
            double delta = now - _lastTick;
            _lastTick = now;
            TeltaNexMeterBase[] meters;
            lock (_meters)
                meters = _meters.ToArray();
            foreach (TeltaNexMeterBase meter in meters)
            {
                if (meter.Visible && meter.PrepareControlForInvalidateEx(delta))
                    meter.UpdateControl(delta);
            }
        }
    }
}
