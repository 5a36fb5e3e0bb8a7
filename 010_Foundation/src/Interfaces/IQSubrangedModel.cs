/*
 * Adds scale settings to the multi-parameter model: Minimum and Maximum, label font size and
 * width, tick count, length, thickness and placement, and a WPF Orientation.
 */
using System.Windows.Controls;

namespace Foundation.Interfaces
{
   public interface IQSubrangedModel :
      IQMultiParameterModel
	{
      double LabelFontSize { get; set; }
      double LabelWidth { get; set; }
      double TickCount { get; set; }
      double TickLength { get; set; }
      TickPlacementEnhanced TickPlacement { get; set; }
      double TickThickness { get; set; }
      double Minimum { get; set; }
      double Maximum { get; set; }

		Orientation Orientation { get; set; }
	}
}
