using System.ComponentModel;
using System.Drawing;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// The fader: a slider drawn and worked as the multi-value slider is, used with one
    /// parameter. The slider designer drags its channel and knob through the names below.
    /// </summary>
    public abstract class TeltaNexSlider : TeltaNexMVSlider
    {
        /// <summary>Where the next fader cap image chosen in the slider editor comes from; the cap setter reads it once.</summary>
        public static ResType _hackAndCrackResType = ResType.FILE;

        private double m_initialValue = 0.5;

        protected TeltaNexSlider(SliderOrientation o)
            : base(o)
        {
            HelpLink = "Fader.htm";
        }

        /// <summary>The size of the knob (fader cap) in pixels.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size KnobSize
        {
            get { return CapSize; }
            set { CapSize = value; }
        }

        /// <summary>The fader cap image.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageInfoItem KnobImageInfo
        {
            get { return FaderImageInfo; }
            set { FaderImageInfo = value; }
        }

        [Browsable(false)]
        public Point ChannelStartPoint
        {
            get { return ChannelStartPt; }
        }

        [Browsable(false)]
        public Point ChannelEndPoint
        {
            get { return ChannelEndPt; }
        }

        [Browsable(false)]
        public int ChannelLength
        {
            get { return ChanLen; }
        }

        [Browsable(false)]
        public int ChannelTop
        {
            get { return ChanTop; }
        }

        [Browsable(false)]
        public int ChannelBottom
        {
            get { return ChanBot; }
        }

        /// <summary>How far the cap stands off the channel: across it (X) and along it (Y), in pixels.</summary>
        [Browsable(false)]
        public Point FaderCapBias
        {
            get { return new Point(KnobSpanOffset, KnobRunOffset); }
        }

        /// <summary>The margin of the inside labels, as a share of the width.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new float InsideMargin
        {
            get { return LabelMargin; }
            set { LabelMargin = value; }
        }

        /// <summary>The position (0 to 1) the fader shows before it is attached.</summary>
        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("Initial Value")]
        [DefaultValue(0.5)]
        public double InitialValue
        {
            get { return m_initialValue; }
            set
            {
                m_initialValue = value;
                DesignTimePosition = value;
            }
        }

        [Browsable(false)]
        public int MajorTickLength
        {
            get { return m_majorTickLen; }
            set { m_majorTickLen = value; InvalidateEx(); }
        }

        [Browsable(false)]
        public int MinorTickLength
        {
            get { return m_minorTickLen; }
            set { m_minorTickLen = value; InvalidateEx(); }
        }

        /// <summary>Which side of the channel the ticks stand on.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new TickLoc TickLocation
        {
            get { return (TickLoc)base.TickLocation; }
            set { base.TickLocation = (TickLocV)value; }
        }
    }

    /// <summary>The horizontal fader.</summary>
    [TeltaNexControl]
    [Designer(typeof(SliderDesigner))]
    [Description("Horizontal Fader")]
    [ToolboxName("Horizontal Fader")]
    public class TeltaNexSliderH : TeltaNexSlider
    {
        public TeltaNexSliderH()
            : base(SliderOrientation.Horizontal)
        {
        }
    }

    /// <summary>The vertical fader.</summary>
    [TeltaNexControl]
    [Designer(typeof(SliderDesigner))]
    [Description("Vertical Fader")]
    [ToolboxName("Vertical Fader")]
    public class TeltaNexSliderV : TeltaNexSlider
    {
        public TeltaNexSliderV()
            : base(SliderOrientation.Vertical)
        {
        }
    }

    /// <summary>The vertical multi-value fader.</summary>
    [TeltaNexControl]
    [Designer(typeof(MVSliderDesigner))]
    [Description("Vertical Multi-Parameter Fader")]
    [ToolboxName("Vertical MV Fader")]
    public class TeltaNexMVSliderV : TeltaNexMVSlider
    {
        public TeltaNexMVSliderV()
            : base(SliderOrientation.Vertical)
        {
        }
    }
}
