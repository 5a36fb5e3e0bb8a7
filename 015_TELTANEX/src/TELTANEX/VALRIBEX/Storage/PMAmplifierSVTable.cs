using Foundation.Interfaces;
using PMComponents;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Builds the EQ band group of an amplifier channel from the filter tables of
    /// PMAmplifierSVTableBasic.
    /// </summary>
    public static class PMAmplifierSVTable
    {
        /// <summary>
        /// The filters held back for array tapering, in the order of its five curves: ASC on
        /// filter 0 (the LAC-P 1 frequency), PEQ1, PEQ2, AAC, and the HF throw / delay
        /// compensation on filter 5 (GetHFThrowDCFreqParams).
        /// </summary>
        private static readonly int[] ReservedFilters = { 0, 1, 2, 3, 5 };

        /// <summary>
        /// One band per filter of the channel (none when the channel has no filter table); the
        /// caller disposes the bands.
        /// </summary>
        public static BandGroup GetBandsForChannel(IVenueElementKey deviceKey, int channel)
        {
            var group = new BandGroup();
            int count = PMAmplifierSVTableBasic.GetFilterParamsCount(deviceKey, channel);
            for (int i = 0; i < count; i++)
            {
                PMAmplifierSVTableBasic.FilterParams fp = PMAmplifierSVTableBasic.GetFilterParams(deviceKey, channel, i);
                if (fp == null)
                    continue;
                var parameters = new PEQ_Params
                {
                    _ActiveSVI = new StateVariableItem(fp.Enable),
                    _FrequencySVI = new StateVariableItem(fp.Frequency),
                    _GainSVI = new StateVariableItem(fp.Gain),
                    _QSVI = new StateVariableItem(fp.Q),
                    _SlopeSVI = new StateVariableItem(fp.Slope),
                    _FilterTypeSVI = new StateVariableItem(fp.Type)
                };
                group.Add(new EqBand(parameters, System.Array.IndexOf(ReservedFilters, i) >= 0));
            }

            foreach (PMMonitorParameterType type in new[] { PMMonitorParameterType.EQBypassOne, PMMonitorParameterType.EQBypassTwo })
            {
                StateVariable bypass = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, type);
                if (bypass != null)
                    group.BypassParameters.Add(bypass);
            }
            return group;
        }
    }
}
