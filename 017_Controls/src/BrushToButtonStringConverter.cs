using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

namespace Controls
{
    /// <summary>
    /// Shows a brush in the property grid as the text of its colour, e.g. "#FF0000FF"; a brush
    /// that is not a single colour shows its kind. The colour itself is picked with the editor.
    /// </summary>
    public class BrushToButtonStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var solid = value as SolidColorBrush;
            if (solid != null)
            {
                return solid.Color.ToString();
            }
            return value == null ? String.Empty : value.GetType().Name;
        }
    }
}
