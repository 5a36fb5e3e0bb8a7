using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Controls.Views
{
    /// <summary>
    /// The view of a design surface (Surface view models name it by UseView): its items on a
    /// ZoomDragCanvas, which hands itself to the surface and passes selection, drags and drops to it.
    /// </summary>
    public partial class SurfaceView : UserControl
    {
        public SurfaceView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// A surface coordinate less the surface's scroll offset: where an item sits on the canvas.
    /// </summary>
    public class LessOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2 || !(values[0] is double) || !(values[1] is double))
                return 0.0;
            return (double)values[0] - (double)values[1];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
