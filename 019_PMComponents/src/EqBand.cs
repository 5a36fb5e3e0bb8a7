using System;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents
{
    /// <summary>
    /// One parametric EQ band of an amplifier channel: its items bound to the channel's state
    /// variables. A reserved band is held back for array tapering; the others are in use while
    /// their filter is switched on and free otherwise.
    /// </summary>
    public class EqBand : IEqBand, IDisposable
    {
        public EqBand(PEQ_Params parameters, bool isReserved)
        {
            Parameters = parameters;
            IsReserved = isReserved;
        }

        public PEQ_Params Parameters { get; private set; }

        public PEQ_Params PEQCurveParameters
        {
            get { return Parameters; }
        }

        public bool IsReserved { get; private set; }

        public bool IsInUse
        {
            get { return !IsReserved && IsActive; }
        }

        public bool IsAvailable
        {
            get { return !IsReserved && !IsActive; }
        }

        private bool IsActive
        {
            get
            {
                var active = Parameters == null || Parameters._ActiveSVI == null ? null : Parameters._ActiveSVI.SV;
                return active != null && Convert.ToDouble(active.Value) != 0;
            }
        }

        /// <summary>Puts every item of the band back to its default value, switching it off.</summary>
        public void Clear()
        {
            foreach (var svi in Items())
            {
                if (svi != null && svi.SV != null)
                    svi.SV.SetValue(this, svi.SV.DefaultValue);
            }
        }

        /// <summary>Lets go of the channel's state variables.</summary>
        public void Dispose()
        {
            foreach (var svi in Items())
            {
                if (svi != null)
                    svi.Detach();
            }
        }

        private StateVariableItem[] Items()
        {
            if (Parameters == null)
                return new StateVariableItem[0];
            return new[] { Parameters._ActiveSVI, Parameters._FrequencySVI, Parameters._GainSVI, Parameters._QSVI, Parameters._SlopeSVI, Parameters._FilterTypeSVI };
        }
    }
}
