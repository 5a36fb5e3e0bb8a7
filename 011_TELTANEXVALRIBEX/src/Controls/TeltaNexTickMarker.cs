/*
 * A WinForms control that paints a scale of major and minor tick marks with text labels, laid out
 * vertically or horizontally and placed against one edge or centered. Draw renders into an
 * off-screen bitmap and copies it to the target Graphics. DrawFast works out tick spacing from the
 * client size, margins, font height and label widths, then hands that spacing to one of three
 * per-alignment drawing routines. Property setters clamp or reject some values and call
 * InvalidateEx to repaint. Scalar settings are saved through a Hashtable in WriteProperties and
 * ReadProperties, while the label array is written and read as a separate XML ComplexProperties
 * block.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// Draws major and minor tick marks with labels.
	/// </summary>
	[
	ToolboxName("Tick Marker"),
	ToolboxOrder(63),
	Designer(typeof(TeltaNexBaseDesigner)),
	ToolboxBitmap(typeof(resfinder),"TELTANEX.VALRIBEX.Controls.Images.TickMarker.png"),
	TeltaNexControlAttribute 
	]
	public class TeltaNexTickMarker : TeltaNexControl, IDrawFastControl
	{
		/// <summary>
		/// Upper bound used by the MajorTickCount and MinorTickCount setters; a larger value is
		/// clamped down to 200 rather than rejected.
		/// </summary>
		private const int MAXIMUM_TICKS = 200;
		/// <summary>
		/// Label i is drawn beside major tick i, and labels past majorTickCount are not drawn. The
		/// width measurements in GetLongestTickLabel and AverageTickLabelWidth still loop over
		/// every element.
		/// </summary>
		private string[] majorTickLabels;
		private bool displayLabels = true;
		private bool displayTicks = true;
		private int majorTickCount;
		private int majorTickLength;
		private int minorTickCount;
		private int minorTickLength;
		private int tickThickness;
		private Color majorTickColor;
		private Color minorTickColor;

		/// <summary>
		/// Pixel gap between the end of a tick and its label. In the centered layout it is the gap
		/// on each side of the label column.
		/// </summary>
		private int labelOffset = 4;

		/// <summary>
		/// DrawFast calls DrawLeftTopTicks for Left, DrawRightBottomTicks for Right, and
		/// DrawCenterTicks for any other value. The descriptions are shown through
		/// EnumDescConverter on the Alignment property.
		/// </summary>
		public enum TickAlignment{
			[DescriptionAttribute("Left or Top")]
			Left, 
			[DescriptionAttribute("Right or Bottom")]
			Right, 
			[DescriptionAttribute("Center")]
			Center
		}

		public enum TickOrientation
		{
			Horizontal,
			Vertical
		}

		TickOrientation orientation = TickOrientation.Vertical;

		/// <summary>
		/// Pixel insets from each edge. The High and Low setters accept only values below half the
		/// Height, and the Left and Right setters only values below half the Width.
		/// </summary>
		private int highMargin,lowMargin,rightMargin,leftMargin;
		/// <summary>
		/// Read only by DrawCenterTicks, where it pushes each pair of minor ticks outward so their
		/// inner ends line up with those of the major ticks.
		/// </summary>
		bool minorSplit = true;
		TickAlignment alignment;

		/// <summary>
		/// The two branches set different default colors, alignment, counts, size and labels, and
		/// each label array has one entry per major tick: six labels counting down from 5 for a
		/// count of 6, or five labels 1 to 5 for a count of 5.
		/// </summary>
		public TeltaNexTickMarker()
		{
			this.BackColor = Color.Transparent;
			this.TabStop = false;
			HelpLink = "Tick_Marker.htm";
			// ResizeRedraw repaints the whole control on resize. SupportsTransparentBackColor lets
			// the control keep the Transparent BackColor assigned above.
			SetStyle(ControlStyles.ResizeRedraw|ControlStyles.SupportsTransparentBackColor, true );

			if(CreatingControlOnCCPanel)
			{
				majorTickColor = Color.WhiteSmoke;
				minorTickColor = Color.WhiteSmoke;
				alignment = TickAlignment.Left;
				majorTickCount = 6;
				majorTickLength = 8;
				minorTickCount = 4;
				minorTickLength = 3;
				tickThickness = 1;
				this.Size = new Size(24,148);
				Font = new Font("Microsoft Sans Serif",7f);
				this.ForeColor = Color.WhiteSmoke;
				majorTickLabels = new string[]{"5","4","3","2","1","0"};
			}
			else
			{
				majorTickColor = Color.Black;
				minorTickColor = Color.Blue;
				alignment = TickAlignment.Center;
				majorTickCount = 5;
				majorTickLength = 10;
				minorTickCount = 3;
				minorTickLength = 5;
				tickThickness = 1;
				Size = new Size(24, 148);
				this.ForeColor = Color.Black;
				majorTickLabels = new string[]{"1","2","3","4","5"};
			}
		}

		/// <summary>
		/// Assigning null through the TickLabels setter stores a one-element array holding an empty
		/// string and calls InvalidateEx, so the field is not null after this runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(TickLabels!=null && TickLabels.Length>=1) 
			{
				TickLabels = null;
			}
			base.Dispose (disposing);
		}

		#region Hidden or ignored properties
		/// <summary>
		/// Always reports false, and the setter discards its value, so the TabStop = false
		/// assignment in the constructor does not touch the base property.
		/// </summary>
		[Browsable(false)]
		public new bool TabStop
		{ 
			get{return false;} set{} 
		}
		
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override double Version
		{
			get{return 1.0;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override string HappyClassName
		{
			get{ return "Tick Marker";}
		}
		#endregion

		#region Color
		/// <summary>
		/// Overridden only to attach designer metadata; the default of Transparent matches what the
		/// constructor assigns.
		/// </summary>
		[DisplayName("Background Color")]
		[Description("The background color for the Tick Marker.")]
		[DefaultValue(typeof(Color), "Transparent")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[PropertyOrder(200)]
		[Category("\t\t\t\t\tAppearance")]
		public override Color BackColor
		{
			get{return base.BackColor;}
			set{base.BackColor = value;}
		}
		#endregion

		#region Layout

		/// <summary>
		/// Overridden only to attach a default value and the TeltaNexCopyPasteProperty(false)
		/// marker; get and set both defer to the base.
		/// </summary>
		[DefaultValue(typeof(System.Drawing.Size), "30,130")]
		[TeltaNexCopyPasteProperty(false)]
		public override System.Drawing.Size ControlSize
		{
			get
			{
				return base.ControlSize;
			}
			set
			{
				base.ControlSize = value;
			}
		}

		[DisplayName("Orientation")]
		[Description("The orientation of the tick marker.")]
		[Category("Ticks")]
		public TickOrientation MarkerOrientation{
			get{return orientation;}
			// Every assignment swaps Width and Height, even when the value is unchanged. For
			// example, 24x148 becomes 148x24, and assigning the same orientation twice swaps the
			// control back.
			set{ 
				orientation = value;
				int temp = this.Width;
				this.Width = this.Height;
				this.Height = temp;
				InvalidateEx();
			}
		}

		[DisplayName("Display Ticks")]
		[Description("Whether or not to display ticks.")]
		[Category("Ticks")]
		public bool DisplayTicks{ get{ return displayTicks;} 
			set{ displayTicks = value;
				InvalidateEx();
			}
		}

		[DisplayName("Major Tick Count")]
		[Description("The number of major ticks.")]
		[Category("Ticks")]
		public int MajorTickCount { get{ return majorTickCount;}
			// Values above 200 are clamped. Zero or negative values are stored, and DrawFast then
			// draws nothing at all.
			set{  if(value>MAXIMUM_TICKS)
					value = MAXIMUM_TICKS;
				majorTickCount = value;
				InvalidateEx();
			}
		}

		[Description("The number of minor ticks.")]
		[DisplayName("Minor Tick Count")]
		[Category("Ticks")]
		public int MinorTickCount { get{ return minorTickCount;} 
			// Zero means no minor ticks. DrawFast splits each major gap into minorTickCount+1
			// parts, so a major interval of 30 with 3 minor ticks puts them at 7.5, 15 and 22.5.
			set{ if(value > MAXIMUM_TICKS)
					value = MAXIMUM_TICKS;
				minorTickCount = value;
				InvalidateEx();
			}
		}

		[Description("The color of major tick marks.")]
		[DisplayName("Major Tick Color")]
		[DefaultValue(typeof(Color), "Black")]
		[Category("Ticks")]
		public Color MajorTickColor { get{ return majorTickColor;} 
			set{ majorTickColor = value;
			InvalidateEx();
		}	}

		[Description("The color of minor tick marks.")]
		[DisplayName("Minor Tick Color")]
		[DefaultValue(typeof(Color), "Blue")]
		[Category("Ticks")]
		public Color MinorTickColor { get{ return minorTickColor;} 
			set{ 
				minorTickColor = value;
				InvalidateEx();
			}
		}

		[Description("The thickness of the tick marks (in pixels).")]
		[DisplayName("Tick Thickness")]
		[Category("Ticks")]
		public int TickThickness { get{ return tickThickness;} 
			// Accepted only in the range from 0 up to a quarter of the smaller side, exclusive;
			// other values are ignored without a repaint. On a 24x148 control the limit is 24/4 =
			// 6, so 0 to 5 is accepted.
			set{ int lesser = this.Height>this.Width ? this.Width : this.Height;
				if(value>=0 && value<(lesser/4)) 
				{	tickThickness = value;
					InvalidateEx();
				}
			}
		}
		[DisplayName("Major Tick Length")]
		[Description("The length of major tick marks.")]
		[Category("Ticks")]
		public int MajorTickLength { get{ return majorTickLength;} 
			set{ 
				// The range is 0 up to half the smaller side, exclusive (0 to 11 for a 24-wide
				// control). This setter repaints even when it rejects the value.
				int lesser = this.Height>this.Width ? this.Width : this.Height;
				if(value>=0 && value<(lesser/2)) 
				{
					majorTickLength = value;
				}
				InvalidateEx();
			}
		}

		[Description("The length of the minor tick marks.")]
		[DisplayName("Minor Tick Length")]
		[Category("Ticks")]
		public int MinorTickLength {
			get{ return minorTickLength;} 
			set{ 
				// Same range as MajorTickLength, but this setter repaints only when the value is
				// accepted.
				int lesser = this.Height>this.Width ? this.Width : this.Height;
				if(value>=0 && value<(lesser/2)) 
				{
					minorTickLength = value;
					InvalidateEx();
				}
			}
		}

		[Description("Vertical justification of the ticks.")]
		[DisplayName("Vertical Justification")]
		[TypeConverter(typeof(EnumDescConverter))]
		[Category("Ticks")]
		public TickAlignment Alignment { get{return alignment;} 
			set{ alignment = value;
				InvalidateEx();
			}
		}

		[Description("Whether or not to split minor ticks on a centered tick marker.")]
		[DisplayName("Minor Split")]
		[Category("Ticks")]
		public bool MinorSplit { 
			get{return minorSplit;} 
			set{minorSplit = value;
				InvalidateEx();
			}
		}
		#endregion

		#region Text
		/// <summary>
		/// The setter replaces null or an empty array with a single empty string. Code that
		/// measures labels or divides by their count then sees at least one element.
		/// </summary>
		[Description("The labels for the major tick marks.")]
		[DisplayName("Major Tick Labels")]
		[Editor(typeof(global::Utilities.MultiUserTextEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(StringArrayConverter))]
		[Category("Tick Labels")]
		public string[] TickLabels 
		{	
			get{return majorTickLabels;} 
			set{ majorTickLabels = value;
				if(majorTickLabels==null||majorTickLabels.Length<=0)
				{
					majorTickLabels = new string[]{""};
				}
				InvalidateEx();
			}
		}

		[DisplayName("Display Labels")]
		[Description("Whether or not to display labels.")]
		[Category("Tick Labels")]
		public bool DisplayLabels { get{ return displayLabels;} 
			set{ displayLabels = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// The label brush is built from this color on every paint.
		/// </summary>
		[Description("The color of the tick labels")]
		[DisplayName("Label Color")]
		[Category("Tick Labels")]
		public override Color ForeColor {get{return base.ForeColor;} 
			set{ base.ForeColor = value;
			}
		}

		/// <summary>
		/// Besides the label font, its FontHeight feeds the spacing and vertical offsets computed
		/// in DrawFast.
		/// </summary>
		[Description("The Font of the tick labels.")]
		[DisplayName("Label Font")]
		[TypeConverter(typeof(TeltaNexFontContverter))]
		[Editor(typeof(FontEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Tick Labels")]
		public override Font Font { get{return base.Font;}
			set{ base.Font = value;
			}
		}

		[DisplayName("Tick Label Offset")]
		[Description("Spacing between the tick marks and their labels.")]
		[Category("Tick Labels")]
		public int LabelOffset { get{return labelOffset;} 
			set{ labelOffset = value;
				InvalidateEx();
			}
		}
		#endregion

		#region Margins
		[Description("High Margin")]
		[DisplayName("High Margin")]
		[Category("Margins")]
		public int HighMargin{
			get{return highMargin;}
			set{
				// The limit is based on Height in both orientations; on a 148-high control,
				// margins from 0 to 73 are accepted.
				if(value>=0 && value<(this.Height/2))
				{
					highMargin = value;
					InvalidateEx();
				}
			}
		}

		[Description("Low Margin")]
		[DisplayName("Low Margin")]
		[Category("Margins")]
		public int LowMargin{
			get{return lowMargin;}
			set{
				if(value>=0 && value<(this.Height/2))
				{
					lowMargin = value;
					InvalidateEx();
				}
			}
		}

		[Description("Right Margin")]
		[DisplayName("Right Margin")]
		[Category("Margins")]
		public int RightMargin{
			get{return rightMargin;}
			set{
				// On a 24-wide control, only 0 to 11 is accepted.
				if(value>=0 && value<(this.Width/2))
				{
					rightMargin = value;
					InvalidateEx();
				}
			}
		}

		[Description("Left Margin")]
		[DisplayName("Left Margin")]
		[Category("Margins")]
		public int LeftMargin{
			get{return leftMargin;}	
			set{
				if(value>=0 && value<(this.Width/2))
				{
					leftMargin = value;
					InvalidateEx();
				}
			}
		}
		#endregion

		public override ArrayList HiddenProperties
		{
			get
			{
				// The list returned by the base getter is appended to and returned; this getter
				// does not copy it.
				ArrayList al = base.HiddenProperties;
				al.Add("AccessibleDescription");
				al.Add("AccessibleName");
				al.Add("AccessibleRole");
				al.Add("ToolTipText");
				al.Add("BackgroundImage");
				al.Add("BackgroundImageInfo");
				al.Add("BackgroundImageLayout");
				al.Add("TabStop");
				al.Add("TabIndex");
				al.Add("TabIndexUser");
				al.Add("TabStopUser");
				al.Add("Cursor");
				al.Add("RightToLeft");
				al.Add("AllowDrop");
				al.Add("Enabled");
				al.Add("ImeMode");
				al.Add("Visible");
				al.Add("Tag");
				al.Add("DataBindings");
				al.Add("CausesValidation");
				al.Add("Anchor");
				al.Add("Dock");
				al.Add("AutoScroll");
				al.Add("AutoScrollMargin");
				al.Add("AutoScrollMinSize");
				al.Add("OverrideAlert");
				return al;
			}
		}

		#region Underlying drawing methods
		/// <summary>
		/// Each call allocates a bitmap the size of the control, paints the background and then the
		/// ticks into it, and copies it unscaled to the origin of g. The Graphics is disposed
		/// before the bitmap it draws into. A zero Width or Height makes the Bitmap constructor
		/// throw.
		/// </summary>
		public override void Draw(Graphics g)
		{
			UndoExTransparentStyle();
			Bitmap b = new Bitmap(this.Width , this.Height,System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics dc = (Graphics.FromImage(b));
			DrawBackground(b,dc);
			DrawFast(dc);
			g.DrawImageUnscaled(b,0,0,Width,Height);
			dc.Dispose();
			b.Dispose();
		}

		/// <summary>
		/// In design mode the background is left to Draw, which has already painted it into the
		/// bitmap before calling this method.
		/// </summary>
		public void DrawFast(Graphics dc)
		{
			if(!DesignMode)
				DrawFastBackground(dc);
			float length,width,interval,minInterval;

			// The vertical span loses one FontHeight because ticks sit half a font height below
			// their label tops, which leaves half a label above the first tick and half below the
			// last. With Height 148, no margins and FontHeight 12, length is 136.
			length = this.ClientRectangle.Height - highMargin - lowMargin - this.FontHeight;
			width = this.ClientRectangle.Width - leftMargin - rightMargin  - GetLongestTickLabel(dc);
			float normalLength = orientation == TickOrientation.Vertical ? length : width;//The default length
			// Half the cross dimension, computed with integer division (24 gives 12, 25 also gives
			// 12). Only the centered layout uses it.
			float altCenter = orientation == TickOrientation.Vertical?this.ClientRectangle.Width/2 : this.ClientRectangle.Height/2;

			if(majorTickCount!=0)
			{
				// This gives interval = L/n + L/n² − FontHeight/n, where the last term uses
				// integer division. With L = 136, n = 5 and FontHeight 12: 27.2 + 5.44 − 2 =
				// 30.64. Tick i then sits at i·30.64 + 6, so the last tick is at 128.56.
				interval = normalLength / majorTickCount;
				interval = interval + interval / majorTickCount - this.FontHeight/majorTickCount;
			}
			else
			{
				interval = 0;
			}

			// Each major gap is split into minorTickCount+1 equal parts, so 30.64 with 3 minor
			// ticks gives 7.66.
			minInterval = interval / (minorTickCount+1);

			// The caller's smoothing mode is saved here and restored at the end, so anti-aliasing
			// is switched on only for the tick drawing.
			SmoothingMode temp = dc.SmoothingMode;
			dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// A major count of zero or less skips drawing entirely, including labels and minor
			// ticks.
			if(alignment == TickAlignment.Left)
			{
				if(majorTickCount > 0)
				DrawLeftTopTicks(dc,interval,minInterval);
			}
			else if(alignment == TickAlignment.Right)
			{
				if(majorTickCount > 0)
				DrawRightBottomTicks(dc,interval,minInterval);
			}
			else
			{
				if(majorTickCount > 0)
				DrawCenterTicks(dc,interval,minInterval,altCenter);
			}

			dc.SmoothingMode = temp;
		}

		private void DrawLeftTopTicks(Graphics dc, float majorTickInterval, float minorTickInterval)
		{
			PointF point1;
			PointF point2;
			PointF labelPoint;
			// In horizontal mode this average stays fixed and shifts every tick right by half of
			// it, so a tick sits under the middle of a typical label starting at i·interval +
			// leftMargin. In vertical mode the per-label width measured below only feeds the
			// horizontal branches, which are not taken.
			float width = AverageTickLabelWidth(dc);
			for(int i = 0;i<majorTickCount;i++)
			{
				if(majorTickLabels!= null && majorTickLabels.Length > i &&orientation == TickOrientation.Vertical)
					width = dc.MeasureString(majorTickLabels[i], this.Font).Width;
				// Vertically, the tick is placed FontHeight/2 below its label's top so it lines up
				// with the middle of the text. With interval 30.64, highMargin 0 and FontHeight
				// 12, label 1 starts at 30.64 and its tick is at 36.64.
				point1 = orientation == TickOrientation.Vertical ? new PointF(this.ClientRectangle.Left + leftMargin, i * majorTickInterval  + highMargin + this.FontHeight/2)
					: new PointF(i * majorTickInterval + leftMargin + width/2, this.ClientRectangle.Top + highMargin);
				point2 = orientation == TickOrientation.Vertical ? new PointF(this.ClientRectangle.Left + leftMargin + majorTickLength, i * majorTickInterval + highMargin + this.FontHeight / 2) 
					: new PointF(i * majorTickInterval + leftMargin + width / 2, this.ClientRectangle.Top + highMargin + majorTickLength);
				labelPoint = orientation == TickOrientation.Vertical ? new PointF(this.ClientRectangle.Left + leftMargin + majorTickLength + labelOffset, i * majorTickInterval + highMargin) :
					new PointF(i * majorTickInterval +leftMargin, this.ClientRectangle.Top + highMargin + majorTickLength + labelOffset);
				// With ticks hidden, the label moves back by majorTickLength + labelOffset so it
				// starts at the margin instead of leaving an empty gap.
				if(orientation == TickOrientation.Vertical)
					labelPoint.X = labelPoint.X-(displayTicks?0:majorTickLength + labelOffset);
				else
					labelPoint.Y = labelPoint.Y-(displayTicks?0:majorTickLength + labelOffset);
				
				if(displayTicks)
				{
					Pen p = new Pen(majorTickColor,tickThickness);
					dc.DrawLine(p,point1,point2);
				}
						
						
				if((majorTickLabels!=null)&&(majorTickLabels.Length>i)&&displayLabels)
				{
					SolidBrush b = new SolidBrush(ForeColor);
					dc.DrawString(majorTickLabels[i],this.Font,b,labelPoint);
				}
					

				if (minorTickCount > 0)
				{
					for (int z = 1; z < minorTickCount+1; z++)
					{
						// The i < majorTickCount−1 test draws minor ticks only in the gaps after
						// each major tick except the last, so nothing extends past the final major
						// tick. Positions are i·interval + z·minInterval for z from 1 to
						// minorTickCount.
						if(i < majorTickCount -1 && displayTicks)
						{
							PointF minorPoint1 =
								 orientation == TickOrientation.Vertical ? 
									new PointF(this.ClientRectangle.Left + leftMargin, minorTickInterval * z + (majorTickInterval * i + highMargin + this.FontHeight/2)) 
									: new PointF(minorTickInterval * z + (majorTickInterval * i + leftMargin + width/2), this.ClientRectangle.Top + highMargin);
							PointF minorPoint2 =
								orientation == TickOrientation.Vertical ? 
									new PointF(this.ClientRectangle.Left + leftMargin + minorTickLength, minorTickInterval * z + (majorTickInterval * i + highMargin + this.FontHeight/2)) 
									: new PointF(minorTickInterval * z + (majorTickInterval * i + leftMargin + width/2), this.ClientRectangle.Top + highMargin + minorTickLength);
							Pen j = new Pen(minorTickColor,tickThickness);
							dc.DrawLine(j, minorPoint1, minorPoint2);
						}
					}
				}
			}
		}


		/// <summary>
		/// Mirrors DrawLeftTopTicks: ticks grow inward from the right edge (vertical) or upward
		/// from the bottom edge (horizontal), and labels sit on the inner side.
		/// </summary>
		private void DrawRightBottomTicks(Graphics dc,float majorTickInterval, float minorTickInterval)
		{
			PointF point1;
			PointF point2;
			PointF labelPoint;
			float width = AverageTickLabelWidth(dc);
			for(int i = 0;i<majorTickCount;i++)
			{
				if(majorTickLabels!= null && majorTickLabels.Length > i &&orientation == TickOrientation.Vertical)
					width = dc.MeasureString(majorTickLabels[i], this.Font).Width;

				point1 = orientation == TickOrientation.Vertical ? new PointF(this.ClientRectangle.Right - rightMargin, i * majorTickInterval  + highMargin + this.FontHeight/2)
					: new PointF(i * majorTickInterval + leftMargin + width/2, this.ClientRectangle.Bottom - lowMargin);
				point2 = orientation == TickOrientation.Vertical ? new PointF(this.ClientRectangle.Right - rightMargin - majorTickLength, i * majorTickInterval + highMargin + this.FontHeight / 2) 
					: new PointF(i * majorTickInterval + leftMargin + width / 2, this.ClientRectangle.Bottom - lowMargin - majorTickLength);
				// Vertically, each label is moved left by its own measured width, so labels of
				// different widths all end the same distance from the tick. Horizontally, the
				// label top sits above the tick by one FontHeight plus the tick length and the
				// offset.
				labelPoint = orientation == TickOrientation.Vertical ? new PointF(this.ClientRectangle.Right - rightMargin - width  - majorTickLength - labelOffset, 
							i * majorTickInterval + highMargin) :
							new PointF(i * majorTickInterval +leftMargin, 
							this.ClientRectangle.Bottom - lowMargin - this.FontHeight - majorTickLength - labelOffset);
				// This mirrors the left case: with ticks hidden, the label moves right (or down) to sit
				// against the margin.
				if(orientation == TickOrientation.Vertical)
					labelPoint.X = labelPoint.X+(displayTicks?0:majorTickLength + labelOffset);
				else
					labelPoint.Y = labelPoint.Y+(displayTicks?0:majorTickLength + labelOffset);
				
				if(displayTicks)
				{
					Pen p = new Pen(majorTickColor,tickThickness);
					dc.DrawLine(p,point1,point2);
				}
						
						
				if((majorTickLabels!=null)&&(majorTickLabels.Length>i)&&displayLabels)
				{
					SolidBrush b = new SolidBrush(ForeColor);
					dc.DrawString(majorTickLabels[i],this.Font,b,labelPoint);
				}
					

				if (minorTickCount > 0)
				{
					for (int z = 1; z < minorTickCount+1; z++)
					{
						if(i < majorTickCount -1 && displayTicks)
						{
							PointF minorPoint1 =
								 orientation == TickOrientation.Vertical ? 
									new PointF(this.ClientRectangle.Right - rightMargin, minorTickInterval * z + (majorTickInterval * i + highMargin) + this.FontHeight/2) 
									: new PointF(minorTickInterval * z + (majorTickInterval * i + leftMargin) + width/2, this.ClientRectangle.Bottom - lowMargin);
							PointF minorPoint2 =
								 orientation == TickOrientation.Vertical ? 
									new PointF(this.ClientRectangle.Right - rightMargin - minorTickLength, minorTickInterval * z + (majorTickInterval * i + highMargin) + this.FontHeight/2) 
									: new PointF(minorTickInterval * z + (majorTickInterval * i + leftMargin) + width/2, this.ClientRectangle.Bottom - lowMargin - minorTickLength);
							Pen j = new Pen(minorTickColor,tickThickness);
							dc.DrawLine(j, minorPoint1, minorPoint2);
						}
					}
				}
			}
		}


		/// <summary>
		/// The label is centered on midPoint, shifted by leftMargin − rightMargin (vertical) or
		/// highMargin − lowMargin (horizontal). Each major tick is drawn as two half-length
		/// segments, one on each side of the label column, set apart from the center by longest/2 +
		/// labelOffset.
		/// </summary>
		private void DrawCenterTicks(Graphics dc, float majorTickInterval, float minorTickInterval, float midPoint)
		{
			float longest = 0;
			
			// Without labels, longest stays 0 and the segments start labelOffset from the center.
			// AverageTickLabelWidth is called only behind this null check.
			if(majorTickLabels!=null)
				longest = orientation == TickOrientation.Vertical ? GetLongestTickLabel(dc): AverageTickLabelWidth(dc);

			for(int i = 0; i<majorTickCount; i++)
			{
				SolidBrush brush = new SolidBrush(ForeColor);
				if((majorTickLabels!=null)&&(majorTickLabels.Length>i)&&displayLabels)
				{
					float tempLongest = dc.MeasureString(majorTickLabels[i], this.Font).Width;
					// Vertically, each label rectangle is as wide as that label and centered on
					// midPoint. Horizontally, the label starts at i·interval + leftMargin and is
					// centered across midPoint by half a FontHeight.
					RectangleF stringRect = orientation == TickOrientation.Vertical ?
						new RectangleF(midPoint + leftMargin - rightMargin - tempLongest/2, majorTickInterval * i + highMargin , tempLongest, this.FontHeight) :
						new RectangleF(majorTickInterval * i + leftMargin, midPoint + highMargin - lowMargin - this.FontHeight/2, tempLongest, this.FontHeight) ;
					dc.DrawString(majorTickLabels[i],this.Font,brush,stringRect);
				}

				if(displayTicks)
				{
					// Vertical example with midPoint 12, no margins, longest 10, labelOffset 4 and
					// majorTickLength 10: the left segment runs from x = 12−5−5−4 = −2 to 3, and
					// the right from 21 to 26.
					PointF point1 =
						orientation == TickOrientation.Vertical ?
						 new PointF(midPoint + leftMargin - rightMargin - majorTickLength / 2f - longest / 2 - labelOffset, majorTickInterval * i + highMargin + this.FontHeight/2) :
						 new PointF(majorTickInterval * i + leftMargin + longest / (float)2, midPoint + highMargin - lowMargin - majorTickLength / 2f - labelOffset - this.FontHeight/2) ;
					PointF point2 =
						orientation == TickOrientation.Vertical ? 
						 new PointF(midPoint + leftMargin - rightMargin - longest/2 - labelOffset, majorTickInterval* i + highMargin + this.FontHeight/2):
						 new PointF(majorTickInterval * i + leftMargin + longest / (float)2, midPoint + highMargin - lowMargin - labelOffset - this.FontHeight/2);
					PointF point3 = orientation == TickOrientation.Vertical ?
						 new PointF(midPoint + leftMargin - rightMargin + longest/2 + labelOffset, majorTickInterval * i + highMargin + this.FontHeight/2):
						 new PointF(majorTickInterval * i + leftMargin + longest / (float)2, midPoint + highMargin - lowMargin + labelOffset + this.FontHeight/2);	
					PointF point4 =  orientation == TickOrientation.Vertical ?
						 new PointF(midPoint + leftMargin - rightMargin + majorTickLength / 2f + longest/2 + labelOffset, majorTickInterval * (float)i + highMargin + this.FontHeight/2) :
						 new PointF(majorTickInterval * (float)i + leftMargin + longest / (float)2, midPoint + highMargin - lowMargin + majorTickLength / 2f + labelOffset + this.FontHeight/2);
					
					Pen p = new Pen(majorTickColor, tickThickness);
					dc.DrawLine(p, point1, point2);
					dc.DrawLine(p, point3, point4);
				}

				if(minorTickCount>0)
				{
					for(int z =1;z<minorTickCount+1;z++)
					{
						// Both coordinates are computed, but each orientation uses only one:
						// tempCalc for horizontal and tempCalcHeight for vertical.
						float tempCalc = minorTickInterval * z + (majorTickInterval * i + leftMargin + longest / (float)2);
						float tempCalcHeight = minorTickInterval*z+ (majorTickInterval * (float)i + (float)highMargin + this.FontHeight/2);
						if(i < majorTickCount -1 && displayTicks)
						{
							PointF minorPoint1 = 
								orientation == TickOrientation.Vertical ?
									 new PointF(midPoint + leftMargin - rightMargin - minorTickLength / 2f - labelOffset, tempCalcHeight ) :
									 new PointF(tempCalc,midPoint + highMargin - lowMargin - minorTickLength/2f - labelOffset) ;
							PointF minorPoint2 = 
								 orientation == TickOrientation.Vertical ?
									new PointF(midPoint + leftMargin - rightMargin - labelOffset, tempCalcHeight) :
									new PointF(tempCalc, midPoint + highMargin - lowMargin - labelOffset);
							PointF minorPoint3 =
								orientation == TickOrientation.Vertical ?
									 new PointF(midPoint + leftMargin - rightMargin + labelOffset, tempCalcHeight)  :
									 new PointF(tempCalc, midPoint + highMargin - lowMargin + labelOffset);
							PointF minorPoint4 =
								orientation == TickOrientation.Vertical ?
									 new PointF(midPoint + leftMargin - rightMargin + minorTickLength / 2f + labelOffset, tempCalcHeight):
									 new PointF(tempCalc, midPoint + highMargin - lowMargin + minorTickLength/2f + labelOffset);
							
							// Without the split, minor pairs sit only labelOffset from the center
							// and can overlap the labels. The split adds longest/2 (vertical) or
							// FontHeight/2 (horizontal), so their inner ends match those of the
							// major segments.
							if(minorSplit)
							{
								if(orientation == TickOrientation.Vertical)
								{
									float offset = longest/2;
									minorPoint1.X -= offset;
									minorPoint2.X -= offset;
									minorPoint3.X += offset;
									minorPoint4.X += offset;
								}
								else
								{
									float offset =  this.FontHeight/2;
									minorPoint1.Y -= offset;
									minorPoint2.Y -= offset;
									minorPoint3.Y += offset;
									minorPoint4.Y += offset;
								}
							}
							

							Pen h = new Pen(minorTickColor, tickThickness);

							dc.DrawLine(h, minorPoint1, minorPoint2);
							dc.DrawLine(h, minorPoint3, minorPoint4);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the widest measured label, or 0 when the array is null or empty. Labels beyond
		/// majorTickCount also count, which narrows the space DrawFast computes for horizontal
		/// layouts.
		/// </summary>
		private float GetLongestTickLabel(Graphics dc)
		{
			float longest = 0;
			float length = 0;
			if(majorTickLabels!=null)
			{
				if(majorTickLabels.Length>0)
				{
					for(int z=0;z<majorTickLabels.Length;z++)
					{
						length = dc.MeasureString(majorTickLabels[z], this.Font).Width;
						if(length > longest)
						{
							longest = length;
						}
					}
				}
			}
			return longest;
		}

		/// <summary>
		/// Requires majorTickLabels to be non-null, because the return statement divides by its
		/// Length even though the loop is guarded.
		/// </summary>
		private float AverageTickLabelWidth(Graphics dc)
		{
			float total = 0;
			if(majorTickLabels != null)
			{
				if(majorTickLabels.Length > 0)
				{
					for(int z=0;z<majorTickLabels.Length;z++)
					{
						total += dc.MeasureString(majorTickLabels[z], this.Font).Width;
					}
				}
			}

			return total / majorTickLabels.Length;
		}
		#endregion

		#region I/O Methods

		/// <summary>
		/// Writes a ComplexProperties element tagged TeltaNexTickMarker, holding a TickLabels
		/// element with a Length attribute and one Label child per entry, and then lets the base
		/// class write its own data. Requires majorTickLabels to be non-null.
		/// </summary>
		public override void WriteComplexProperties(XmlTextWriter w)
		{
			w.WriteStartElement("ComplexProperties");
			w.WriteAttributeString("Tag","TeltaNexTickMarker");

			w.WriteStartElement("TickLabels");
			// The count is written first so the reader can size the array before any Label element
			// arrives.
			w.WriteAttributeString("Length",majorTickLabels.Length.ToString());
			foreach(string s in majorTickLabels)
			{
				w.WriteElementString("Label",s);
			}
			w.WriteEndElement();

			w.WriteEndElement();

			base.WriteComplexProperties(w);
		}
		
		/// <summary>
		/// Handles only its own tag and passes any other tag to the base. It reads nodes until the
		/// TickLabels end tag, counting Label start tags and storing each text node at the current
		/// index.
		/// </summary>
		public override void ReadComplexProperties(XmlTextReader r, string tag)
		{
			if(tag == "TeltaNexTickMarker")
			{
				int tickLabelsCount = 0;
				int labelPosition = -1;
				while(r.Read())
				{
					if(r.NodeType == XmlNodeType.Element)
					{
						switch (r.Name)
						{
							case "TickLabels":
							// Allocating here replaces the existing labels. Length must be at
							// least the number of Label elements that carry text.
							tickLabelsCount = int.Parse(r.GetAttribute("Length"));
							majorTickLabels = new string[tickLabelsCount];
								break;
							case "Label":
							labelPosition++;
								break;
						}
					}
					else if(r.NodeType == XmlNodeType.Text)
					{
						// A Label with no text node leaves its slot null, since new string arrays
						// start filled with nulls.
						majorTickLabels[labelPosition] = r.Value;
					}
					else if(r.NodeType == XmlNodeType.EndElement)
					{
						if(r.Name == "TickLabels")
							break;
					}
				}
				// Advances one more node past the TickLabels end tag before handing control back
				// to the caller.
				r.Read();
			}
			else
				base.ReadComplexProperties(r, tag);
		}

		/// <summary>
		/// The base writes its entries first. Hashtable.Add throws if a key already exists, so none
		/// of these names may already be used by the base. Labels are saved separately in
		/// WriteComplexProperties.
		/// </summary>
		public override void WriteProperties(Hashtable h)
		{
			base.WriteProperties (h);
			h.Add("MajorTickCount", majorTickCount.ToString());
			h.Add("MinorTickCount", minorTickCount.ToString());
			h.Add("MajorTickColor", Safe.FromColor(majorTickColor));
			h.Add("MinorTickColor", Safe.FromColor(minorTickColor));
			h.Add("TickThickness", tickThickness.ToString());
			h.Add("MinorTickLength", minorTickLength.ToString());
			h.Add("MajorTickLength", majorTickLength.ToString());
			h.Add("MinorSplit", minorSplit.ToString());
			h.Add("HighMargin", highMargin.ToString());
			h.Add("LowMargin", lowMargin.ToString());
			h.Add("RightMargin", rightMargin.ToString());
			h.Add("LeftMargin", leftMargin.ToString());
			h.Add("LabelOffset", labelOffset.ToString());
			h.Add("Orientation", orientation.ToString());
			h.Add("Alignment", alignment.ToString());
			h.Add("DisplayTicks", displayTicks.ToString());
			h.Add("DisplayLabels", displayLabels.ToString());
		}
		
		
		/// <summary>
		/// Fields are assigned directly, which bypasses the setters' clamping, range checks and
		/// repaint. In particular, a stored orientation does not swap Width and Height the way the
		/// MarkerOrientation setter does.
		/// </summary>
		public override void ReadProperties(Hashtable h)
		{
			base.ReadProperties (h);
			majorTickCount = Safe.ToInt(h["MajorTickCount"]);
			minorTickCount = Safe.ToInt(h["MinorTickCount"]);
			majorTickColor = Safe.ToColor(h["MajorTickColor"]);
			minorTickColor = Safe.ToColor(h["MinorTickColor"]);
			tickThickness = Safe.ToInt(h["TickThickness"]);
			minorTickLength = Safe.ToInt(h["MinorTickLength"]);
			majorTickLength = Safe.ToInt(h["MajorTickLength"]);
			minorSplit = Safe.ToBool(h["MinorSplit"]);
			highMargin = Safe.ToInt(h["HighMargin"]);
			lowMargin = Safe.ToInt(h["LowMargin"]);
			rightMargin = Safe.ToInt(h["RightMargin"]);
			leftMargin = Safe.ToInt(h["LeftMargin"]);
			labelOffset = Safe.ToInt(h["LabelOffset"]);
			// Orientation is read with an explicit fallback of Vertical; Alignment is read without
			// one.
			orientation = (TickOrientation)Safe.ToEnum(typeof(TickOrientation),h["Orientation"],TickOrientation.Vertical);
			alignment = (TickAlignment)Safe.ToEnum(typeof(TickAlignment),h["Alignment"]);
			displayTicks = Safe.ToBool(h["DisplayTicks"]);
			displayLabels = Safe.ToBool(h["DisplayLabels"]);
		}
		#endregion
	}
}
