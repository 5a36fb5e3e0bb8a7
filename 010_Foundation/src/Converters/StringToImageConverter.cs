/*
 * Maps a device-type string to a bitmap image for WPF binding, caching each built image per
 * converter instance. Convert passes strings to GetImageSource, which returns a cached image or
 * calls CreateImage. CreateImage knows only "Mic" and "Disc", stores what it builds, and returns
 * null for any other name without caching it. Non-string values convert to null, and ConvertBack
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Foundation.Converters
{
	[ValueConversion(typeof(string), typeof(ImageSource))]
	public class StringToImageConverter : IValueConverter
	{
		private Dictionary<string, ImageSource> _imageDictionary = new Dictionary<string, ImageSource>();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var deviceType = value as string;
			if (value is string)
			{
				return GetImageSource(deviceType);
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		private ImageSource GetImageSource(string deviceType)
		{
			if (_imageDictionary.ContainsKey(deviceType))
			{
				ImageSource image;
				_imageDictionary.TryGetValue(deviceType, out image);
				return image;
			}
			return CreateImage(deviceType);
		}

		private ImageSource CreateImage(string deviceType)
		{
			var fileLocation = string.Empty;
			// Unknown names return before the cache is touched, so every lookup of such a name
			// runs this switch again.
			switch (deviceType)
			{
				case "Mic":
					fileLocation = "../Resources/Mic.png";
					break;
				case "Disc":
					fileLocation = "../Resources/CompactDisc.png";
					break;
				default:
					return null;
			}

			var image = new BitmapImage();
			image.BeginInit();
			image.UriSource = new Uri(fileLocation, UriKind.RelativeOrAbsolute);
			image.EndInit();
			if (!_imageDictionary.ContainsKey(deviceType))
			{
				_imageDictionary.Add(deviceType, image);
			}
			return image;
		}
	}
}
