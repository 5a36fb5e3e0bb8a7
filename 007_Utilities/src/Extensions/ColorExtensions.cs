using System.Drawing;

namespace Utilities.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// A copy of the colour (name and value), for settings that keep their own copy.
        /// </summary>
        public static Color Clone(this Color color)
        {
            return color;
        }
    }
}
