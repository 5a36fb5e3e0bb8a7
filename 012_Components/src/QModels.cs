using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Foundation;
using Foundation.Interfaces;

namespace Components
{
    /// <summary>
    /// Stored settings of a surface control bound to one or more state variables.
    /// </summary>
    public class QMultiParameterModel : IQMultiParameterModel
    {
        public QMultiParameterModel()
        {
            StateVariableItems = new List<IStateVariableItem>();
            ValueUnit = "";
            ValueEquation = VEQSelect.Default;
        }

        public List<IStateVariableItem> StateVariableItems { get; set; }
        public string ValueUnit { get; set; }
        public VEQSelect ValueEquation { get; set; }
        public IVenueElementKey Key { get; set; }
    }

    /// <summary>
    /// Stored settings of a control with a value range, ticks and tick labels.
    /// </summary>
    public class QSubrangedModel : QMultiParameterModel, IQSubrangedModel
    {
        public double LabelFontSize { get; set; }
        public double LabelWidth { get; set; }
        public double TickCount { get; set; }
        public double TickLength { get; set; }
        public TickPlacementEnhanced TickPlacement { get; set; }
        public double TickThickness { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public Orientation Orientation { get; set; }
    }

    /// <summary>
    /// Stored settings of a meter: fill, peak line and its decay.
    /// </summary>
    public class QMeterModel : QSubrangedModel, IQMeterModel
    {
        public double PeakDecayRate { get; set; }
        public double PeakLineThickness { get; set; }
        public Brush FillBrush { get; set; }
        public bool DrawPeakLine { get; set; }
        public LinearGradientBrush ForegroundMask { get; set; }
    }

    /// <summary>
    /// How a custom tick label combines with the tick's own value label.
    /// </summary>
    public enum CustomLabelPlacement
    {
        Replace,
        AppendToFront,
        AppendToBack
    }
}
