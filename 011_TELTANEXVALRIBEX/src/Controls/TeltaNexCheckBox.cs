/*
 * A check box control that is bound to state variables. It shows a checked or unchecked box
 * depending on whether the bound value matches the configured checked or unchecked string, and a
 * left click writes the opposite string back. Attached seeds those strings and resets the per-item
 * state caches. StateVariableValueChanged then maps incoming values to m_State, which DrawFast
 * renders with ControlPaint or with lazily loaded nub images that every instance shares. Layout
 * and strings persist through WriteProperties/ReadProperties, and MorphMe copies settings from
 * button-type controls.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using Utilities;
using TELTANEX.VALRIBEX.Storage;
using EventLog;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// Summary description for TeltaNexCheckBox.
	/// </summary>
    [ToolboxName("Check Box")]
    [TeltaNexControlAttribute]
    [System.ComponentModel.Designer(typeof(TeltaNexBaseDesigner))]
    [ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.CheckBox.bmp")]
    [ToolboxOrder(48)]
	public class TeltaNexCheckBox : TeltaNexSVControl, IDrawFastControl
	{
		const string DefaultText = "Check Box";
		
		/// <summary>
		/// Holds either ButtonState.Normal (0) or ButtonState.Checked (1024).
		/// StateVariableValueChanged produces these by casting its 0/1024 test value, and DrawFast
		/// reads it.
		/// </summary>
		public ButtonState m_State = ButtonState.Normal;
		string m_Text;
		string m_On = "";
		string m_Off = "";
		int m_TopMargin = 4;	// How much space is allocated above text. Useful if CCs size us oddly.
		int m_LeftMargin = 4;	// ibid
		int m_BottomMargin = 4;	// ibid
		int m_RightMargin = 4;	// ibid
		int m_CBSize = 14;		// Length of the checkbox.
		CheckBoxStyle m_CheckBoxStyle = CheckBoxStyle.NORMAL;
		int m_LabSep = 4;		// Amount of space between checkbox and the label.
        /// <summary>
        /// Static, so each nub image is loaded once by GetNubImage and then shared by every check
        /// box instance.
        /// </summary>
        public static Image nubImageBlue;
        public static Image nubImageRed;
        public static Image nubImageGreen;
        public static Image nubImageYellow;
        public static Image nubImagePurple;
        public static Image nubImageOrange;
        public static Image nubImageUnchecked;

        #region CESkinProperies
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Version
        {
            get 
            {
                // WriteProperties stores this value under the "Version" key.
                return 1.1;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string HappyClassName
        {
            get { return DefaultText; }
        }
        #endregion
        
		/// <summary>
		/// The value sent when the checkbox is checked
		/// </summary>
        [Category("\t\t\t\t\t\tParameters")]
        [DefaultValue("")]
        [Description("The value sent when the checkbox is checked.")]
        [DisplayName("Checked Value")]
        [PropertyOrder(200)]
		public string OnString
		{
			get { return m_On; }
			set 
			{
				try
				{
                    // Localization is applied before validation, so SVStringValidate sees the
                    // localized unit string.
                    if (NeedsLocalization) { value = LocalizeUnitString(value); }
					m_On = SVStringValidate(value); // This will convert the value entered to the unit specified in this control.
				}
				catch(Exception e)
				{
                    // A value that fails validation leaves m_On unchanged. Design mode builds an
                    // error Dialog carrying the exception text, while runtime only writes a
                    // low-priority warning to the log.
                    if (this.DesignMode)
                    {
                        Dialog<Answer> d = new Dialog<Answer>(DialogType.ERROR, "Invalid string format", e.Message, Answer.OK);
                    }
                    else
                    {
                        TeltaNexLog.Log(0, logType.NORMAL, logCategory.WARNING, logPriority.LOW, System.DateTime.Now, "CheckBox On Value", "Invalid string format");
                    }
				}
			}
		}

		/// <summary>
		/// The value sent when the checkbox is unchecked.
		/// </summary>
		[Category("\t\t\t\t\t\tParameters")]
        [DefaultValue("")]
        [Description("The value sent when the checkbox is unchecked.")]
        [DisplayName("Unchecked Value")]
		[PropertyOrder(210)]
		public string OffString
		{
			get { return m_Off; }
			set 
			{
				try
				{
                    if (NeedsLocalization) { value = LocalizeUnitString(value); }
					// As with OnString, a failed validation keeps the previous m_Off.
					m_Off = SVStringValidate(value);
				}
				catch(Exception e)
				{
                    if (this.DesignMode)
                    {
                        Dialog<Answer> d = new Dialog<Answer>(DialogType.ERROR, "Invalid string format", e.Message, Answer.OK);
                    }
                    else
                    {
                        TeltaNexLog.Log(0, logType.NORMAL, logCategory.WARNING, logPriority.LOW, System.DateTime.Now, "Checkbox On Value", "Invalid string format");
                    }
				}
			}
		}

        /// <summary>
        /// The color of the text.
        /// </summary>
		[Category("\t\t\t\t\tAppearance")]
        [Description("The color of the text.")]
        [DisplayName("Text Color")]
        [PropertyOrder(125)]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                // The label brush is built from base.ForeColor on every paint, so a repaint is
                // enough to show the new color.
                this.InvalidateEx();
            }
        }
        
        [DefaultValue(typeof(Color), "Transparent")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("\t\t\t\t\tAppearance")]
        [Description("The background color for the Check Box.")]
        [DisplayName("Background Color")]
        [PropertyOrder(150)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
            }
        }


        /// <summary>
        /// The text font.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [Description("The text font.")]
        [DefaultValue(typeof(Font), "Microsoft Sans Serif")]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(TeltaNexFontContverter))]
        [DisplayName("Font")]
        [PropertyOrder(200)]
        public Font LabelFont
        {
            get { return base.Font; }
            set 
            {
                // DrawFast draws the label with Font, so setting this property changes the label
                // text's typeface.
                base.Font = value;
                this.InvalidateEx();
            }
        }

        /// <summary>
        /// The amount of space, in pixels, at the top of the control where a label may be placed.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [Description("The amount of space, in pixels, at the top of the control where a label may be placed.")]
        [DefaultValue(4)]
        [DisplayName("Top Margin")]
        [PropertyOrder(530)]
        public int TopMargin
        {
            get { return m_TopMargin; }
            set
            {
                // Negative margins are dropped silently, without a repaint. Zero is accepted.
                if (value < 0) return;
                else
                {
                    m_TopMargin = value;
                    this.InvalidateEx();
                }
            }
        }

        /// <summary>
        /// The amount of space, in pixels, at the bottom of the control where a label may be placed.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [Description("The amount of space, in pixels, at the bottom of the control where a label may be placed.")]
        [DefaultValue(4)]
        [DisplayName("Bottom Margin")]
        [PropertyOrder(540)]
        public int BottomMargin 
        {
            get { return m_BottomMargin; }
            set
            {
                if (value < 0 ) return;
                else 
                {
                    m_BottomMargin = value;
                    this.InvalidateEx();
                }
            }
        }
        
        /// <summary>
        /// The amount of space, in pixels, at the left of the control where a label may be placed.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [Description("The amount of space, in pixels, at the left of the control where a label may be placed.")]
        [DefaultValue(4)]
        [DisplayName("Left Margin")]
        [PropertyOrder(550)]
        public int LeftMargin
        {
            get { return m_LeftMargin; }
            set
            {
                if (value < 0) return;
                else
                {
                    m_LeftMargin = value;
                    this.InvalidateEx();
                }
            }
        }

        /// <summary>
        /// The amount of space, in pixels, at the right of the control where a label may be placed.
        /// </summary>
        [Category("\t\t\t\t\tAppearance")]
        [Description("The amount of space, in pixels, at the right of the control where a label may be placed.")]
        [DefaultValue(4)]
        [DisplayName("Right Margin")]
        [PropertyOrder(560)]
        public int RightMargin
        {
            get { return m_RightMargin; }
            set
            {
                if (value < 0) return;
                // DrawFast subtracts this margin from the label width: with defaults, 124 - 4 - 4
                // - 14 - 2 leaves 100 pixels of text width.
                m_RightMargin = value;
                this.InvalidateEx();
            }
        }

        /// <summary>
        /// The Control Size parameter.
        /// </summary>
        [TeltaNexCopyPasteProperty(false)]
        [DefaultValue(typeof(Size), "124,24")]
        public override System.Drawing.Size ControlSize
        {
            get
            {
                return base.ControlSize;
            }
            set
            {
                // Marked not to be copied by copy/paste, so a pasted control keeps its own size.
                base.ControlSize = value;
            }

        }

        /// <summary>
        /// The text on the checkbox.
        /// </summary>
		[Browsable(true)]
		[Category("\t\t\t\tCheck Box")] // Faking a subcategory.
        [DefaultValue(DefaultText)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The text on the checkbox.")]
        [DisplayName("Check Box Text")]
        [PropertyOrder(510)]
		public override string Text
		{
			get 
			{ 
				return m_Text; 
			}
			set 
			{
				// Null is accepted here and stored as is; it only reaches DrawString at paint
				// time.
				m_Text = value;
				this.InvalidateEx();
			}
		}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use the new CheckBoxStyle instead.")]
		public bool Flat
		{
			// The assigned value is discarded, and the property is hidden from the designer and
			// from serialization.
			set
			{
                // Obsolete. Replaced by CheckBoxStyle.
			}
		}

        /// <summary>
        /// The size of the checkbox in pixels.
        /// </summary>
		[Category("\t\t\t\tCheck Box")] // Faking a subcategory.
        [Description("The size of the checkbox in pixels.")]
        [DefaultValue(14)]
        [DisplayName("Checkbox Size")]
        [PropertyOrder(570)]
		public int CheckboxSize
		{
			get 
			{
				return m_CBSize;
			}
			set 
			{
				// Accepted only when larger than 5 and smaller than both Height and Width. On the
				// default 124x24 control, 24 is rejected but 23 is kept. A rejected value still
				// triggers a repaint.
				if (value < Height && value < Width && value > 5) m_CBSize = value;
				this.InvalidateEx();
			}
		}

        /// <summary>
        /// The style of the checkbox.
        /// </summary>
        [TypeConverter(typeof(EnumDescConverter))]
		[Category("\t\t\t\tCheck Box")] // Faking a subcategory.
        [Description("The style of the checkbox.")]
        [DisplayName("Checkbox Style")]
        [PropertyOrder(575)]
		public CheckBoxStyle CheckBoxStyle
		{
			get 
			{
				return m_CheckBoxStyle;
			}
			set 
			{
				m_CheckBoxStyle = value;
				this.InvalidateEx();
			}
		}

        public Image GetNubImage(CheckBoxStyle style)
        {
            // Stays null for any style without a case below (FLAT, for example). DrawFast never
            // asks for such a style.
            Image nubImage = null;

            switch (style)
            {
                case CheckBoxStyle.NORMAL:
                    // Loaded from the embedded resource the first time it is requested and cached
                    // in the static field afterwards. NORMAL returns the unchecked image.
                    if (nubImageUnchecked == null)
                    {
                        nubImageUnchecked = new Bitmap(Assembly.GetExecutingAssembly().
                                    GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.CheckOff.png"));
                    }
                    nubImage = nubImageUnchecked;
                    break;

                case CheckBoxStyle.FANCY_BLUE:
                    if (nubImageBlue == null)
                    {
                        nubImageBlue = new Bitmap(Assembly.GetExecutingAssembly().
                                                GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.CheckBlue.png"));
                    }
                    nubImage = nubImageBlue;
                    break;

                case CheckBoxStyle.FANCY_RED:
                    if (nubImageRed == null)
                    {
                        nubImageRed = new Bitmap(Assembly.GetExecutingAssembly().
                                                GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.CheckRed.png"));
                    }
                    nubImage = nubImageRed;
                    break;

                case CheckBoxStyle.FANCY_GREEN:
                    if (nubImageGreen == null)
                    {
                        nubImageGreen = new Bitmap(Assembly.GetExecutingAssembly().
                                                GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.CheckGreen.png"));
                    }
                    nubImage = nubImageGreen;
                    break;

                case CheckBoxStyle.FANCY_YELLOW:
                    if (nubImageYellow == null)
                    {
                        nubImageYellow = new Bitmap(Assembly.GetExecutingAssembly().
                                                GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.CheckYellow.png"));
                    }
                    nubImage = nubImageYellow;
                    break;

                case CheckBoxStyle.FANCY_PURPLE:
                    if (nubImagePurple == null)
                    {
                        nubImagePurple = new Bitmap(Assembly.GetExecutingAssembly().
                                                GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.CheckPurple.png"));
                    }
                    nubImage = nubImagePurple;
                    break;

                case CheckBoxStyle.FANCY_ORANGE:
                    if (nubImageOrange == null)
                    {
                        nubImageOrange = new Bitmap(Assembly.GetExecutingAssembly().
                                                GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.CheckOrange.png"));
                    }
                    nubImage = nubImageOrange;
                    break;
            }

            return nubImage;
        }

        /// <summary>
        /// The space, in pixels, between the checkbox and the checkbox text.
        /// </summary>
        [Category("\t\t\t\tCheck Box")] // Faking a subcategory.
        [Description("The space, in pixels, between the checkbox and the checkbox text.")]
        [DefaultValue(4)]
        [DisplayName("Label Separation")]
        [PropertyOrder(580)]
		public int LabelSeparation
		{
			get 
			{
				return m_LabSep;
			}
			set 
			{
				// No range check is made, so negative values are kept and shift the label left.
				m_LabSep = value;
                this.InvalidateEx();
			}
		}



		public TeltaNexCheckBox() : base()
		{
			// ResizeRedraw repaints on every resize, because the box and label positions are
			// computed from Height and Width.
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = Color.Transparent;
			// We want to be default friendly, but we may wish to change (encouraging use of connHolder for states).
			this._controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
			// Control types that MorphMe can convert into a check box.
			this._SupportedMorphTypes = new Type[]{typeof(TeltaNexButton), typeof(TeltaNexBtnList), typeof(TeltaNexOnOffButton), typeof(TeltaNexLatchingButton), typeof(TeltaNexMomentaryButton), typeof(TeltaNexTextBox)};
			this.Text = DefaultText;
			// Both branches give the 124x24 size that matches the ControlSize default. Only
			// creation on the panel also sets WhiteSmoke text and an 8 point font.
			if(TeltaNexControl.CreatingControlOnCCPanel) // This is what happens when control is initially created.
			{
				this.Size = new System.Drawing.Size(124,24);
				this.ForeColor = Color.WhiteSmoke;
				this.Font = new Font("Microsoft Sans Serif", 8);
			}
			else // This is what happens when control is created from menu (or resources?);
			{
				this.Size = new System.Drawing.Size(124, 24);
			}
            this.HelpLink = "Check_Box.htm";
		}

		override public void Draw(System.Drawing.Graphics gr) // Design Time Rendering
		{
            UndoExTransparentStyle();
            // Renders into a premultiplied-ARGB off-screen bitmap: background, then DrawFast, then
            // highlight. The result is copied to the target in one step, and both the bitmap and
            // its Graphics are disposed afterwards.
            Bitmap offScreenBmp = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            Graphics offScreenDC = Graphics.FromImage(offScreenBmp);
            DrawBackground(offScreenBmp, offScreenDC);
            DrawFast(offScreenDC);
            DrawHighlightImage(offScreenDC, offScreenBmp, this.ClientRectangle);
            gr.DrawImageUnscaled(offScreenBmp, this.ClientRectangle);
            offScreenDC.Dispose();
            offScreenBmp.Dispose();
		}

            public void DrawFast(Graphics dc)
			{
                // In design mode Draw has already painted the background into the off-screen
                // bitmap, so this step runs only at runtime, with a 0.05 highlight while the mouse
                // hovers.
                if (!DesignMode)
                {
                    if (this.MouseHovering)
                    {
                        DrawFastBackgroundHighlighted(dc, 0.05f);
                    }
                    else
                    {
                        DrawFastBackground(dc);
                    }
                }
                // The box is drawn only when the control is readable. The label and the indicators
                // below are drawn either way.
                if (IsReadable)
                {
                    // Draw the checkbox
                    Rectangle cbRect =
                        new Rectangle(m_LeftMargin, Height / 2 - m_TopMargin - m_BottomMargin, m_CBSize, m_CBSize);
                    
                    // NORMAL and FLAT use ControlPaint, and FLAT adds the Flat flag to the current
                    // state. Every other style is a nub image stretched to cbRect.
                    if (m_CheckBoxStyle == CheckBoxStyle.NORMAL)
                    {
                        //Basic checkbox
                        ControlPaint.DrawCheckBox(dc, cbRect, m_State);
                    }
                    else if (m_CheckBoxStyle == CheckBoxStyle.FLAT)
                    {
                        //Flat checkbox
                        ControlPaint.DrawCheckBox(dc, cbRect, m_State | ButtonState.Flat);
                    }
                    else
                    {
                        //Nub checkbox
                        if (m_State == ButtonState.Normal)
                        {
                            // Every fancy style shares the plain unchecked image, and only the
                            // checked state uses the style's colored image.
                            dc.DrawImage(GetNubImage(CheckBoxStyle.NORMAL), cbRect);
                        }
                        else
                        {
                            dc.DrawImage(GetNubImage(m_CheckBoxStyle), cbRect);
                        }
                    }
                }
                
                // Draw the checkbox label.
				Rectangle txtRect = 
					new Rectangle(m_LeftMargin + m_CBSize + m_LabSep, m_TopMargin, 
					Width - m_LeftMargin - m_RightMargin - m_CBSize - 2,
					Height - m_TopMargin - m_BottomMargin);
				// The text color passes through AdjustColor with greyMatrix before the brush is
				// made. Brush and StringFormat are disposed right after DrawString.
				SolidBrush txtBrush = new SolidBrush(AdjustColor(base.ForeColor, greyMatrix));
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
                dc.DrawString(m_Text, Font, txtBrush, txtRect, sf);
                txtBrush.Dispose();
                sf.Dispose();

                // Unless suppressed, an attach-mode icon is drawn in the top right corner, 2
                // pixels in: AlertIcon when attached, AlertIconRed when detached. No icon is drawn
                // in any other mode.
                if (!OverrideAlert)
                {
                    if (_controlAttachMode == ControlAttachMode.Attached)
                    {
                        dc.DrawImage(AlertIcon, Width - AlertIcon.Width - 2, 2);
                    }
                    else if (_controlAttachMode == ControlAttachMode.Detached)
                    {
                        dc.DrawImage(AlertIconRed, Width - AlertIcon.Width - 2, 2);
                    }
                }
                // Marks a control whose bound parameters disagree, drawn at 4,4 over the box area.
                if (base.MixedState)
                {
                    dc.DrawImage(AlertIconMixed, 4, 4, AlertIconMixed.Width, AlertIconMixed.Height);
                }
                // The focus rectangle is inset 2 pixels on every side and appears only while
                // focused and SeeFocus is set.
                if (SeeFocus && this.Focused == true)
                {
                    Rectangle r = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
                    ControlPaint.DrawFocusRectangle(dc, r);
                }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Repaints so DrawFast can add the focus rectangle; OnLostFocus repaints to remove it.
            InvalidateEx();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            InvalidateEx();
            base.OnLostFocus(e);
        }

		#region SVControl Overrides ============================================
        public override void Attached()
        {
            // Set default on/off values to Max and Min parameter values of the primary connection.
            // Only do this if ON and OFF values aren't already set.
            StateVariable sv = GetPrimarySV();
            if (sv != null)
            {
                // Only empty strings are replaced, so values loaded by ReadProperties or set by
                // the user survive attachment.
                if (m_On == null || m_On == "") m_On = sv.ParameterMax;
                if (m_Off == null || m_Off == "") m_Off = sv.ParameterMin;
            }
            foreach (StateVariableItem p in base._StateVariableItems)
            {
                // Resetting each cache to StateCacheUnused means the first value matching the
                // checked or unchecked string counts as a change, so m_State is set and the
                // control repaints.
                p.stateCache = StateCacheUnused;
            }
            
            base.Attached();
        }

		override public void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
		{
            if (IsReadable)
            {
                bool repaintFlag = false;
                for (int i = 0; i < _StateVariableItems.Count; i++)
                {
                    StateVariableItem item = _StateVariableItems[i];
                    if (item != null && item.OBJ == obj && item.svID == svid && item.SV != null)
                    {
                        // The value is formatted in the control's units and format so it can be
                        // compared to m_On and m_Off as text.
                        string val = item.SV.GetUnitString(GetSVUnits(item.SV), Format, DisplayUnits);
                        float testValue = item.stateCache;
                        // The comparisons ignore case. A value matching neither string keeps the
                        // cached state, so nothing changes. If both strings are equal, the checked
                        // test runs second and wins. Example: m_On "1", value "1" gives 1024,
                        // which differs from the cache, so m_State becomes Checked.
                        if (string.Compare(val, m_Off, true) == 0) testValue = 0;
                        if (string.Compare(val, m_On, true) == 0) testValue = 1024;
                        if (testValue != item.stateCache)
                        {
                            item.stateCache = testValue;
                            repaintFlag = true;
                            // Only the first item drives the drawn state; the caches of other
                            // items are still updated and can trigger a repaint.
                            if (i == 0)
                            {
                                m_State = (ButtonState)(int)testValue;
                            }
                        }
                    }
                }
                if (repaintFlag) InvalidateEx();
            }
            base.StateVariableValueChanged(obj, svid);
		}

        /// <summary>
        /// Runs the base first, then converts the stored strings into the primary state variable's
        /// units and format. This keeps the textual comparisons in StateVariableValueChanged and
        /// OnMouseClick matching after a unit change.
        /// </summary>
        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();
            StateVariable sv = GetPrimarySV();
            if (sv != null)
            {
                Foundation.eSvUnits svu = GetSVUnits(sv);
                m_On = sv.ConvertUnitStringTo(m_On, svu, Format);
                m_Off = sv.ConvertUnitStringTo(m_Off, svu, Format);
            }
        }
		#endregion

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Toggles by text: if the current value equals m_On (case-insensitive), m_Off is
            // written; any other value, including an unknown one, writes m_On. Right clicks and
            // read-only controls write nothing.
            if (IsWriteable && e.Button == MouseButtons.Left)
            {
                string curVal = SVString;
                if (string.Compare(curVal, m_On, true) == 0)
                {
                    SVString = m_Off;
                }
                else
                {
                    SVString = m_On; // Default to ON, in case current parameter isn't ON or OFF
                }
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Setup a specific context menu for this control.
        /// </summary>
        public override void SetupContextMenu()
        {
            // The menu item is added before the base runs, and only when the control is writeable
            // and bound to more than one parameter.
            if (IsWriteable && base.HasMultipleParameters)
            {
                ToolStripMenuItem menuItem;
                menuItem = new ToolStripMenuItem();
                menuItem.Text = "Mixed State Editor";
                menuItem.Click += new EventHandler(MixedStateEditor);

                _contexMenuStrip.Items.Add(menuItem);
            }

            base.SetupContextMenu();
        }

        private void MixedStateEditor(object sender, EventArgs e)
        {
            // Opens a modal editor over this control's state variable items with an on/off control
            // preference, and disposes it once the dialog closes.
            PopupMVSliders popup = new PopupMVSliders();
            popup.StateVariableItems = this.StateVariableItems;
            popup.CallingControl = this;
            popup.ControlPreferrence = PreferredControl.ON_OFF;
            popup.Generate();
            popup.ShowDialog();
            popup.Dispose();
        }


		#region CESkinImplementations ==========================================
        /// <summary>
        /// Get a list of properties that should be hidden from the designer for the faceplate.
        /// </summary>
        public override System.Collections.ArrayList HiddenProperties
        {
            get
            {
                // Appends to whatever list the base returns. These names are removed from the
                // faceplate designer, including the OnValue/OffValue keys.
                System.Collections.ArrayList propList = base.HiddenProperties;
                propList.Add("AccessibleDescription");
                propList.Add("AccessibleName");
                propList.Add("AccessibleRole");
                propList.Add("RightToLeft");
                propList.Add("AllowDrop");
                propList.Add("ContextMenu");
                propList.Add("Enabled");
                propList.Add("ImeMode");
                propList.Add("Locked");
                propList.Add("CausesValidation");
                propList.Add("Modifiers");
                propList.Add("AutoScroll");
                propList.Add("AutoScrollMargin");
                propList.Add("AutoScrollMinSize");
                propList.Add("Cursor");
                propList.Add("Visible");
                propList.Add("DynamicProperties");
                propList.Add("Tag");
                propList.Add("DataBindings");
                propList.Add("Anchor");
                propList.Add("Dock");
                propList.Add("DockPadding");
                propList.Add("Font");
                propList.Add("OnValue");
                propList.Add("OffValue");
                propList.Add("BackgroundImage");
                return propList;
            }
        }

        /// <summary>
        /// Get a list of properties that should be hidden from the designer for the faceplate.
        /// </summary>
        public override System.Collections.ArrayList FactoryHiddenProperties
        {
            get
            {
                System.Collections.ArrayList propList = base.FactoryHiddenProperties;
                propList.Add("BackgroundImageInfo");
                return propList;
            }
        }

		public override void WriteProperties(System.Collections.Hashtable h)
		{
			// Hashtable.Add throws on an existing key, so none of these keys may already have been
			// added by the base.
			base.WriteProperties (h);
			h.Add("Label", m_Text);
			h.Add("CBSize", m_CBSize.ToString());
			h.Add("OnValue", m_On);
			h.Add("OffValue", m_Off);
			h.Add("TopMargin", m_TopMargin.ToString());
			h.Add("BottomMargin", m_BottomMargin.ToString());
			h.Add("LeftMargin", m_LeftMargin.ToString());
			h.Add("RightMargin", m_RightMargin.ToString());
            h.Add("CheckBoxStyle", m_CheckBoxStyle.ToString());
			h.Add("LabelSep", m_LabSep.ToString());
            h.Add("Font", global::Utilities.Safe.FromFont(base.Font));
            // Version is written for the stored record but is not read back by ReadProperties.
            h.Add("Version", Version.ToString());
            return;
		}

        public override void ReadProperties(System.Collections.Hashtable h)
        {
            base.ReadProperties(h);
            // Each key falls back to the current field value when it is missing or cannot be
            // converted. Fields are assigned directly, which bypasses the setters' range checks
            // and string validation.
            m_Text = Safe.ToString(h["Label"], m_Text);
            m_CBSize = Safe.ToInt(h["CBSize"], m_CBSize);
            m_On = Safe.ToString(h["OnValue"], m_On);
            m_Off = Safe.ToString(h["OffValue"], m_Off);
            m_TopMargin = Safe.ToInt(h["TopMargin"], m_TopMargin);
            m_BottomMargin = Safe.ToInt(h["BottomMargin"], m_BottomMargin);
            m_LeftMargin = Safe.ToInt(h["LeftMargin"], m_LeftMargin);
            m_RightMargin = Safe.ToInt(h["RightMargin"], m_RightMargin);
            m_CheckBoxStyle = (CheckBoxStyle)Safe.ToEnum(typeof(CheckBoxStyle), h["CheckBoxStyle"], m_CheckBoxStyle);
            m_LabSep = Safe.ToInt(h["LabelSep"], m_LabSep);
            Font = Safe.ToFont(h["Font"], Font);
            // A single repaint after all fields are loaded, since the setters and their repaints
            // were bypassed.
            this.InvalidateEx();
            return;
        }
		#endregion

		/// <summary>
		/// Convert any generic control to CheckBox. This is what the control uses when morphing from one type to another.
		/// It is designed so that there is more code here than on other implementations, and less in each control.
		/// </summary>
		/// <param name="srcCtrl"></param>
		public override void MorphMe(TeltaNexControl srcCtrl)
		{
			// Base morph runs first. The box size and background are then reset, so values copied
			// from the source never carry these two over.
			base.MorphMe (srcCtrl); // Do whatever we always do in a morph.

            m_CBSize = 14;
            BackColor = Color.Transparent;

			if (srcCtrl is TeltaNexButton)
			{
				TeltaNexButton btnSrc = (TeltaNexButton) srcCtrl;
				// Assigning through the setters applies localization and validation to copied
				// strings. A button source has no unchecked value, so OffString is cleared.
				this.OnString = btnSrc.OnString;
                this.OffString = "";
				this.Text = btnSrc.Text;
			}
			else if (srcCtrl is TeltaNexOnOffButton)
			{
				TeltaNexOnOffButton onOffSrc = (TeltaNexOnOffButton) srcCtrl;
				this.OnString = onOffSrc.OnValue;
				this.OffString = onOffSrc.OffValue;
				this.Text = onOffSrc.OnStateIndicationItem.LabelText;
			}
			else if (srcCtrl is TeltaNexBtnList)
			{
				TeltaNexBtnList btnListSrc = (TeltaNexBtnList) srcCtrl;
				StateIndicationItem[] siiArray = btnListSrc.StateIndicationItems;
				if (siiArray != null && siiArray.Length > 0)
				{
					// Only the first state item supplies the label text and color. With a null or
					// empty item array, only the reset size and background change.
					this.Text = siiArray[0].LabelText;
					this.ForeColor = siiArray[0].LabelColor;
					this.OnString = "";
					this.OffString = "";
					StateVariableItem connHolderSrc = btnListSrc.GetPrimarySVItem();
					int paraCount = 0;
					if (connHolderSrc != null)
						if (connHolderSrc.Tag != null)
						{
							// The primary item's Tag is treated as a string array: the first
							// non-empty entry becomes the checked value and the second the
							// unchecked one, and later entries are ignored. Example: { "", "ON",
							// null, "OFF" } gives OnString "ON" and OffString "OFF".
							string[] str = (string[]) connHolderSrc.Tag;
							for (int i = 0; i < str.Length; i++)
							{
								if (str[i] != null && str[i] != "")
								{
									switch (paraCount)
									{
										case 0:
											this.OnString = str[i];
											break;

										case 1:
											this.OffString = str[i];
											break;

										default:
											break;
									}
									paraCount++;
								}
							}
						}
				}
			}
		}
	}
}
