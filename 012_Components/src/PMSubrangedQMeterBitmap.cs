/*
 * Builds the tick marks for a subranged meter scale. MakeTicks spreads TickCount evenly spaced
 * values from Minimum to Maximum along the track, rounds and labels each one, and lets a custom
 * label for a tick replace or extend the default. TickData holds the position, the label and the
 * drawing sizes of one tick.
 */
using System;
using System.Linq;

namespace Components
{
    public class TickHelper
    {
        public static System.Collections.ObjectModel.ObservableCollection<TickData> MakeTicks(QSubrangedViewModel viewModel)
        {
            System.Collections.ObjectModel.ObservableCollection<TickData> ticks = new System.Collections.ObjectModel.ObservableCollection<TickData>();
            // Without any state variable items, an empty collection is returned.
            if (viewModel.StateVariableItems != null && viewModel.StateVariableItems.Count > 0)
            {
                int tickMax = System.Math.Max(0, System.Convert.ToInt32(viewModel.TickCount) - 1);
                // Keeps as many decimals as the step size needs. For example, 11 ticks over 0..1
                // give tickMax 10 and log10(10/1) = 1, so one decimal (0, 0.1 ... 1). Over 0..100
                // the log is -1, which is clamped to 0.
                int significantDigits = (int)Math.Ceiling(Math.Log10(tickMax / (0.0 + viewModel.Maximum - viewModel.Minimum)));
                significantDigits = significantDigits < 0 ? 0 : significantDigits; //don't allow negative rounding

                for (int i = 0; i <= tickMax; i++)
                {
                    double tickRatio = (0.0 + i) / tickMax;
                    // Tick 0 lies at y = TrackLength and the last tick at y = 0, so values grow
                    // upward along the track.
                    var pos = new System.Windows.Point(0, (1 - tickRatio) * viewModel.TrackLength);
                    double value = viewModel.Minimum + tickRatio * (viewModel.Maximum - viewModel.Minimum);
                    double roundedValue = Math.Round(value, significantDigits);
                    string toShow = roundedValue + (viewModel.ApplyTickLabelUnits ? viewModel.ValueUnit : "");                    
                    // Labels shorter than four characters get leading spaces; for example, "0.5"
                    // becomes " 0.5".
                    string tickLabel = ApplyCustomLabel(viewModel, i, toShow).PadLeft(4, ' '); //pad left to prevent trailing cutoff
                    TickData tick = new TickData(pos, tickLabel, viewModel.TickLength, viewModel.TickThickness, viewModel.LabelWidth, viewModel.LabelFontSize);
                    ticks.Add(tick);
                }
            }
            return ticks;
        }

        private static string ApplyCustomLabel(QSubrangedViewModel viewModel, int idx, string defaultTickLabel)
        {
            string custom = viewModel.GetCustomLabelForTick(idx);
            string result;
            if (viewModel.GetCustomLabelForTick(idx) != null)
            {
                // Replace, and any placement not listed, shows only the custom text. A null custom
                // label keeps the default.
                switch (viewModel.GetCustomLabelPlacementForTick(idx))
                {
                    case CustomLabelPlacement.AppendToFront:
                        result = custom + defaultTickLabel;
                        break;
                    case CustomLabelPlacement.AppendToBack:
                        result = defaultTickLabel + custom;
                        break;
                    case CustomLabelPlacement.Replace:
                    default:
                        result = custom;
                        break;
                }
            }
            else
                result = defaultTickLabel;

            return result;
        }
    }

    public class TickData
    {
        public System.Windows.Point Position { get; private set; }
        public string Label { get; private set; }

        public double TickLength { get; set; }
        public double TickThickness { get; set; }
        public double LabelWidth { get; set; }
        public double LabelFontSize { get; set; }

        public TickData(System.Windows.Point position, string label, double tickLength, double tickThickness, double labelWidth, double labelFontSize) 
        {
            this.Position = position; 
            this.Label = label;
            this.TickLength = tickLength;
            this.TickThickness = tickThickness;
            this.LabelWidth = labelWidth;
            this.LabelFontSize = labelFontSize;
        }
    }
}
