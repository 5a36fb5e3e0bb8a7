using PMComponents;

namespace TELTANEX.VALRIBEX.Storage
{
    public partial class Node : IDoImpedance
    {
        /// <summary>
        /// The load impedance monitor of an amplifier output channel; null where the device's
        /// amplifier table has none for the channel.
        /// </summary>
        public StateVariable GetImpedance(int channelNumber)
        {
            return PMAmplifierSVTableBasic.GetMonitorParameter(this, channelNumber, PMMonitorParameterType.LoadImpedance);
        }
    }
}
