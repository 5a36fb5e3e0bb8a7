/*
 * Holds one EQ curve's filter settings for graph code, filled either from explicit values or by
 * copying a TeltaNexParametricEQCurve. When copied from a curve, the display label is derived from
 * the curve's first parameter block rather than read from a field. After construction only
 * BlockLabel can change, because every other property has a private setter.
 */
using System;
using TELTANEX.VALRIBEX.Graphs;
using Foundation;
using Utilities;
using System.Linq;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Controls.Graphs
{
    public class EQCurveInfo
    {
        /// <summary>
        /// Leaves every property at its default: Filter at the enum's default value, the strings
        /// null, the numbers 0 and both flags false.
        /// </summary>
        public EQCurveInfo()
        {
        }

        public EQCurveInfo(FilterType filterType,
                           string filterTypeLabel,
                           double centerFreq, 
                           double gainDB, 
                           double q, 
                           double slope, 
                           string blockLabel, 
                           bool isActive, 
                           bool isFilterUsed)
        {
            Filter = filterType;
            FilterTypeDisplay = filterTypeLabel;
            CenterFreq = centerFreq;
            GainDB = gainDB;
            Q = q;
            Slope = slope;
            BlockLabel = blockLabel;
            IsActive = isActive;
            IsFilterUsed = isFilterUsed;
        }

        /// <summary>
        /// Copies each setting straight from the curve except FilterTypeDisplay, which
        /// GetFilterTypeLabel derives and which is String.Empty when it cannot be derived.
        /// </summary>
        public EQCurveInfo(TeltaNexParametricEQCurve eqCurve)
        {
            Filter = eqCurve.Filter;
            FilterTypeDisplay = GetFilterTypeLabel(eqCurve);
            CenterFreq = eqCurve.CenterFreq;
            GainDB = eqCurve.GainDB;
            Q = eqCurve.Q;
            Slope = eqCurve.Slope;
            IsActive = eqCurve.Active;
            IsFilterUsed = eqCurve.IsFilterUsed;
            BlockLabel = eqCurve.BlockLabel;
        }

        public FilterType Filter { get; private set; }
        public string FilterTypeDisplay { get; private set; }
        public double CenterFreq { get; private set; }
        public double GainDB { get; private set; }
        public double Q { get; private set; }
        public double Slope { get; private set; }
        public bool IsActive { get; private set; }
        public bool IsFilterUsed { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so callers can relabel a copy without
        /// rebuilding it.
        /// </summary>
        public string BlockLabel { get; set; }

        /// <summary>
        /// Follows the chain Parameters[0] as PEQ_Params, then _FilterTypeSVI, then SV, and asks SV
        /// for its eSvUnits.NAME string. If any link is null, the list is empty, or the first entry
        /// is not a PEQ_Params, the label stays String.Empty instead of throwing.
        /// </summary>
        private string GetFilterTypeLabel(TeltaNexParametricEQCurve eqCurve)
        {
            string filterTypeLabel = String.Empty;

            var parameters = eqCurve.Parameters;

            // The Count() check must come before indexing [0]. Only the first parameter entry is
            // ever consulted.
            if (parameters != null && parameters.Count() > 0)
            {
                var pEqParams = parameters[0] as PEQ_Params;
                if (pEqParams != null && pEqParams._FilterTypeSVI != null)
                {
                    var sv = pEqParams._FilterTypeSVI.SV;
                    if (sv != null)
                    {
                        filterTypeLabel = sv.GetUnitString(eSvUnits.NAME, "", false);
                    }
                }
            }

            return filterTypeLabel;
        }
    }
}
