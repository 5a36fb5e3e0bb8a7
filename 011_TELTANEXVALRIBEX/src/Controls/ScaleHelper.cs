/*
 * Draws the text labels of a meter's tick marks along one edge, placing each label in proportion
 * to where its position falls between minPosition and maxPosition. DrawScale gets a margin from
 * GetFontMargin and trims it from the meter's length so the last label stays inside. It then maps
 * each tick to a point based on orientation and on which side the scale sits.
 */
using TELTANEX.VALRIBEX.Storage;
using System.Drawing;

namespace TELTANEX.VALRIBEX.Controls
{
    public class ScaleHelper
    {
        #region Public Members
        public static void DrawScale(Graphics dc, TeltaNexMeterBase meter, TickData[] scaleData, int scaleSpace, double maxPosition, double minPosition, MeterOrientation orientation, ScaleLoc scalePosition, Color tickColor)
        {
            bool isVertical = orientation == MeterOrientation.Bottom_to_Top || orientation == MeterOrientation.Top_to_Bottom;
            int availableSpace = isVertical ? meter.Height : meter.Width;
            int fillSize = isVertical ? meter.Width : meter.Height;
            double range = maxPosition - minPosition;

            int fontMargin = GetFontMargin(dc, meter, scaleData, isVertical);
            availableSpace -= fontMargin;

            foreach (TickData tickdata in scaleData)
            {
                // Gives the fraction along the range; for example, min -60, max 0 and a tick at
                // -30 give 0.5, and with 200 pixels available, Bottom_to_Top puts that label at y
                // = (1 - 0.5) * 200 = 100. A zero range puts every label at the start.
                double percentage = range == 0.0 ? 0.0 : (tickdata.position - minPosition) / range;

                float xPosition = 0;
                float yPosition = 0;
                switch (orientation)
                {
                    case MeterOrientation.Bottom_to_Top:
                        // A ScaleLoc of value 0 places labels scaleSpace in from the far side; any
                        // other value places them at the near edge.
                        xPosition = (int)scalePosition == 0 ? fillSize - scaleSpace : 0.0f;
                        yPosition = (float)((1.0 - percentage) * (double)availableSpace);
                        break;
                    case MeterOrientation.Top_to_Bottom:
                        xPosition = (int)scalePosition == 0 ? fillSize - scaleSpace : 0.0f;
                        yPosition = (float)(percentage * (double)availableSpace);
                        break;
                    case MeterOrientation.Left_to_Right:
                        xPosition = (float)(percentage * (double)availableSpace);
                        // Horizontal meters centre the label row half a scaleSpace from the chosen
                        // edge.
                        yPosition = (int)scalePosition == 0 ? fillSize - scaleSpace / 2 : scaleSpace / 2;
                        break;
                    case MeterOrientation.Right_to_Left:
                        xPosition = (float)((1.0 - percentage) * (double)availableSpace);
                        yPosition = (int)scalePosition == 0 ? fillSize - scaleSpace / 2 : scaleSpace / 2;
                        break;
                }
                dc.DrawString(tickdata.label,
                    meter.Font,
                    new SolidBrush(tickColor),
                    new PointF(xPosition, yPosition));
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Vertical meters reserve one font height, and horizontal ones reserve the average
        /// measured label width using integer division; for example, widths 20, 25 and 31 give 76 /
        /// 3 = 25. An empty array returns 0 before the division.
        /// </summary>
        static int GetFontMargin(Graphics dc, TeltaNexMeterBase meter, TickData[] scaleData, bool isVertical)
        {
            if (isVertical)
            {
                return meter.Font.Height;
            }
            if (scaleData.Length == 0)
            {
                return 0;
            }
            int total = 0;
            foreach(var item in scaleData)
            {
                total += (int)dc.MeasureString(item.label, meter.Font).Width;
            }
            return total / scaleData.Length;
        }
        #endregion
    }
}
