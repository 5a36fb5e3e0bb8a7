/*
 * Measures the width of rendered text, or truncates text to an allowed length, using a typeface
 * set through SetFont and a settable FontSize.
 */
using System.Windows;
using System.Windows.Media;

namespace Foundation.Interfaces
{
	public interface IRenderedStringDimensionFinder
	{
		double GetWidthOfRenderedText(string text);

		string GetStringTruncatedToLength(string text, double lengthAllowed);

		Typeface Typeface { get; }

		double FontSize { get; set; }

		void SetFont(string fontFamily, FontStyle style, FontWeight weight, FontStretch stretch);
	}
}
