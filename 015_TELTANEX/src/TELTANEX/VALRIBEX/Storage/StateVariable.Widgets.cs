using Foundation;
using TELTANEX.VALRIBEX.Controls;

namespace TELTANEX.VALRIBEX.Storage
{
    public partial class StateVariable
    {
        /// <summary>How the variable's value runs over its range; serial device data is sent as it is, with no keypad.</summary>
        public eSvControlLaw ControlLaw { get; set; } = eSvControlLaw.eLinear;

        /// <summary>
        /// One widget can drive both variables when a value of one means the same in the other:
        /// same data type, units and range.
        /// </summary>
        public bool IsStateVariablesCompatible(StateVariable other)
        {
            return DataType == other.DataType && UnitType == other.UnitType && Equals(Min, other.Min) && Equals(Max, other.Max);
        }

        /// <summary>
        /// The default scale of a widget: count major ticks spread evenly over the unit values
        /// min to max, each at its position in the variable's range and labelled with its value
        /// in the format given, with minorInterval minor ticks between two major ones.
        /// </summary>
        public TickData[] UnitTics(int count, int minorInterval, double min, double max, string format)
        {
            if (count < 2)
            {
                count = 2;
            }
            int step = minorInterval + 1;
            int total = (count - 1) * step + 1;
            TickData[] ticks = new TickData[total];
            for (int i = 0; i < total; i++)
            {
                double unitValue = min + (max - min) * i / (total - 1);
                TickData tick = new TickData();
                tick.major = i % step == 0;
                tick.position = UnitValToPos(unitValue);
                tick.label = tick.major ? UnitValueToUnitStringAttributed(unitValue, UnitsSet, format, false) : string.Empty;
                ticks[i] = tick;
            }
            return ticks;
        }
    }
}
