/*
 * Meter model that adds peak-line settings, a fill brush and a gradient foreground mask to the
 * subranged model.
 */
namespace Foundation.Interfaces
{
   public interface IQMeterModel :
      IQSubrangedModel
	{
      double PeakDecayRate { get; set; }
      double PeakLineThickness { get; set; }
      System.Windows.Media.Brush FillBrush { get; set; }
      bool DrawPeakLine { get; set; }
		System.Windows.Media.LinearGradientBrush ForegroundMask { get; set; }

	}
}
