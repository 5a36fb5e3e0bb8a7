/*
 * Shows a list of discrete items as a column or a row of radio buttons, one per entry in
 * m_useList, and links the checked button to the control's string value SVString. RefreshCtrlList
 * splits the area inside the margins into equal slots and rebuilds the item rectangles and button
 * states. It then re-checks the button that matches SVString; it runs on construction, resize,
 * read-back and most layout property changes. Draw paints off-screen through DrawFast, which reads
 * those index-aligned arrays, and a left click hit-tests the same rectangles and writes the
 * clicked item's value back to SVString. WriteProperties and ReadProperties persist the layout
 * settings through a hashtable.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Globalization;
using System.Reflection;

using Utilities;

#endregion Using Directives

namespace TELTANEX.VALRIBEX.Controls
{
	#region TeltaNexRadBtns

	[ToolboxOrder(40)]
	[System.Drawing.ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.RadBtns.bmp")]
	[System.ComponentModel.Designer(typeof(TeltaNexBaseDesigner))]
	[ToolboxName("Button - Radio")]
	[TeltaNexControlAttribute]
	public class TeltaNexRadBtns : TeltaNexDiscreteControl, IDrawFastControl
	{
		/// <summary>
		/// One slot rectangle per list item, index-aligned with m_useList and m_state; only
		/// RefreshCtrlList builds it, so both arrays must be rebuilt whenever the list changes or
		/// DrawFast and OnMouseClick index past their ends.
		/// </summary>
		Rectangle[] m_itemRects;
		/// <summary>
		/// Checked or Normal per item; a freshly allocated array is all Normal because Normal is
		/// the zero value of ButtonState.
		/// </summary>
		ButtonState[] m_state;
		/// <summary>
		/// -1 means nothing selected; both SelectButton overloads write it.
		/// </summary>
		int m_selectedIndex = -1;

		#region Constructor, Destructor
		public TeltaNexRadBtns() : base()
		{
			// SupportsTransparentBackColor must be on before BackColor is set to Transparent
			// below, or WinForms rejects that colour; ResizeRedraw repaints on every size change.
			SetStyle(
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor,
				true
			); 

			_controlType = TELTANEX.VALRIBEX.Controls.eControlCompatibility.Numeric | TELTANEX.VALRIBEX.Controls.eControlCompatibility.Text;
			_SupportedMorphTypes = new Type[] { typeof(TeltaNexListBox), typeof(TeltaNexComboBox) };

			Size = new System.Drawing.Size(100, 60);
			BackColor = System.Drawing.Color.Transparent;

			// Change the appearance.
			if (TELTANEX.VALRIBEX.Controls.TeltaNexControl.CreatingControlOnCCPanel)
			{
				// On that panel the border is Adjust and the text WhiteSmoke; otherwise the border
				// is SunkenOuter and ForeColor stays inherited, and both branches use the same
				// 8-point font.
				m_BorderStyle = System.Windows.Forms.Border3DStyle.Adjust;
				ForeColor = System.Drawing.Color.WhiteSmoke;
				Font = new System.Drawing.Font( "Microsoft Sans Serif", 8);
			}
			else
			{
				m_BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
				Font = new System.Drawing.Font( "Microsoft Sans Serif", 8);
			}

			// Set up the default list.
			m_userList = m_useList = m_emptyList;
			// Sizes m_itemRects and m_state from the default list, giving zero-length arrays when
			// it is empty, so painting never meets null arrays.
			RefreshCtrlList();

			HelpLink = "Button_-_Radio.htm";
		}
		#endregion Constructor, Destructor

		#region Overhead Functions

		#region Properties

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override double Version
		{
			get { return 1.1; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string HappyClassName
		{
            get { return "Button - Radio"; }
		}

		/// <summary>
		/// Hidden from the grid and from designer serialization; after a rebuild the checked button
		/// comes from SVString, not from this value.
		/// </summary>
		[Category("\t\t\t\tList Box")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), PropertyOrder(100), DisplayName("Selected Index"), Description("Selected Index"), Browsable(false), DefaultValue(-1)]
		public override int SelectedIndex
		{
			get {	return m_selectedIndex;	}
			set 
			{
				// SelectButton(int) does no range check: -1 or any index past the end leaves every
				// button Normal while m_selectedIndex keeps the given number.
				m_selectedIndex = value;
				SelectButton(m_selectedIndex);
				// The pick is written as the combo box writes it; a value read from the device is not.
				SelectChanged(null, null);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override int CtrlItemCount {	get { return m_itemRects == null	? 0 : m_itemRects.Length; } }

		[Category("\t\t\t\t\tAppearance")]
		[PropertyOrder(125)]
		[DefaultValue(typeof(Color), "Black")]
		[Description("The color of the text.")]
		[DisplayName("Text Color")]
		public override System.Drawing.Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
                base.ForeColor = value;
				RefreshCtrlList();
				InvalidateEx();
			}
		}

		[Category("\t\t\t\t\tAppearance")]
		[PropertyOrder(150)]
		[DefaultValue(typeof(Color), "Transparent")]
		[DisplayName("Background Color")]
		[Description("The background color for the Radio Buttons.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override System.Drawing.Color BackColor
		{
            get { return base.BackColor; }
			set
			{
				base.BackColor = value;
			}
		}

		/// <summary>
		/// Exposes the inherited Font under its own grid entry, since "Font" is listed in
		/// HiddenProperties; only a repaint follows, because slot sizes do not depend on the text.
		/// </summary>
		[Category("\t\t\t\t\tAppearance"), PropertyOrder(200)]
		[DefaultValue(typeof(Font), "Microsoft Sans Serif")]
		[DisplayName("Font")]
		[Description("The text font.")]
		[Editor(typeof(System.Drawing.Design.FontEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(TeltaNexFontContverter))]
		public Font ButtonFont 
		{
			get {
				return Font;
			}
			
			set
			{
                Font = value;
				InvalidateEx();
			}
		}

		[TeltaNexCopyPasteProperty(false)]
		[DefaultValue(typeof(Size), "100,60")]
		public override System.Drawing.Size ControlSize
		{
			get { return base.ControlSize; }
			set { base.ControlSize = value; }
		}
		#endregion Properties


		#region Designer Interface

		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   Alignment
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[PropertyOrder(400), DisplayName("Alignment")]
		[Description("The alignment of the radio buttons.")]
		[TypeConverter(typeof(EnumDescConverter))]
		public RadBtnAlignment Alignment
		{
			get { return m_Alignment; }
			set 
			{
				m_Alignment = value;
				RefreshCtrlList();
			}
		}
		RadBtnAlignment m_Alignment = RadBtnAlignment.VERTICAL;

		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   NubDiameter
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[PropertyOrder(405), DisplayName("Diameter")]
		[Description("The diameter of the radio button affordance.")]
		public int NubDiameter
		{
			get { return m_NubDiameter; }
			set 
			{ 
				// Accepts only diameters from 3 up to one less than both Height and Width and
				// ignores anything else; on a 100x60 control 59 is kept and 60 is dropped.
				if (value > 2 && value < Height && value < Width)
				{
					m_NubDiameter = value;
					RefreshCtrlList();
				}
			}
		}
		int m_NubDiameter = 12;
	
		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   NubStyle
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[PropertyOrder(410), DisplayName("Style")]
		[Description("The style to paint the radio button affordance in.")]
		[TypeConverter(typeof(EnumDescConverter))]
		public RadBtnNubStyle NubStyle
		{
			get { return m_NubStyle; }
			set 
			{
				// Style changes only the picture, not the layout, so a repaint is enough.
				m_NubStyle = value;
				InvalidateEx();
			}
		}
	
		/// <summary>
		/// Stores the current image to be drawn as a radio button.
		/// </summary>
		static public Image nubImageBlue = null;
		/// <summary>
		/// Like nubImageBlue, these images are static, so one loaded bitmap serves every instance;
		/// each stays null until GetNubImage first asks for its style.
		/// </summary>
		static public Image nubImageRed = null;
		static public Image nubImageGreen = null;
		static public Image nubImageYellow = null;
		static public Image nubImagePurple = null;
		static public Image nubImageOrange = null;
		static public Image nubImageUnchecked = null;

		/// <summary>
		/// Gets the nub style image.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <returns>the assocaited image.</returns>
		public Image GetNubImage(RadBtnNubStyle style)
		{
			// Loads the bitmap for a style from the assembly's embedded resources on first request
			// and caches it in the matching static field; a style not listed in the switch returns
			// null.
			Image img = null;

			switch (style)
			{
				case RadBtnNubStyle.NORMAL: 
					if (nubImageUnchecked == null)
					{
						// The resource name must match the embedded file's full manifest name; if
						// it does not, the stream is null and the Bitmap constructor throws.
						nubImageUnchecked = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.RadioNormal.png"));
					}
					img = nubImageUnchecked;
					break;

				case RadBtnNubStyle.FANCY_BLUE: 
					if (nubImageBlue == null)
					{
						nubImageBlue = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.RadioBlue.png"));
					}
					img = nubImageBlue;
					break;

				case RadBtnNubStyle.FANCY_RED: 
					if (nubImageRed == null)
					{
						nubImageRed = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.RadioRed.png"));
					}
					img = nubImageRed;
					break;

				case RadBtnNubStyle.FANCY_GREEN: 
					if (nubImageGreen == null)
					{
						nubImageGreen = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.RadioGreen.png"));
					}
					img = nubImageGreen;
					break;

				case RadBtnNubStyle.FANCY_YELLOW: 
					if (nubImageYellow == null)
					{
						nubImageYellow = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.RadioYellow.png"));
					}
					img = nubImageYellow;
					break;

				case RadBtnNubStyle.FANCY_PURPLE: 
					if (nubImagePurple == null)
					{
						nubImagePurple = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.RadioPurple.png"));
					}
					img = nubImagePurple;
					break;

				case RadBtnNubStyle.FANCY_ORANGE: 
					if (nubImageOrange == null)
					{
						nubImageOrange = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.RadioOrange.png"));
					}
					img = nubImageOrange;
					break;
			}

			return img;
	
		}

		RadBtnNubStyle m_NubStyle = RadBtnNubStyle.NORMAL;

		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   Border3DStyle
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[DefaultValue(typeof(Border3DStyle), "SunkenOuter")]
		[PropertyOrder(420), DisplayName("Border Style")]
		[Description("The border style.")]
		public Border3DStyle Border3DStyle
		{
			get { return m_BorderStyle; }
			set 
			{
				m_BorderStyle = value;
				InvalidateEx();
			}
		}
		Border3DStyle m_BorderStyle;

		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   TopMargin
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[PropertyOrder(430), DisplayName("Top Margin")]
		[Description("The amount of space, in pixels, at the top of the control where a label may be placed.")]
		[DefaultValue(0)]
		public int TopMargin
		{
			get { return m_TopMargin; }
			set 
			{
				if (value >= 0) 
				{
					m_TopMargin = value;
					RefreshCtrlList();
				}
			}
		}
		int m_TopMargin = 0;

		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   BottomMargin
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[PropertyOrder(440), DisplayName("Bottom Margin")]
		[Description("The amount of space, in pixels, at the bottom of the control where a label may be placed.")]
		[DefaultValue(0)]
		public int BottomMargin
		{
			get { return m_BottomMargin; }
			set 
			{
				if (value >= 0) 
				{
					m_BottomMargin = value;
					RefreshCtrlList();
				}
			}
		}
		int m_BottomMargin = 0;

		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   LeftMargin
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[PropertyOrder(450), DisplayName("Left Margin")]
		[Description("The amount of space, in pixels, at the left of the control where a label may be placed.")]
		[DefaultValue(0)]
		public int LeftMargin
		{
			get { return m_LeftMargin; }
			set 
			{
				if (value >= 0) 
				{
					m_LeftMargin = value;
					RefreshCtrlList();
				}
			}
		}
		int m_LeftMargin = 0;

		/*==*===*====*=====*======*===========*===============*===================*=======================*
		 *   RightMargin
		 *==*===*====*=====*======*===========*===============*===================*=======================*/ 
		[Category("Buttons")]
		[PropertyOrder(460), DisplayName("Right Margin")]
		[Description("The amount of space, in pixels, at the right of the control where a label may be placed.")]
		[DefaultValue(0)]
		public int RightMargin
		{
			get { return m_RightMargin; }
			set 
			{
				if (value >= 0) 
				{
					m_RightMargin = value;
					RefreshCtrlList();
				}
			}
		}
		int m_RightMargin = 0;
		#endregion Designer Interface



		/// <summary>
		/// With Width 100, Height 60, zero margins and three vertical items: height = 54, spacing =
		/// 18, width = 94. The slots are (3,3,94,18), (3,21,94,18) and (3,39,94,18), so the
		/// subtracted 6 is a 3-pixel inset on each side.
		/// </summary>
		protected override void RefreshCtrlList()
		{
			// Update the viewable area based on the new dimensions and margins
			double width = Width - m_LeftMargin - m_RightMargin - 6;
			double height = Height - m_TopMargin - m_BottomMargin - 6;
			double spacing = 0;
			int listCount = 0;

			// A null or empty list leaves listCount at 0, which avoids dividing by zero and yields
			// empty arrays.
			if (m_useList != null && m_useList.Length > 0)
			{
				listCount = m_useList.Length;
				if (Alignment == RadBtnAlignment.VERTICAL) spacing = height/listCount;
				else spacing = width/listCount;
			}
					
			m_itemRects = new Rectangle[listCount];
			m_state = new ButtonState[listCount];
            
            int psnX = m_LeftMargin + 3;
            int psnY = m_TopMargin + 3;
			for (int i = 0; i < listCount; i++)
			{
				if (Alignment == RadBtnAlignment.VERTICAL)
				{
					m_itemRects[i] = new Rectangle (psnX, psnY, (int)width, (int)spacing);
					// Each start is recomputed from i+1 times spacing instead of adding a
					// truncated size, so fractions do not pile up: 50/3 gives slots starting at 3,
					// 19 and 36.
					psnY = (int)(m_TopMargin + 3 + spacing * (i + 1));
				}
				else 
				{
                    m_itemRects[i] = new Rectangle(psnX, psnY, (int)spacing, (int)height);
                    psnX = (int)(m_LeftMargin + 3 + spacing * (i + 1));
				}
			}

			// The new m_state array is all Normal, so the button matching the current value has to
			// be checked again here.
			SelectButton(SVString);

			InvalidateEx();
		}

		/// <summary>
		/// Composes background, buttons and highlight in that order on a 32bpp premultiplied-alpha
		/// bitmap, then copies it unscaled to the target; the bitmap and its Graphics are disposed
		/// after each paint.
		/// </summary>
		public override void Draw(Graphics gr)
		{
			UndoExTransparentStyle();

			Bitmap retImage = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

			Graphics dc = Graphics.FromImage(retImage);

			DrawBackground(retImage, dc);
			DrawFast(dc);
			DrawHighlightImage(dc, retImage, ClientRectangle);
			
			gr.DrawImageUnscaled(retImage, 0, 0, Width, Height);
			dc.Dispose();
			retImage.Dispose();
		}

		/// <summary>
		/// Loops over m_useList.Length but indexes m_itemRects and m_state, so it relies on
		/// RefreshCtrlList having run since the list was last replaced.
		/// </summary>
		public void DrawFast(Graphics dc)
		{
			// Draw background
			if (!DesignMode)
			{
				// In design mode no background is painted here; at run time hovering paints a
				// highlighted background with a factor of 0.05.
				if (MouseHovering) DrawFastBackgroundHighlighted(dc, 0.05f);
				else DrawFastBackground(dc);
			}

			// Draw if graphics are enabled
			bool isGreyed = (Greyed || !Enabled);
			if (IsReadable)
			{
				// Greyed or disabled controls draw the text in a colour passed through greyMatrix.
				Color textColor = isGreyed ? AdjustColor(ForeColor, greyMatrix) : ForeColor;
				SolidBrush textBrush = new SolidBrush(textColor);

				// Centres the nub vertically in its slot: diameter 12 gives rad 6, and a slot at Y
				// 21 with height 18 gives midHeight 30 and a nub at (3,24,12,12).
				int rad = m_NubDiameter/2;
				for (int i = 0; i < m_useList.Length; i++)
				{
					Rectangle r = m_itemRects[i];
					int midHeight = r.Y + r.Height/2 ;

					Rectangle rectNub = new Rectangle(r.X, midHeight - rad, m_NubDiameter, m_NubDiameter);

					// NORMAL uses the system radio glyph and shows Inactive when greyed, whatever
					// the checked state; the image styles draw the plain image for unchecked items
					// and the coloured one for checked items, and ignore greying.
					if (m_NubStyle == RadBtnNubStyle.NORMAL)
					{
						if (!isGreyed) ControlPaint.DrawRadioButton(dc, rectNub, m_state[i]);
						else ControlPaint.DrawRadioButton(dc, rectNub, ButtonState.Inactive);
					}
					else
					{
						if (m_state[i] == ButtonState.Normal)
						{
							dc.DrawImage(GetNubImage(RadBtnNubStyle.NORMAL), rectNub);
						}
						else
						{
							dc.DrawImage(GetNubImage(m_NubStyle), rectNub);
						}
					}
					string str = m_useList[i].Label;
					SizeF size = MeasureString(dc, str, this.Font);
					// The label starts 3 pixels right of the nub and is centred on the same
					// midHeight as the nub.
					dc.DrawString(str, this.Font, textBrush, r.X + m_NubDiameter + 3 ,  midHeight - size.Height/2);
				}

				textBrush.Dispose();
			}

			// Only Greyed flattens the border; a control that is just disabled keeps its chosen
			// border style.
			if (Greyed) ControlPaint.DrawBorder3D(dc, ClientRectangle, Border3DStyle.Flat);
			else ControlPaint.DrawBorder3D(dc, ClientRectangle, m_BorderStyle);

			if (!OverrideAlert)
			{
				// The alert icon sits 2 pixels in from the top-right corner: the normal icon when
				// attached, the red one when detached, and none in any other mode.
				if (_controlAttachMode == TELTANEX.VALRIBEX.Controls.ControlAttachMode.Attached) dc.DrawImage(AlertIcon, Width - AlertIcon.Width - 2, 2);
				else if (_controlAttachMode == TELTANEX.VALRIBEX.Controls.ControlAttachMode.Detached) dc.DrawImage(AlertIconRed, Width - AlertIconRed.Width - 2, 2);
			}

			if (MixedState)
				dc.DrawImage(AlertIconMixed, Width - AlertIcon.Width - 4, 4, AlertIconMixed.Width, AlertIconMixed.Height);
		}

		#region Mouse handlers
		/// <summary>
		/// The whole slot is clickable, not just the nub and label; the tests are strict, so a
		/// click exactly on a slot edge or in the 3-pixel inset hits nothing, and the first
		/// matching slot wins.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick (e);

			if (e.Button == MouseButtons.Left && m_itemRects != null)
			{
				for(int i = 0; i < m_itemRects.Length; i++)
				{
					Rectangle r = (Rectangle)m_itemRects[i];

					if (e.Y> r.Y && e.Y < r.Y  + r.Height && e.X > r.X && e.X < (r.X + r.Width))
					{
						SelectButton(i);
						// Checks the button first, then writes the item's value as the control's
						// value.
						SVString = m_useList[i].Value;
						InvalidateEx();
						break;
					}
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// ResizeRedraw only repaints; the slots still have to be recomputed for the new size.
			RefreshCtrlList();
		}
		#endregion Mouse handlers


		#region Button Select Operations

		/// <summary>
		/// Matches ignoring case with the current culture. If nothing matches, every button turns
		/// Normal and m_selectedIndex keeps its old value. If several values match, each is checked
		/// and m_selectedIndex ends on the last of them.
		/// </summary>
		protected void SelectButton(string valStr)
		{
			if (m_useList != null && m_state != null)
			{
				for(int i = 0; i < m_useList.Length; i++)
				{
					if (string.Compare(valStr, m_useList[i].Value, true) == 0)
					{
						m_selectedIndex = i;
						m_state[i] = ButtonState.Checked;
					}
					else m_state[i] = ButtonState.Normal;
				}
			}
			InvalidateEx();
		}

		/// <summary>
		/// Checks only idx and clears every other button.
		/// </summary>
		protected void SelectButton(int idx)
		{
			m_selectedIndex = idx;
			if (m_state != null)
			{
				for(int i = 0; i < m_state.Length; i++)
					m_state[i] = i == idx ? ButtonState.Checked : ButtonState.Normal;
			}
			InvalidateEx();
		}
		#endregion Button Select Operations

		#region Hidden Operations

		/// <summary>
		/// Adds to the base list the properties this control keeps out of the grid, including Font,
		/// which is shown as ButtonFont instead.
		/// </summary>
		public override ArrayList HiddenProperties
		{
			get 
			{
				ArrayList arrList = base.HiddenProperties;
				arrList.Add("AccessibleDescription");
				arrList.Add("AccessibleName");
                arrList.Add("AccessibleRole");
                arrList.Add("RightToLeft");
                arrList.Add("AllowDrop");
				arrList.Add("ContextMenu");
                arrList.Add("Enabled");
                arrList.Add("ImeMode");
				arrList.Add("Locked");
				arrList.Add("CausesValidation");
				arrList.Add("Modifiers");
				arrList.Add("AutoScroll");
				arrList.Add("AutoScrollMargin");
				arrList.Add("AutoScrollMinSize");
				arrList.Add("Font");
				arrList.Add("Cursor");
				arrList.Add("Visible");
				arrList.Add("DynamicProperties");
                arrList.Add("Tag");
                arrList.Add("DataBindings");
				arrList.Add("Anchor");
				arrList.Add("Dock");
				arrList.Add("DockPadding");
				arrList.Add("BackgroundImageInfo");
                arrList.Add("BackgroundImage");

				return arrList;
			}
		}

		/// <summary>
		/// At the factory level only the two background-image properties are added to the base
		/// list.
		/// </summary>
		public override ArrayList FactoryHiddenProperties
		{
			get 
			{
				ArrayList arrList = base.FactoryHiddenProperties;
                arrList.Add("BackgroundImage");
                arrList.Add("BackgroundImageInfo");

				return arrList;
			}
		}

		#endregion Hidden Operations


		#region Serialize Operations

		/// <summary>
		/// Hashtable.Add throws on a repeated key, so none of these keys may already be written by
		/// the base class. Enums are stored by name, integers with ToString, and the font as a
		/// culture-invariant FontConverter string.
		/// </summary>
		public override void WriteProperties(Hashtable h)
		{
			base.WriteProperties(h);
			h.Add("Alignment", m_Alignment.ToString());
			h.Add("BorderStyle", m_BorderStyle.ToString());
			h.Add("TopMargin", m_TopMargin.ToString());
			h.Add("BottomMargin", m_BottomMargin.ToString());
			h.Add("LeftMargin", m_LeftMargin.ToString());
			h.Add("RightMargin", m_RightMargin.ToString());
			h.Add("Font", (new System.Drawing.FontConverter()).ConvertToInvariantString(Font));
			h.Add("NubDiameter", m_NubDiameter.ToString());
			h.Add("NubStyle", m_NubStyle.ToString());
			h.Add("Version", Version.ToString());
		}

		/// <summary>
		/// Each read passes the current field value as its fallback. The fields are set directly,
		/// so the range checks in the NubDiameter and margin setters are skipped, and the layout is
		/// rebuilt once at the end instead of after every field.
		/// </summary>
		public override void ReadProperties(Hashtable h)
		{
			base.ReadProperties(h);
			m_Alignment = (RadBtnAlignment)Safe.ToEnum(typeof(RadBtnAlignment), h["Alignment"], m_Alignment);
			m_BorderStyle = (Border3DStyle)Safe.ToEnum(typeof(Border3DStyle), h["BorderStyle"], m_BorderStyle);
			m_TopMargin = Safe.ToInt(h["TopMargin"], m_TopMargin);
			m_BottomMargin = Safe.ToInt(h["BottomMargin"], m_BottomMargin);
			m_LeftMargin = Safe.ToInt(h["LeftMargin"], m_LeftMargin);
			m_RightMargin = Safe.ToInt(h["RightMargin"], m_RightMargin);
			Font = Safe.ToFont(h["Font"], Font);
			m_NubDiameter = Safe.ToInt(h["NubDiameter"], m_NubDiameter);
			m_NubStyle = (RadBtnNubStyle)Safe.ToEnum(typeof(RadBtnNubStyle), h["NubStyle"], m_NubStyle);

			RefreshCtrlList();
		}

		#endregion Serialize Operations

		#region Transmorgification Functions

		public override void MorphMe(TeltaNexControl srcCtrl)
		{
			base.MorphMe(srcCtrl);
			if (srcCtrl is TeltaNexComboBox)
			{
				TeltaNexComboBox srcLst = (TeltaNexComboBox)srcCtrl;
			}
			else if (srcCtrl is TeltaNexListBox)
			{
				TeltaNexListBox srcLst = (TeltaNexListBox)srcCtrl;
			}
		}

		#endregion Transmorgification Functions

		#endregion Overhead Functions


		#region RadBtnConverter

		/// <summary>
		/// Blocks typing a string value in the grid and shows an item array by its count instead.
		/// </summary>
		public class RadBtnConverter : PropertiesTypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))	return false;

				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context,
												CultureInfo culture, object value)
			{
				// A string is turned into null, which matches CanConvertFrom refusing strings.
				if (value is string)return null;
  
				return base.ConvertFrom(context, culture, value);
			}

			public override object ConvertTo(ITypeDescriptorContext context,
											 CultureInfo culture, object value, 
											 Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					// null or empty shows "No Elements", one item "1 Element" and three items "3
					// Elements"; any value that is not a DiscreteItem array fails this cast.
					DiscreteItem[] did = (DiscreteItem[])value;
					if (did == null || did.Length == 0)  return "No Elements";
					if (did.Length == 1)  return "1 Element";
					return did.Length.ToString() + " Elements";
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
		#endregion RadBtnConverter
	}
	#endregion TeltaNexRadBtns
}
