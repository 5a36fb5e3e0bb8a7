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
            double value = sv.UnitValue;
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
