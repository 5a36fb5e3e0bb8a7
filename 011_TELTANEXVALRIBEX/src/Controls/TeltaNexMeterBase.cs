namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using TELTANEX.VALRIBEX.Storage;
    using Foundation;
    using Foundation.Interfaces;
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

        protected string m_svMinStr;
        protected string m_svMaxStr;
        protected double m_MinValue;
        protected double m_MaxValue = 1.0;
        protected double m_MinPosition;
        protected double m_MaxPosition = 1.0;
        protected bool m_GainReduction;
        protected bool m_redrawMeterImage = true;

        /// <summary>Set when a new value arrived since the meter last drew it (the peak then moves).</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DidValueChange { get; set; }

        /// <summary>The bottom of the meter's range as text in its units; empty for the parameter's minimum.</summary>
        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("Parameter Min")]
        [DefaultValue(null)]
        public string SVMin
        {
            get { return m_svMinStr; }
            set
            {
                m_svMinStr = value;
                StateVariableMinMaxChanged(eSvChangeType.EpMin);
            }
        }

        /// <summary>The top of the meter's range as text in its units; empty for the parameter's maximum.</summary>
        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("Parameter Max")]
        [DefaultValue(null)]
        public string SVMax
        {
            get { return m_svMaxStr; }
            set
            {
                m_svMaxStr = value;
                StateVariableMinMaxChanged(eSvChangeType.EpMax);
            }
        }

        /// <summary>A gain reduction meter fills from the top: full at the bottom of its range.</summary>
        [Category("\t\t\t\tMeter")]
        [DisplayName("Gain Reduction")]
        [DefaultValue(false)]
        public bool GainReduction
        {
            get { return m_GainReduction; }
            set
            {
                m_GainReduction = value;
                m_redrawMeterImage = true;
                InvalidateEx();
            }
        }

        /// <summary>
        /// Works out the range from SVMin and SVMax (the parameter's own ends where they are
        /// empty): the unit values and their positions in the parameter's range.
        /// </summary>
        public override void StateVariableMinMaxChanged(eSvChangeType type)
        {
            base.StateVariableMinMaxChanged(type);
            StateVariable sv = GetPrimarySV();
            if (sv == null)
                return;
            eSvUnits units = GetSVUnits(sv);
            m_MinValue = string.IsNullOrEmpty(m_svMinStr) ? sv.UnitPosToUnitVal(0) : sv.UnitStringToUnitValueAttributed(m_svMinStr, units);
            m_MaxValue = string.IsNullOrEmpty(m_svMaxStr) ? sv.UnitPosToUnitVal(1) : sv.UnitStringToUnitValueAttributed(m_svMaxStr, units);
            m_MinPosition = sv.UnitValToPos(m_MinValue);
            m_MaxPosition = sv.UnitValToPos(m_MaxValue);
            m_redrawMeterImage = true;
            InvalidateEx();
        }

        /// <summary>
        /// Keeps each changed item's value in its cache (the position in the parameter's range;
        /// the unit value when a value equation combines them), marks it new and repaints.
        /// </summary>
        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi != null && svi.OBJ == obj && svi.svID == svid && svi.SV != null)
                {
                    svi.stateCache = (float)(m_ValueAssem != null ? svi.SV.UnitValue : svi.SV.UnitPosition);
                    svi.Tag = true;
                    DidValueChange = true;
                }
            }
            InvalidateEx();
            base.StateVariableValueChanged(obj, svid);
        }

        /// <summary>A position in the parameter's range as a share (0 to 1) of the meter's range; as given for an empty range.</summary>
        protected double UnitPosToRelativePos(double pos)
        {
            if (m_MaxPosition > m_MinPosition)
                return Math.Max(0.0, Math.Min(1.0, (pos - m_MinPosition) / (m_MaxPosition - m_MinPosition)));
            return pos;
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
