using System;

namespace Utilities.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value as a member of the enum T, or null when it is of another enum type (a link
        /// type is either a state variable link type or an object link type).
        /// </summary>
        public static T? TryConvertToEnum<T>(this Enum value) where T : struct
        {
            return value is T ? (T)(object)value : null;
        }
    }
}
