using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Utilities;
using TELTANEX.VALRIBEX.Storage;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// A gradient meter.
	/// </summary>
	[ToolboxName("Meter - Gradient"), 
	Designer(typeof(TeltaNexBaseDesigner)), 
	TeltaNexControlAttribute, 
	Description("Gradient Meter Control"), 
	ToolboxOrder(59),
	System.Drawing.ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.GradMeter.bmp")]
	public class TeltaNexGradMeter : TeltaNexMeterBase, IDrawFastControl , ICustomScale
	{
		#region Data Members
		#region Private Variables
		//protected data
		protected bool m_optimized = false;
		protected double m_Position;
		protected double m_PeakPos;
		protected MeterOrientation m_Orientation = MeterOrientation.Bottom_to_Top;
		protected float m_HighThreshhold = 0.9f;
		protected float m_MidThreshhold = 0.5f;

		private Color m_LowColor;
		private Color m_MidColor;
		private Color m_HighColor;

		private String m_HighThValue = "";
		private String m_MidThValue = "";

		protected bool m_DrawPeak = true;
		private Color m_PeakColor;
		protected int m_PeakDecayRate = 10;
		protected int m_PeakWidth = 1;

		private Bitmap m_meterImage;

		//New data members for scale support.
		protected bool m_DisplayScale = false;
		protected int m_ScaleSpace = 20;
		protected ScaleLoc m_ScaleLoc;
		protected TickData[] m_ScaleData;
		protected int m_TickCount = 0;
		protected CustomScaleMode m_customScaleMode;
		//add peak alg selection

		private VEQSelect m_PEQSelection = VEQSelect.none;
		private float m_GradFraction = .2f;
		private ValueEquationAssem	m_PeakAssem;
		private String m_PeakEquation = "";
		private Border3DStyle m_borderStyle;
		private LinearGradientMode m_gradientMode;
		private Color m_backColor1;
		private Color m_backColor2;
		#endregion //Private Variables

		#endregion //Data Members
		#region Constructor
		/// <summary>
		/// Constructor to initiate this alert control.
		/// </summary>
		public TeltaNexGradMeter()
			: base()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			Name = "TeltaNexGradMeter";
			TabStop = false;

			if (CreatingControlOnCCPanel)
			{
				m_LowColor = Color.FromArgb(0, 225, 0);
				m_MidColor = Color.FromArgb(225, 225, 0);
				m_HighColor = Color.FromArgb(225, 0, 0);
				m_PeakColor = Color.WhiteSmoke;
				m_TickCount = 6;
				m_borderStyle = Border3DStyle.Adjust;
				m_gradientMode = LinearGradientMode.Horizontal;
				m_backColor1 = Color.Black;
				m_backColor2 = Color.DimGray;
				Size = new System.Drawing.Size(24, 148);
				ForeColor = Color.WhiteSmoke;
				BackColor = Color.Transparent;
				Font = new System.Drawing.Font("Microsoft Sans Serif", 7.0f);

			}
			else
			{
				m_LowColor = Color.Lime;
				m_MidColor = Color.Yellow;
				m_HighColor = Color.OrangeRed;
				m_PeakColor = Color.White;
				m_TickCount = 10;
				m_borderStyle = Border3DStyle.SunkenOuter;
				m_gradientMode = LinearGradientMode.Horizontal;
				m_backColor1 = Color.DimGray;
				m_backColor2 = Color.WhiteSmoke;
				Size = new System.Drawing.Size(24, 148);
				ForeColor = Color.White;
				BackColor = Color.Black;
				Font = new System.Drawing.Font("Verdana", 8.25f);
			}

			_controlType = eControlCompatibility.Numeric | eControlCompatibility.ReadOnly;
			_SupportedMorphTypes = new System.Type[] { typeof(TeltaNexSegMeter), typeof(TeltaNexSegMeter2), typeof(TeltaNexSegDial), typeof(TeltaNexFastMeter), typeof(TeltaNexLabel) };
			HelpLink = "Meter_Gradient.htm";
		}
		#endregion //Constructor

		#region Public Members

		#region Public Properties
		/// <summary>
		/// The version of this control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public override double Version { get { return 1.1; } }

		/// <summary>
		/// The name of this control.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override String HappyClassName { get { return "Meter - Gradient"; } }

		/// <summary>
		/// Makes the control render faster, but this might affect the visual aesthetics.
		/// </summary>
		[Category(apprCat + "\t\t\t\t\tAppearance"),
		DefaultValue(false),
		Description("Makes the control draw faster but it is not as nice looking."),
		DisplayName("Optimized for Speed"),
		PropertyOrder(50)]
		public bool Optimized
		{
			// Optimized skips the shading overlay and the border.
			get { return m_optimized; }
			set { m_optimized = value; InvalidateEx(); }
		}

		/// <summary>
		/// Control size in pixel.
		/// </summary>
		[TeltaNexCopyPasteProperty(false),
		DefaultValue(typeof(Size), "10,100")]
		public override System.Drawing.Size ControlSize
		{
			get { return base.ControlSize; }
			set { base.ControlSize = value; }
		}

		/// <summary>
		/// The value the meter will display when the parameter is the max value.
		/// </summary>
		[DisplayName("Peak Equation"),
		PropertyOrder(2),
		Category(parCat + "\t\t\t\t\t\tParameters"),
		Description("When specified this equation combines the attached parameter's values and returns the peak the control will display."),
		TypeConverter(typeof(EnumDescConverter)),
		DefaultValue(VEQSelect.none)]
		public VEQSelect PEQSelection
		{
			get { return m_PEQSelection; }
			set
			{
				m_PEQSelection = value;

				switch (m_PEQSelection)
				{
					case VEQSelect.none:
						PeakEquation = "";
						break;
					case VEQSelect.average:
						PeakEquation = "Avg(P)";
						break;
					case VEQSelect.max:
						PeakEquation = "Max(P)";
						break;
					case VEQSelect.min:
						PeakEquation = "Min(P)";
						break;
					case VEQSelect.maxAbsolute:
						PeakEquation = "MaxAbsValue(P)";
						break;
				}
			}
		}

		/// <summary>
		/// The value the meter will display when the parameter is the max value.
		/// </summary>
		[DisplayName("Peak Equation"),
		PropertyOrder(250),
		Category(parCat + "\t\t\t\t\t\tParameters"),
		Description("When specified this equation combines the attached parameter's values and returns the peak the control will display."),
		DefaultValue(""),
		Browsable(false)]
		public String PeakEquation
		{
			get { return m_PeakEquation; }
			set
			{
				m_PeakEquation = value;

				if (!String.IsNullOrEmpty(m_PeakEquation))
				{
					// Equations are looked up through a shared cache, so instances that use the
					// same text share one compiled equation.
					m_PeakAssem = ValueEquationCache.Instance.LookupValueEquation(m_PeakEquation);
				}
				else
				{
					m_PeakAssem = null;
				}
			}
		}

		/// <summary>
		/// Orientation of the display scale of the Meter.
		/// </summary>
		[DisplayName("Orientation"),
		Description("The orientation of the meter, either vertical or horizontal."),
		DefaultValue(MeterOrientation.Bottom_to_Top),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(100),
		TypeConverter(typeof(EnumDescConverter))]
		public MeterOrientation Orientation
		{
			get { return m_Orientation; }
			set
			{
				m_Orientation = value;
				// Width and height are swapped so that the long axis follows the bar direction.
				// With the default 24×148 size, switching to horizontal gives 148×24.
				if (m_Orientation == MeterOrientation.Bottom_to_Top || m_Orientation == MeterOrientation.Top_to_Bottom)
				{
					//Swap width & height as necessary when we go from horizontal to vertical. This helps to make
					//scale work nicely. 
					if (this.Width > this.Height)
					{
						int temp = this.Width;
						this.Width = this.Height;
						this.Height = temp;
					}
					// Vertical bars take the cross-bar shading horizontally, and horizontal bars
					// take it vertically.
					m_gradientMode = LinearGradientMode.Horizontal;
				}
				else
				{
					if (this.Height > this.Width)
					{
						int temp = this.Width;
						this.Width = this.Height;
						this.Height = temp;
					}
					m_gradientMode = LinearGradientMode.Vertical;
				}
				m_redrawMeterImage = true;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Color to be displayed for over HighThreshhold.
		/// </summary>
		[DisplayName("High Color"),
		Description("The color of the uppermost section."),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(110),
		DefaultValue(typeof(Color), "OrangeRed")]
		public Color HighColor
		{
			get { return m_HighColor; }
			set
			{
				if (value != Color.Transparent)
				{
					m_HighColor = value;
					m_redrawMeterImage = true;
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// Color to be displayed between HighThreshhold and mid position.
		/// </summary>
		[DisplayName("Mid Color"),
		Description("The color of the middle section."),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(120),
		DefaultValue(typeof(Color), "Yellow")]
		public Color MidColor
		{
			get { return m_MidColor; }
			set
			{
				if (value != Color.Transparent)
				{
					m_MidColor = value;
					m_redrawMeterImage = true;
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// Color to be displayed between low position and MidThreshhold.
		/// </summary>
		[DisplayName("Low Color"),
		Description("The color of the lower section."),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(130),
		DefaultValue(typeof(Color), "Lime"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color LowColor
		{
			get { return m_LowColor; }
			set
			{
				if (value != Color.Transparent)
				{
					m_LowColor = value;
					m_redrawMeterImage = true;
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// Threshhold value that sets the limit for when HighColor is displayed.
		/// </summary>
		[DisplayName("High Threshold"),
		Description("The value at which the upper section ends and the mid section begins."),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(134),
		DefaultValue("")]
		public String HighThValue
		{
			get
			{
				if (m_GainReduction && !String.IsNullOrEmpty(m_HighThValue) && m_HighThValue.StartsWith("-"))
					//			DT13112 - Remove the minus sign only if it is the first char only
					return m_HighThValue.Remove(0, 1);
				return m_HighThValue;
			}
			set
			{
				// Validate the input.
				try
				{
					if (NeedsLocalization)
						value = this.LocalizeUnitString(value);
					// In gain-reduction mode, thresholds are stored with a leading minus sign, and
					// the getter removes it again for display.
					if (m_GainReduction && !String.IsNullOrEmpty(value) && !value.StartsWith("-"))
						value = "-" + value;
					m_HighThValue = this.SVStringValidate(value);
				}
				catch (svException sve)
				{
					// Show an error dialog.
					if (this.DesignMode)
					{
						new Dialog<Answer>(DialogType.Error, "Error: Invalid string format", sve.Message, Answer.CLOSE);
					}
					else
					{
						EventLog.TeltaNexLog.Log(0, EventLog.logType.Error, EventLog.logCategory.Validation, EventLog.logPriority.Low,
							DateTime.Now, "GradMeter HighThresh Set Error", sve.Message);
					}
					return;
				}

				// Set the high threshhold.
				double range = (float)(this.m_MaxPosition - this.m_MinPosition);
				if (range > 0 && !String.IsNullOrEmpty(m_HighThValue))
				{
					double dValue = SVStrToVal(m_HighThValue);
					double dUPos = SVValToPos(dValue);
					m_HighThreshhold = (float)((dUPos - m_MinPosition) / range);
				}
				m_redrawMeterImage = true;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Threshold value that sets the limit for when MidColor is displayed.
		/// </summary>
		[DisplayName("Mid Threshold"),
		Description("The value at which the mid section ends and the lower section begins."),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(136),
		DefaultValue("")]
		public String MidThValue
		{
			get
			{
				if (m_GainReduction && !String.IsNullOrEmpty(m_MidThValue) && m_MidThValue.StartsWith("-"))
					//			DT13112 - Remove the minus sign only if it is the first char only
					return m_MidThValue.Remove(0, 1);
				return m_MidThValue;
			}
			set
			{
				// Validate the input.
				try
				{
					if (NeedsLocalization)
						value = this.LocalizeUnitString(value);
					if (m_GainReduction && !String.IsNullOrEmpty(value) && !value.StartsWith("-"))
						value = "-" + value;
					m_MidThValue = this.SVStringValidate(value);
				}
				catch (svException sve)
				{
					// Show an error dialog.
					if (this.DesignMode)
					{
						new Dialog<Answer>(DialogType.Error, "Error: Invalid string format", sve.Message, Answer.CLOSE);
					}
					else
					{
						EventLog.TeltaNexLog.Log(0, EventLog.logType.Error, EventLog.logCategory.Validation, EventLog.logPriority.Low,
							DateTime.Now, "GradMeter MidThresh Set Error", sve.Message);
					}
					return;
				}

				// Set the mid threshold.
				double range = (float)(this.m_MaxPosition - this.m_MinPosition);
				if (range > 0 && !String.IsNullOrEmpty(m_MidThValue))
				{
					double dValue = SVStrToVal(m_MidThValue);
					double dUPos = SVValToPos(dValue);
					m_MidThreshhold = (float)((dUPos - m_MinPosition) / range);
				}
				m_redrawMeterImage = true;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Color of peak line.
		/// </summary>
		[Description("The color of the peak line."),
		DefaultValue(typeof(Color), "White"),
		DisplayName("Peak Color"),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(140)]
		public Color PeakColor
		{
			get { return m_PeakColor; }
			set
			{
				if (value != Color.Transparent)
				{
					m_PeakColor = value;
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// Fraction of meter section over which to gradient fill.
		/// </summary>
		[DisplayName("Gradient Fraction"),
		Description("Determines which portion of a meter section is gradient filled."),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(145),
		DefaultValue(.2f)]
		public float GradFraction
		{
			get { return m_GradFraction; }
			set
			{
				m_GradFraction = value;
				m_redrawMeterImage = true;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Is the peak line displayed?
		/// </summary>
		[DisplayName("Draw Peak"),
		Description("If 'True', the peak line will be displayed."),
		DefaultValue(true),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(150)]
		public bool DrawPeak
		{
			get { return m_DrawPeak; }
			set
			{
				m_DrawPeak = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Thickness of the peak line.
		/// </summary>
		[DisplayName("Peak Thickness"),
		Description("The thickness, in pixels, of the peak line."),
		DefaultValue(1),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(160)]
		public int PeakWidth
		{
			get { return m_PeakWidth; }
			set
			{
				m_PeakWidth = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// How quickly the peak line decays
		/// </summary>
		[DisplayName("Peak Decay Rate"), 
		Description("Percent of the meter that the peak line will drop per second."), 
		DefaultValue(10),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(170)]
		public int PeakDecayRate
		{
			get { return m_PeakDecayRate; }
			set
			{
				m_PeakDecayRate = value;
				// The decay rate is never below 5 % per second, so the peak line always falls
				// eventually.
				if (m_PeakDecayRate < 5) m_PeakDecayRate = 5; //5% per second peak decay
			}
		}

		/// <summary>
		/// Style of border to render around control.
		/// </summary>
		[DisplayName("Border Style"), 
		Description("The border style to draw around the meter"), 
		DefaultValue(Border3DStyle.SunkenOuter),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(172)]
		public Border3DStyle Border3DStyle
		{
			get { return m_borderStyle; }
			set
			{
				m_borderStyle = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// First background color used in the gradient behind the meter itself.
		/// </summary>
		[DisplayName("Background Color1"),
		Description("First background color used in the gradient behind the meter itself."),
		DefaultValue(typeof(Color), "DimGray"),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(174)]
		public Color BackColor1
		{
			get { return m_backColor1; }
			set
			{
				if (value != Color.Transparent)
				{
					m_backColor1 = value;
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// Second background color used in the gradient behind the meter itself.
		/// </summary>
		[DisplayName("Background Color2"),
		Description("Second background color used in the gradient behind the meter itself."),
		DefaultValue(typeof(Color), "WhiteSmoke"),
		Category(meterCat + "\t\t\t\tMeter"),
		PropertyOrder(176)]
		public Color BackColor2
		{
			get { return m_backColor2; }
			set
			{
				if (value != Color.Transparent)
				{
					m_backColor2 = value;
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// The default tick data for this control.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TickData[] DefaultTickData
		{
			get
			{
				StateVariable pri = this.GetPrimarySV();
				if (this.m_DisplayScale && pri != null)
				{
					if (!String.IsNullOrEmpty(m_svMaxStr) && !String.IsNullOrEmpty(m_svMinStr))
					{
						// Explicit min and max strings take priority over the state variable's own
						// range when ticks are generated.
						return pri.UnitTics(this.m_TickCount, 0, m_MinValue, m_MaxValue, null);
					}
					else
					{
						double min = pri.ValueToUnitValue(pri.Min);
						double max = pri.ValueToUnitValue(pri.Max);
						return pri.UnitTics(this.m_TickCount, 0, min, max, null);
					}
				}
				return null;
			}
		}
		#endregion //Inherited Public Virtual

		#endregion //Public Members

		#region Public Members

		#region Public Properties
		/// <summary>
		/// Enable display of scale.
		/// </summary>
		[DisplayName("Display Scale"),
		Description("Enable display of scale."),
		DefaultValue(false),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(200)]
		public bool DisplayScale
		{
			get { return m_DisplayScale; }
			set
			{
				m_DisplayScale = value;

				// In Default scale mode, tick data is always regenerated, which replaces any ticks
				// set earlier.
				if (m_customScaleMode == CustomScaleMode.Default)
				{
					//assign default ticks when set to display scale,
					//and overwrite custom ticks if in Default mode
					m_ScaleData = DefaultTickData;
				}

				this.InvalidateEx();
			}
		}

		/// <summary>
		/// Font of the display scale of the control.
		/// </summary>
		[TypeConverter(typeof(TeltaNexFontContverter)),
		Description("The font used for the scale labels."),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(210),
		Editor(typeof(FontEditor), typeof(UITypeEditor)),
		DefaultValue(typeof(Font), "Verdana"),
		DisplayName("Font")]
		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Background color of the display scale of the control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DisplayName("Background Color"),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(215),
		Description("The background color for the scale.")]
		public Color ScaleBackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Foreground color (text) of the display scale of the control.
		/// </summary>
		[DisplayName("Fore Color"),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(220),
		DefaultValue(typeof(Color), "White"),
		Description("The text color used for the scale labels.")]
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				base.ForeColor = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Determines whether to create the tick data dynamically or to use the custom defined ticks.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CustomScaleMode ScaleMode
		{
			get { return m_customScaleMode; }
			set { m_customScaleMode = value; }
		}

		/// <summary>
		/// TickData array of custom ticks defined for this control.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TickData[] TickData
		{
			get { return m_ScaleData; }
			set
			{
				//added setter to assign the TickData array
				m_ScaleData = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Placement for the scale (must be enabled first).
		/// </summary>
		[DisplayName("Scale Location"),
		Description("Placement for the scale (must be enabled first)."),
		DefaultValue(ScaleLoc.RIGHT_OR_BOTTOM),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(230),
		TypeConverter(typeof(EnumDescConverter))]
		public ScaleLoc ScaleLocation
		{
			get { return m_ScaleLoc; }
			set
			{
				m_ScaleLoc = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Custom ticks defined for this control.
		/// </summary>
		[DisplayName("Custom Ticks"),
		Description("What custom ticks (if any) does the control use?"),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(240),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Editor("TELTANEX.VALRIBEX.Controls.CustomScaleEditor", typeof(System.Drawing.Design.UITypeEditor)),
		TypeConverter(typeof(ThisScaleConverter))]
		public TeltaNexGradMeter CustomScale
		{
			get { return this; }
			set { }
		}

		/// <summary>
		/// Number of scale entries to display.
		/// </summary>
		[Description("Number of scale entries to display."),
		DisplayName("Scale Count"),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(250),
		DefaultValue(10)]
		public int TickCount
		{
			get { return m_TickCount; }

			set
			{
				//TickCount should not be less than 1. Added if clause
				if (value > 0)
				{
					m_TickCount = value;

					if (m_customScaleMode == CustomScaleMode.Default)
					{
						m_ScaleData = DefaultTickData;
					}

					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// Number of scale entries to display.
		/// </summary>
		[DisplayName("Scale Space"),
		Description("Space to allocate for the scale."),
		DefaultValue(20),
		Category(generalCat + "\t\t\tScale"),
		PropertyOrder(260)]
		public int ScaleSpace
		{
			get { return m_ScaleSpace; }
			set
			{
				// The scale strip must be narrower than the control. Values out of range are
				// ignored without any message.
				if (value > 0 && value < this.Width)
				{
					m_ScaleSpace = value;
					this.InvalidateEx();
				}
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Value
		{
			// The position is a fraction from 0 to 1 of the span from min to max. With min -60,
			// max 0 and position 0.5, Value is -30.
			get { return ((m_MaxValue - m_MinValue) * m_Position) + m_MinValue; }
			set
			{
				m_Position = SVValToPos(value);
				this.InvalidateEx();
			}
		}

		/// <summary>
		/// Sets the peak value to clamp to. This will only update the peak position if the value set 
		/// is greater than the last time the value was set.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double PeakValue
		{
			get { return ((m_MaxValue - m_MinValue) * m_PeakPos) + m_MinValue; }
			set
			{
				// This setter always moves the peak, even downward. The upward-only rule applies
				// only inside CalculatePositions.
				m_PeakPos = SVValToPos(value);
				InvalidateEx();
				this.DidValueChange = true;
			}
		}
		#endregion //Public Properties

		#region Public Virtual
		protected override void OnVisibleChanged(EventArgs e)
		{
			// DT13139 - Initialize the control with the latest cached info when we come into view
			foreach (StateVariableItem svi in _StateVariableItems)
			{
				svi.Tag = false;
				StateVariableValueChanged(svi.OBJ, svi.svID);
			}
			CalculatePositions();
			m_PeakPos = m_Position;
			this.DidValueChange = true;

			// This method can be called with null just to refresh state. The base event is only
			// raised for real visibility changes.
			if (e != null)
				base.OnVisibleChanged(e);
		}

		protected override bool PrepareControlForInvalidateEx(double deltaSecs)
		{
			//Scale based upon some pixels per ??... not Quite sure how this value works.
			// Games with deltaSecs had to be played to get the decay to not be frame based when
			//first loading the control.
			double dec = Math.Round(deltaSecs * this.m_PeakDecayRate * 0.01, 5);
			double orgVal = m_PeakPos;
			// The decay is a fraction of the full scale per second, scaled by the elapsed time, so
			// it does not depend on frame rate. At 10 %/s and 0.05 s, the peak drops by 0.005 of
			// the meter's length.
			m_PeakPos -= dec;
			if (m_PeakPos < 0.0) m_PeakPos = 0.0;
			// The peak never sits below the live fill. This check comes after the zero clamp so
			// that a live position wins over the floor.
			if (m_PeakPos < m_Position) m_PeakPos = m_Position;

			// Check to see if we need to repaint.
			if (Math.Round(m_PeakPos, 5) != Math.Round(orgVal, 5))
			{
				return true;
			}

			return false;
		}

		protected override void UpdateControl(double deltaSecs)
		{
			InvalidateEx();
		}

		public override void Draw(Graphics gr)
		{
			UndoExTransparentStyle();

			// The whole frame is composed off-screen in a premultiplied ARGB buffer, then copied
			// in a single blit to avoid flicker.
			Bitmap buff = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics grBuff = Graphics.FromImage(buff);

			DrawBackground(buff, grBuff);
			DrawFast(grBuff);

			DrawHighlightImage(grBuff, buff, this.ClientRectangle);

			gr.DrawImageUnscaled(buff, 0, 0, this.Width, this.Height);
			grBuff.Dispose();
			buff.Dispose();
		}

		public void DrawFast(Graphics dc)
		{
			if (this.DesignMode)
			{
				// In the designer, the meter is shown full and live data is ignored.
				m_Position = 1.0;
			}
			else
			{
				CalculatePositions();
			}

			//determine if vertical
			bool isVertical = (m_Orientation == MeterOrientation.Bottom_to_Top || m_Orientation == MeterOrientation.Top_to_Bottom);

			// All pixel positions are measured along the bar's long axis. This is the height for
			// vertical meters and the width for horizontal ones.
			int length = isVertical ? this.Height : this.Width;

			if (this.DesignMode)
			{
				// Setting the peak here as well keeps the preview showing a full bar with its peak
				// line at the top.
				m_Position = m_PeakPos = 1.0;
			}

			//Calculate where to draw the end of the filled portion of the meter
			int xm = (int)(length * m_Position);
			//calculate the peak line position in pixels
			int pm = (int)(length * m_PeakPos);
			//apparently this vital safeguard was not needed in VB. higher vals cause GDI+ crash
			if (pm < 0) pm = 0;
			// The peak pixel is kept at least two pixels inside the length. Drawing at or past the
			// edge can make GDI+ fail.
			if (pm >= length) pm = length - 2;

			//****************************************************************
			//display Backcolor and draw scale, Backcolor specified will be override
			DrawBackground(dc, isVertical);

			//If necessary, redraw background and meter image
			if (this.m_redrawMeterImage)
			{
				m_redrawMeterImage = false;
				m_meterImage = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
				Graphics bitmapGraphicsObj = Graphics.FromImage(m_meterImage);
				DrawMeterImage(bitmapGraphicsObj);
				bitmapGraphicsObj.Dispose();
			}

			Rectangle source = new Rectangle();
			switch (m_Orientation) //may be useless but leave it for the moment
			{
				case MeterOrientation.Bottom_to_Top:
					// For bottom-to-top and right-to-left, the source rectangle is anchored at the
					// far edge and grows back toward the start, so the fill comes from the
					// low-colour end of the cached gradient.
					source = new Rectangle(0, this.Height - xm, this.Width, xm);
					break;
				case MeterOrientation.Top_to_Bottom:
					source = new Rectangle(0, 0, this.Width, xm + 1);
					break;
				case MeterOrientation.Left_to_Right:
					source = new Rectangle(0, 0, xm + 1, this.Height);
					break;
				case MeterOrientation.Right_to_Left:
					source = new Rectangle(this.Width - xm, 0, xm, this.Height);
					break;
			}

			if (m_DisplayScale)
			{
				//Adjust for bg and picture if displaying scale
				FitRectForScale(ref source, isVertical);
			}

			//don't draw over the top of a parameter
			if (IsReadable)
			{
				//draw image
				dc.DrawImage(m_meterImage, source, source, GraphicsUnit.Pixel);

				//add little highlight
				if (!m_optimized)
				{
					Rectangle de = new Rectangle(0, 0, this.Width, this.Height);
					if (m_DisplayScale)
					{
						//adjust for scale
						if (isVertical)
						{
							de.X = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? 0 : (this.m_ScaleSpace - 1);
							de.Width = (this.Width - this.m_ScaleSpace);
							if (de.Width <= 0) de.Width = 1;
						}
						else
						{
							de.Y = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? 0 : (this.m_ScaleSpace - 1);
							de.Height = (this.Height - this.m_ScaleSpace);
							if (de.Height <= 0) de.Height = 1;
						}
					}

					// This dark-to-clear overlay gives the bar a shaded look across its width. It
					// is skipped when Optimized is set.
					LinearGradientBrush flair = new LinearGradientBrush(de, Color.FromArgb(130, Color.Black), Color.Transparent, m_gradientMode);
					dc.FillRectangle(flair, de);
					flair.Dispose();
				}
			}

			//draw bar line if on
			if (IsReadable && m_DrawPeak && m_PeakPos > 0)
			{
				Pen p = new Pen(this.m_PeakColor, m_PeakWidth);

				Rectangle rc = new Rectangle();
				switch (m_Orientation)
				{
					case MeterOrientation.Bottom_to_Top:
						// These rectangles carry line endpoints, not sizes: (X, Y) is the start
						// and (Width, Height) is the end point passed to DrawLine.
						rc = new Rectangle(0, this.Height - pm - 1, this.Width - 1, this.Height - pm - 1);
						break;
					case MeterOrientation.Top_to_Bottom:
						rc = new Rectangle(0, pm + 1, this.Width - 1, pm + 1);
						break;
					case MeterOrientation.Left_to_Right:
						rc = new Rectangle(pm + 1, 0, pm + 1, this.Height - 1);
						break;
					case MeterOrientation.Right_to_Left:
						rc = new Rectangle(this.Width - pm - 1, 0, this.Width - pm - 1, this.Height - 1);
						break;
				}

				if (m_DisplayScale)
				{
					//adjust for scale
					if (isVertical)
					{
						// With a scale shown, the peak line is shortened to end short of the scale
						// strip. Width and Height here are still end coordinates, not extents.
						rc.X = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? 0 : this.m_ScaleSpace;
						rc.Width = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? (this.Width - this.m_ScaleSpace - 1) : (this.Width - 1);
					}
					else
					{
						rc.Y = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? 0 : this.m_ScaleSpace;
						rc.Height = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? (this.Height - this.m_ScaleSpace - 1) : (this.Height - 1);
					}
				}

				dc.DrawLine(p, rc.X, rc.Y, rc.Width, rc.Height);
				p.Dispose();
			}

			//****************************************************************
			//draw scale
			if (this.m_DisplayScale && this.m_ScaleData != null)
			{
				ScaleHelper.DrawScale(dc, this, m_ScaleData, this.m_ScaleSpace, m_MaxPosition, m_MinPosition, m_Orientation, 
					this.m_ScaleLoc, this.ForeColor);
			}

			//draw alerts
			if (true != this.OverrideAlert)
			{
				if (this._controlAttachMode == ControlAttachMode.Attached)
				{
					if (isVertical)
					{
						dc.DrawImage(this.AlertIcon, (Width / 2) - (AlertIcon.Width / 2), 2);
					}
					else
					{
						dc.DrawImage(this.AlertIcon, 2, (Height / 2) - (AlertIcon.Width / 2));
					}
				}
				else if (_controlAttachMode == ControlAttachMode.Detached)
				{
					if (isVertical)
					{
						dc.DrawImage(this.AlertIconRed, (Width / 2) - (AlertIconRed.Width / 2), 2);
					}
					else
					{
						dc.DrawImage(this.AlertIconRed, 2, (Height / 2) - (AlertIconRed.Width / 2));
					}
				}
			}

			//draw border around all if not optimized
			if (!m_optimized)
			{
				//DT11799: instead of Bump, choose the correct 3D style
				ControlPaint.DrawBorder3D(dc, 0, 0, this.Width, this.Height, m_borderStyle);
			}
		}
		#endregion //Public Virtual
		#endregion //Public Members

		#region Protected Members
		#region Virtual
		/// <summary>
		/// Draws the background of the control.
		/// </summary>
		/// <param name="dc">Graphics object.</param>
		/// <param name="isVertical">Is it a vertical meter.</param>
		private void DrawBackground(Graphics dc, bool isVertical)
		{
			Rectangle br = new Rectangle(0, 0, this.Width, this.Height);
			if (m_DisplayScale)
			{
				FitRectForScale(ref br, isVertical);
			}

			// A gradient brush with two equal colours is avoided, and a solid fill is used
			// instead.
			if (m_backColor1 != m_backColor2)
			{
				LinearGradientBrush bk = new LinearGradientBrush(br, m_backColor1, m_backColor2, m_gradientMode);
				dc.FillRectangle(bk, br);
				bk.Dispose();
			}
			else
			{
				SolidBrush eraser = new SolidBrush(m_backColor1);
				dc.FillRectangle(eraser, br);
				eraser.Dispose();
			}

			if (m_DisplayScale)
			{
				//draw background for scale
				if (isVertical)
				{
					// The scale strip is placed opposite the side that FitRectForScale gives to
					// the meter. LEFT_OR_TOP places the meter at 0 and the scale strip at the far
					// edge.
					br.X = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? (this.Width - this.m_ScaleSpace) : 0;
					br.Width = m_ScaleSpace;
				}
				else
				{
					br.Y = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? (this.Height - this.m_ScaleSpace) : 0;
					br.Height = m_ScaleSpace;
				}
				SolidBrush eraser = new SolidBrush(this.BackColor);
				dc.FillRectangle(eraser, br);
				eraser.Dispose();
			}
		}

		/// <summary>
		/// Creates a bitmap image based upon threshhold and color variables.
		/// </summary>
		private void DrawMeterImage(Graphics dc)
		{
			// The band just below the high threshold is blended from mid to high colour, and it is
			// GradFraction of the mid-to-high span wide. With Mid 0.5, High 0.9 and fraction 0.2,
			// the blend runs from 0.9 - 0.2*0.4 = 0.82 up to 0.9.
			float gradOffset = m_HighThreshhold - m_GradFraction * (m_HighThreshhold - m_MidThreshhold);
			// The low-to-mid blend covers the top GradFraction of the span from 0 to Mid. With Mid
			// 0.5 and fraction 0.2, it runs from 0.5 - 0.1 = 0.4 up to 0.5.
			float lowGradOffset = m_MidThreshhold - m_GradFraction * m_MidThreshhold;

			//DT11948: gradient should start 0 and end at 100
			ColorBlend colArray = new ColorBlend(5);
			// There are six colours, each paired with the position at the same index. Each colour
			// is repeated so that every zone is solid apart from its blend band. ColorBlend needs
			// the positions to start at 0, end at 1 and never decrease, so Mid must not be above
			// High and GradFraction should stay between 0 and 1.
			colArray.Colors = new Color[] {
				m_LowColor,
				m_LowColor,
				m_MidColor,
				m_MidColor,
				m_HighColor,
				m_HighColor};
			colArray.Positions = new float[] {
				0.0f,
				lowGradOffset, 
				m_MidThreshhold,
				gradOffset, 
				m_HighThreshhold, 
				1.0f };

			float angle = 0;
			switch (m_Orientation)
			{
				// The angle sets which end of the bar is drawn in the low colour. For
				// Bottom_to_Top, 270 degrees puts the low colour at the bottom, where the fill
				// starts.
				case MeterOrientation.Bottom_to_Top: angle = 270; break;
				case MeterOrientation.Left_to_Right: angle = 0; break;
				case MeterOrientation.Top_to_Bottom: angle = 90; break;
				case MeterOrientation.Right_to_Left: angle = 180; break;
			}

			// The two end colours given here are replaced by InterpolationColors on the next line.
			// They only satisfy the constructor.
			LinearGradientBrush back = new LinearGradientBrush(this.ClientRectangle, colArray.Colors[0], colArray.Colors[4], angle);
			back.InterpolationColors = colArray;
			dc.FillRectangle(back, this.ClientRectangle);
            back.Dispose();
		}

		//helper
		private void FitRectForScale(ref Rectangle rect, bool isVertical)
		{
			//adjust for scale
			if (isVertical)
			{
				rect.X = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? 0 : this.m_ScaleSpace;
				// The meter loses ScaleSpace pixels across its width. It is kept at least 1 pixel
				// wide because a zero-width rectangle breaks the gradient brushes.
				rect.Width = (this.Width - this.m_ScaleSpace);
				if (rect.Width <= 0)
				{
					rect.Width = 1;
				}
			}
			else
			{
				rect.Y = (m_ScaleLoc == ScaleLoc.LEFT_OR_TOP) ? 0 : this.m_ScaleSpace;
				rect.Height = (this.Height - this.m_ScaleSpace);
				if (rect.Height <= 0) rect.Height = 1;
			}
		}
		#endregion //Virtual

		#region Private Implementation
		/// <summary>
		/// Calculates the relative positions of the meter filling and the peak.
		/// </summary>
		protected void CalculatePositions()
		{
			//get the relative position for 'SVPosition'
			double pos = 0;
			if (this._StateVariableItems != null && this._StateVariableItems.Count > 0)
			{

				if (this.m_ValueAssem != null && this.ControlAttachMode == ControlAttachMode.Attached)
				{
					double[] values = new double[this._StateVariableItems.Count];
					for (int i = 0; i < this._StateVariableItems.Count; i++)
					{
						StateVariableItem svi = this._StateVariableItems[i];
						values[i] = svi.stateCache;
						svi.Tag = false;
					}
					object[] oar = { values };
					// The value equation receives the cached values of every attached item, in
					// list order. Its result is a unit value, which is converted to a position
					// through the primary item.
					pos = (double)m_ValueAssem._method.Invoke(m_ValueAssem._inst, oar);
					StateVariable pri = this.GetPrimarySV();
					if (null != pri)
						pos = pri.UnitValToPos(pos);
					else
						pos = 0;
				}
				else
				{
					// When no value equation is attached, only the primary item drives the fill.
					StateVariableItem svi = this.GetPrimarySVItem();
					pos = svi.stateCache;
					svi.Tag = false;
				}
			}

			pos = UnitPosToRelativePos(pos);

			// In gain-reduction mode the fill grows from the opposite end, so the position is
			// mirrored: 0.25 becomes 0.75.
			if (m_GainReduction)
				pos = 1 - pos;

			this.m_Position = pos;

			//get the relative position for 'PeakSVPosition'
			double peakVal = 0.0;

			// The peak equation reads each item's live unit value rather than its cached value. An
			// item with no state variable contributes 0.
			if (m_PeakAssem != null && this._StateVariableItems.Count != 0)
			{
				//we need to assemble up the array for the equation creation
				double[] values = new double[this._StateVariableItems.Count];
				for (int i = 0; i < this._StateVariableItems.Count; i++)
				{
					StateVariableItem svi = this._StateVariableItems[i];
					values[i] = (svi.SV != null) ? svi.SV.UnitValue : 0;
				}

				object[] oar = { values };
				peakVal = (double)m_PeakAssem._method.Invoke(m_PeakAssem._inst, oar);
				StateVariable pri = this.GetPrimarySV();
				if (null != pri)
					peakVal = pri.UnitValToPos(peakVal);
				else
					peakVal = 0;
			}
			else
			{
				// With no peak equation, the peak target is the same position source as the
				// primary value.
				peakVal = this.SVPosition;
			}
			peakVal = UnitPosToRelativePos(peakVal);

			if (m_GainReduction)
				peakVal = 1 - peakVal;

			//mimic old behavior of: if (value > SVMaxLimit) { SVMaxLimit = value; } <-- a max only state machine

			// check the newly calculated peak value with the property that we have
			if (Math.Round(peakVal, 5) > Math.Round(this.m_PeakPos, 5))
			{
				this.m_PeakPos = peakVal;

				//DT11871: at halt or rewind, peak should first decay to 0 and not instantly snap to state var val
				//flag that a peak value has been updated
				this.DidValueChange = true;
			}
		}

		public override void StateVariableAccessChanged()
		{
			base.StateVariableAccessChanged();

			// The meter is greyed whenever its parameter is not readable, and the bar and peak
			// line are then not drawn.
			this.Greyed = !this.IsReadable;
		}
		#endregion //Private Implementation

		#region Unit/Value Related
		/// <summary>
		/// One time version that also updates threshold picker contents if applicable.
		/// </summary>
		protected override void ValueUnitChanged()
		{
			base.ValueUnitChanged();

			// Get the SV for the parameter.
			StateVariable sv = this.GetPrimarySV();
			if (sv != null)
			{
				eSvUnits units = GetSVUnits(sv);
				// Threshold strings are converted to the new unit so that their meaning stays the
				// same.
				if (!String.IsNullOrEmpty(m_MidThValue))
				{
					m_MidThValue = sv.ConvertUnitStringTo(m_MidThValue, units, Format);
				}
				if (!String.IsNullOrEmpty(m_HighThValue))
				{
					m_HighThValue = sv.ConvertUnitStringTo(m_HighThValue, units, Format);
				}

				// Make sure the properties are refreshed if on a panel.
				if (this.InCustomControlPanel && this.DesignMode)
				{
					this.RefreshPropertyGrid("MidThValue");
					this.RefreshPropertyGrid("HighThValue");
				}
			}
		}

		/// <summary>
		/// One time update from simulated or "server" state machine.
		/// </summary>
		public override void StateVariableMinMaxChanged(eSvChangeType type)
		{
			base.StateVariableMinMaxChanged(type);

			if (m_customScaleMode == CustomScaleMode.Default)
			{
				// No choice, regardless of whether display scale is on or off.
				m_ScaleData = DefaultTickData;
			}

			// Check that we have a valid SV.
			StateVariable sv = this.GetPrimarySV();
			if (sv == null) return;

			// Update the meter markers.
			double range = (float)(this.m_MaxPosition - this.m_MinPosition);
			if (range > 0)
			{
				if (!String.IsNullOrEmpty(m_HighThValue))
				{
					double dValue = SVStrToVal(m_HighThValue);
					double dUPos = SVValToPos(dValue);
					m_HighThreshhold = (float)((dUPos - m_MinPosition) / range);
				}
				if (!String.IsNullOrEmpty(m_MidThValue))
				{
					double dValue = SVStrToVal(m_MidThValue);
					double dUPos = SVValToPos(dValue);
					m_MidThreshhold = (float)((dUPos - m_MinPosition) / range);
				}
			}
		}
		#endregion //Unit/Value Related

		#endregion //Protected Members

		#region Overrides
		public override void Detach()
		{
			base.Detach();
			// Clearing the peak equation releases the compiled equation that the peak calculation
			// uses.
			this.PeakEquation = null;
		}

		/// <summary>
		/// The properties we show.
		/// </summary>
		public override ArrayList HiddenProperties
		{
			get
			{
				ArrayList alProps = base.HiddenProperties;
				alProps.Add("AccessibleDescription");
				alProps.Add("AccessibleName");
				alProps.Add("AccessibleRole");
				alProps.Add("RightToLeft");
				alProps.Add("AllowDrop");
				alProps.Add("ContextMenu");
				alProps.Add("Enabled");
				alProps.Add("ImeMode");
				alProps.Add("Locked");
				alProps.Add("CausesValidation");
				alProps.Add("Modifiers");
				alProps.Add("AutoScroll");
				alProps.Add("AutoScrollMargin");
				alProps.Add("AutoScrollMinSize");
				alProps.Add("Cursor");
				alProps.Add("Visible");
				alProps.Add("DynamicProperties");
				alProps.Add("Tag");
				alProps.Add("DataBindings");
				alProps.Add("Anchor");
				alProps.Add("Dock");
				alProps.Add("DockPadding");
				alProps.Add("BackgroundImage");
				alProps.Add("BackgroundImageInfo");
				alProps.Add("TabStop");
				alProps.Add("TabIndex");
				alProps.Add("BackColor");
				return alProps;
			}
		}
		#endregion //Overrides
		#region Persistance code
		/// <summary>
		/// Write basic (non-geometry) properties required by this control.
		/// </summary>
		/// <param name="h">This Hashtable will contain the properties</param>
		/// <remarks>All geometric properties must be named with suffix 'A'</remarks>
		public override void WriteProperties(Hashtable h)
		{
			base.WriteProperties(h);
			h.Add("Optimized", m_optimized.ToString());
			h.Add("Orientation", Orientation.ToString());
			h.Add("LowColor", Safe.FromColor(LowColor));
			h.Add("MidColor", Safe.FromColor(MidColor));
			h.Add("HighColor", Safe.FromColor(HighColor));
			h.Add("PeakColor", Safe.FromColor(PeakColor));
			h.Add("DrawPeak", DrawPeak.ToString());
			h.Add("PeakWidth", PeakWidth.ToString());
			h.Add("PeakDecayRate", PeakDecayRate.ToString());
			h.Add("BorderStyle", m_borderStyle.ToString());
			h.Add("BackColor1", Safe.FromColor(m_backColor1));
			h.Add("BackColor2", Safe.FromColor(m_backColor2));
			//add peak alg selection
			h.Add("MidThreshhold", FormatInCurrentLocale(m_MidThValue));
			h.Add("HighThreshhold", FormatInCurrentLocale(m_HighThValue));
			h.Add("GradFraction", GradFraction.ToString());

			//New scale stuff
			h.Add("DisplayScale", m_DisplayScale.ToString());
			h.Add("ScaleBackColor", Safe.FromColor(this.ScaleBackColor));

			h.Add("CustomScaleMode", m_customScaleMode.ToString());
			h.Add("ScaleLoc", m_ScaleLoc.ToString());
			h.Add("TickCount", m_TickCount.ToString());
			h.Add("ScaleSpace", m_ScaleSpace.ToString());

			//add peak alg selection
			if (this.m_PEQSelection != VEQSelect.none)
				h.Add("PEQSelect", this.m_PEQSelection.ToString());

			//generic peak eq
			if (!String.IsNullOrEmpty(this.m_PeakEquation))
				h.Add("PeakEquation", this.m_PeakEquation);

			//version complexity
			h.Add("Version", this.Version.ToString());
		}

		public override void WriteComplexProperties(XmlTextWriter w)
		{
			//DT13522 - Remove active member of complex properties
			//if we have custom scale info to save then save it
			if ((m_customScaleMode != CustomScaleMode.Default) && (m_ScaleData != null) && (m_ScaleData.Length > 0))
			{
				//start tag
				w.WriteStartElement("ComplexProperties");	//<ComplexProperties>

				//custom declaration
				w.WriteAttributeString("Tag", "CustomScale"); //<ComplexProperties Tag="CustomScale">
				w.WriteAttributeString("Length", m_ScaleData.Length.ToString());	//<ComplexProperties Tag="CustomScale" Length="{0}">

				foreach (TickData tick in m_ScaleData)
				{
					w.WriteStartElement("Tick");
					w.WriteAttributeString("Major", tick.major.ToString());
					w.WriteAttributeString("Pos", tick.position.ToString());
					w.WriteAttributeString("Label", tick.label);
					w.WriteEndElement();
				}

				//end tag
				w.WriteEndElement(); //</ComplexProperties>
			}

			//now call our base
			base.WriteComplexProperties(w);
		}

		/// <summary>
		/// Read basic (non-geometry) properties required by this control.
		/// </summary>
		/// <param name="h">This Hashtable will contain the properties</param>
		/// <remarks>All geometric properties must be named with suffix 'A'</remarks>
		public override void ReadProperties(Hashtable h)
		{
			base.ReadProperties(h);
			m_customScaleMode = (CustomScaleMode)Safe.ToEnum(typeof(CustomScaleMode), h["CustomScaleMode"], m_customScaleMode);
			m_optimized = Safe.ToBool(h["Optimized"], m_optimized);
			m_Orientation = (MeterOrientation)Safe.ToEnum(typeof(MeterOrientation), h["Orientation"], m_Orientation);
			//DT11874 & TypeConverter problem: Need to reset the gradient mode here since our default from the constructor does not apply
			if (m_Orientation == MeterOrientation.Bottom_to_Top || m_Orientation == MeterOrientation.Top_to_Bottom)
			{
				m_gradientMode = LinearGradientMode.Horizontal;
			}
			else
			{
				m_gradientMode = LinearGradientMode.Vertical;
			}
			this.LowColor = Safe.ToColor(h["LowColor"], LowColor);
			this.MidColor = Safe.ToColor(h["MidColor"], MidColor);
			this.HighColor = Safe.ToColor(h["HighColor"], HighColor);
			this.PeakColor = Safe.ToColor(h["PeakColor"], PeakColor);
			this.DrawPeak = Safe.ToBool(h["DrawPeak"], DrawPeak);
			this.PeakWidth = Safe.ToInt(h["PeakWidth"], PeakWidth);
			this.PeakDecayRate = Safe.ToInt(h["PeakDecayRate"], PeakDecayRate);
			m_borderStyle = (Border3DStyle)Safe.ToEnum(typeof(Border3DStyle), h["BorderStyle"], m_borderStyle);
			m_backColor1 = Safe.ToColor(h["BackColor1"], m_backColor1);
			m_backColor2 = Safe.ToColor(h["BackColor2"], m_backColor2);
			//add peak alg selection
			m_MidThValue = Safe.ToString(h["MidThreshhold"], m_MidThValue);
			m_HighThValue = Safe.ToString(h["HighThreshhold"], m_HighThValue);
			this.GradFraction = Safe.ToFloat(h["GradFraction"], GradFraction);

			//New scale stuff
			DisplayScale = Safe.ToBool(h["DisplayScale"], m_DisplayScale);
			ScaleLocation = (ScaleLoc)Safe.ToEnum(typeof(ScaleLoc), h["ScaleLoc"], m_ScaleLoc);
			TickCount = Safe.ToInt(h["TickCount"], m_TickCount);
			ScaleSpace = Safe.ToInt(h["ScaleSpace"], m_ScaleSpace);

			//<note> the BackColor is the default being sent from the CC, so we use it as the default value
			Color bgcolor = Safe.ToColor(h["BackColor"], BackColor);
			ScaleBackColor = Safe.ToColor(h["ScaleBackColor"], bgcolor);

			//read either our peak or peak alg
			if (h["PEQSelect"] != null)
			{
				PEQSelection = (VEQSelect)Safe.ToEnum(typeof(VEQSelect), h["PEQSelect"]);
			}
			else if (h["PeakEquation"] != null)
			{
				PeakEquation = Safe.ToString(h["PeakEquation"], PeakEquation);
			}
		}

		public override void ReadComplexProperties(XmlTextReader r, String tag)
		{
			if (tag == "CustomScale")
			{
				List<TickData> ticks = new List<TickData>();

				// Ticks are read until the enclosing ComplexProperties end tag, so the reader is
				// left positioned after this block.
				while (r.Read())
				{
					if (XmlNodeType.Element == r.NodeType && r.Name == "Tick")
					{
						TickData tick = new TickData();

						tick.major = Safe.ToBool(r.GetAttribute("Major"));

						tick.position = Safe.ToDouble(r.GetAttribute("Pos"));

						tick.label = r.GetAttribute("Label");

						ticks.Add(tick);
					}
					else if (XmlNodeType.EndElement == r.NodeType && r.Name == "ComplexProperties")
					{
						//we are done
						break;
					}
				}
				// A block with no Tick elements produces an empty array, not null.
				m_ScaleData = ticks.ToArray();
				return;
			}
		
			//now call our base
			base.ReadComplexProperties(r, tag);
		}
		#endregion //Persistance code
	}
}
