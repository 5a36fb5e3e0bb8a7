/*
 * One-way WPF value converter that copies an ObservableCollection of Point into a new
 * PointCollection. Any other source type or target type yields null, and ConvertBack always
 * returns null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Foundation.Converters
{
	public class PointCollectionConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The exact runtime type is compared, so a subclass of ObservableCollection<Point>
			// falls to the null branch.
			if ((value.GetType() == typeof(ObservableCollection<Point>)) && (targetType == typeof(PointCollection)))
			{
				var returnCollection = new PointCollection();
				foreach (var p in (ObservableCollection<Point>)value)
				{
					returnCollection.Add(p);
				}
				return returnCollection;
			}
			else
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
