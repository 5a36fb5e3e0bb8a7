using System;
using System.Linq;
using Foundation.Interfaces;

namespace Foundation
{
    public static class StateVariableHelpers
    {
        /// <summary>
        /// The kind of control that suits the state variable: function variables fire (one of a
        /// list, or as a button), text variables are strings, sensor variables are meters (with a
        /// range) or LEDs, other variables with a range are faders and the rest are buttons. A
        /// missing state variable counts as a button.
        /// </summary>
        public static ControlType GetControlType(IDeviceStateVariable sv)
        {
            if (sv == null)
                return ControlType.Numeric;

            if (sv.Flags2.HasFlag(SVFLAGS2.Function))
            {
                var list = sv.GetList();
                return list != null && list.Any() ? ControlType.FunctionSingleFire : ControlType.FunctionMultipleFire;
            }

            switch (sv.DataType)
            {
                case eSvValueTypes.String:
                case eSvValueTypes.ASCIIZSTRING:
                case eSvValueTypes.Unicode:
                case eSvValueTypes.SVVT_ENCODED_STRING:
                case eSvValueTypes.ATTRIB_TYPE_STRING:
                    return ControlType.String;
            }

            bool hasRange = HasRange(sv);
            if (sv.Flags2.HasFlag(SVFLAGS2.AllowSensorLink))
                return hasRange ? ControlType.Sensor : ControlType.BinarySensor;

            return hasRange ? ControlType.Range : ControlType.Numeric;
        }

        /// <summary>
        /// More than two values lie between the minimum and the maximum.
        /// </summary>
        private static bool HasRange(IDeviceStateVariable sv)
        {
            double min, max;
            try
            {
                min = Convert.ToDouble(sv.Min);
                max = Convert.ToDouble(sv.Max);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return false;
            }
            return max - min > 1;
        }
    }
}
