using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Components
{
    /// <summary>
    /// Constants of state variables: the table of value units a control can show.
    /// </summary>
    public static class SvConstants
    {
        public static readonly UnitConversions Conversions = new UnitConversions();
    }

    /// <summary>
    /// A value unit and the name it is saved and shown under.
    /// </summary>
    public class UnitConversion
    {
        public UnitConversion(eSvUnits unit, string name)
        {
            Unit = unit;
            Name = name;
        }

        public eSvUnits Unit { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// The value units by unit type. A unit set holds the units that show the same quantity
    /// (hertz, gain); every other unit is a set of its own.
    /// </summary>
    public class UnitConversions
    {
        private static readonly eSvUnits[][] Sets =
        {
            new[] { eSvUnits.Hertz, eSvUnits.Frequency_Hz },
            new[] { eSvUnits.Gain, eSvUnits.Gain_dB },
        };

        public UnitConversion this[eSvUnits unit]
        {
            get { return new UnitConversion(unit, unit.ToString()); }
        }

        public eSvUnits Parse(string name)
        {
            return (eSvUnits)Enum.Parse(typeof(eSvUnits), name);
        }

        public string[] GetNames(eSvUnits unitSet)
        {
            IEnumerable<eSvUnits> units = Sets.FirstOrDefault(s => s.Contains(unitSet)) ?? new[] { unitSet };
            return units.Select(u => this[u].Name).ToArray();
        }
    }
}
