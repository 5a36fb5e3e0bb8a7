namespace TELTANEX.VALRIBEX.Controls
{
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// One range of an LED's value table: from MinString to MaxString, in the variable's units.
    /// </summary>
    public class MinMaxItem
    {
        public MinMaxItem()
        {
        }

        public MinMaxItem(MinMaxItem rhs)
        {
            MinString = rhs.MinString;
            MaxString = rhs.MaxString;
        }

        public string MinString { get; set; }

        public string MaxString { get; set; }
    }

    /// <summary>
    /// Base of the LEDs: on each value change the first range of the table that holds the
    /// variable's value becomes current, and the LED is repainted; none when no range holds it.
    /// </summary>
    public class TeltaNexLEDBase : TeltaNexSVControl
    {
        /// <summary>How the values of several parameters make the one the LED shows; none uses the primary's.</summary>
        [System.ComponentModel.Category("\t\t\t\t\t\tParameters")]
        [System.ComponentModel.DisplayName("Value Equation")]
        [System.ComponentModel.DefaultValue(Foundation.VEQSelect.none)]
        public Foundation.VEQSelect ValueEquation { get; set; }

        /// <summary>The value shown: the primary's, or all attached values combined by ValueEquation.</summary>
        protected double CombinedValue(StateVariable primary)
        {
            var values = new System.Collections.Generic.List<double>();
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi != null && svi.SV != null)
                    values.Add(svi.SV.UnitValue);
            }
            if (values.Count == 0)
                return primary.UnitValue;
            switch (ValueEquation)
            {
                case Foundation.VEQSelect.Maximum: return System.Linq.Enumerable.Max(values);
                case Foundation.VEQSelect.Minimum: return System.Linq.Enumerable.Min(values);
                case Foundation.VEQSelect.Average: return System.Linq.Enumerable.Average(values);
                case Foundation.VEQSelect.Sum: return System.Linq.Enumerable.Sum(values);
                case Foundation.VEQSelect.MaxAbsValue: return System.Linq.Enumerable.Max(values, System.Math.Abs);
                case Foundation.VEQSelect.And: return values.TrueForAll(v => v != 0) ? 1 : 0;
                case Foundation.VEQSelect.Or: return values.Exists(v => v != 0) ? 1 : 0;
                default: return primary.UnitValue;
            }
        }

        public virtual MinMaxItem GetMinMaxItem(int index)
        {
            return null;
        }

        public virtual int GetMinMaxCount()
        {
            return 0;
        }

        public virtual void SetCurrentItem(MinMaxItem item)
        {
        }

        public override void StateVariableValueChanged(Object obj, ushort svid)
        {
            StateVariable sv = GetPrimarySV();
            if (sv == null)
                return;
            double value = CombinedValue(sv);
            MinMaxItem current = null;
            for (int i = 0; i < GetMinMaxCount() && current == null; i++)
            {
                MinMaxItem item = GetMinMaxItem(i);
                if (item != null
                    && sv.UnitStringToUnitValueAttributed(item.MinString, sv.UnitsSet) <= value
                    && value <= sv.UnitStringToUnitValueAttributed(item.MaxString, sv.UnitsSet))
                    current = item;
            }
            SetCurrentItem(current);
            InvalidateEx();
        }
    }
}
