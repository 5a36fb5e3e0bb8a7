using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PMComponents.Controls
{
    /// <summary>
    /// The dB scale drawn beside the show-mode meters of a circuit container: a tick and a label
    /// every 10 dB from 0 at the top down to -40 at the bottom (the meters' range), on the side
    /// that TickPlacement names.
    /// </summary>
    public class ShowModeMeterScale : Control
    {
        /// <summary>
        /// The meters' range in dB. Zero sits at the top and the minimum at the bottom, so every
        /// tick position follows from these two values.
        /// </summary>
        private const double Maximum = 0.0;
        private const double Minimum = -40.0;
        private const double Step = 10.0;

        public double TickThickness { get; set; }

        public double TickLength { get; set; }

        public MeterScalePlacement TickPlacement { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Only these placements put ticks and labels on the left. Every other value, including
            // the top-only and bottom-only ones, falls through to the right.
            bool onLeft = TickPlacement == MeterScalePlacement.Left || TickPlacement == MeterScalePlacement.TopLeft ||
                          TickPlacement == MeterScalePlacement.BottomLeft || TickPlacement == MeterScalePlacement.Relative90 ||
                          TickPlacement == MeterScalePlacement.Relative180;
            double labelAngle = 0.0;
            if (TickPlacement == MeterScalePlacement.Relative180 || TickPlacement == MeterScalePlacement.Relative270)
            {
                labelAngle = -90.0;
            }
            else if (TickPlacement == MeterScalePlacement.Relative0 || TickPlacement == MeterScalePlacement.Relative90)
            {
                labelAngle = 90.0;
            }

            var pen = new Pen(Foreground, TickThickness);
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            // Ticks hug the chosen edge: they start at 0 on the left, or end at ActualWidth on the
            // right.
            double x = onLeft ? 0.0 : ActualWidth - TickLength;

            // Gives five ticks, at 0, -10, -20, -30 and -40. These values are exact in double, so
            // the loop reaches -40 and stops.
            for (double value = Maximum; value >= Minimum; value -= Step)
            {
                // For example, -10 gives 10 / 40 = one quarter of ActualHeight down.
                double y = (Maximum - value) / (Maximum - Minimum) * ActualHeight;
                drawingContext.DrawLine(pen, new Point(x, y), new Point(x + TickLength, y));

                var text = new FormattedText(value.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, typeface, FontSize, Foreground);
                double labelX = onLeft ? x + TickLength : x - text.Width;
                // Rotating about the label's centre keeps a turned label centred on its tick.
                var origin = new Point(labelX + text.Width / 2.0, y);
                drawingContext.PushTransform(new RotateTransform(labelAngle, origin.X, origin.Y));
                drawingContext.DrawText(text, new Point(origin.X - text.Width / 2.0, origin.Y - text.Height / 2.0));
                drawingContext.Pop();
            }
        }
    }
}
