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

        /// <summary>The value shown: the primary's unit value, or the value equation of all attached values.</summary>
        protected double m_value;

        public override void StateVariableValueChanged(Object obj, ushort svid)
        {
            if (GetPrimarySV() == null)
                return;
            CalculateDisplay();
            InvalidateEx();
        }

        /// <summary>
        /// Works out the value shown and makes current the first range of the table that holds
        /// it; none when no range holds it.
        /// </summary>
        protected void CalculateDisplay()
        {
            StateVariable sv = GetPrimarySV();
            if (sv == null)
                return;
            m_value = sv.UnitValue;
            if (m_ValueAssem != null)
            {
                double[] values = new double[_StateVariableItems.Count];
                for (int i = 0; i < values.Length; i++)
                    values[i] = _StateVariableItems[i] == null ? 0 : _StateVariableItems[i].UnitValue;
                m_value = (double)m_ValueAssem._method.Invoke(m_ValueAssem._inst, new object[] { values });
            }
            MinMaxItem current = null;
            for (int i = 0; i < GetMinMaxCount() && current == null; i++)
            {
                MinMaxItem item = GetMinMaxItem(i);
                if (item != null
                    && sv.UnitStringToUnitValueAttributed(item.MinString, sv.UnitsSet) <= m_value
                    && m_value <= sv.UnitStringToUnitValueAttributed(item.MaxString, sv.UnitsSet))
                    current = item;
            }
            SetCurrentItem(current);
        }
    }
}
