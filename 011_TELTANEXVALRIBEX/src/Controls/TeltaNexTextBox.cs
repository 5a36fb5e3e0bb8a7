/*
 * A text-entry control that shows the formatted string of its bound state variables and writes
 * edits back to them. Layout, caret, selection, keystrokes and text painting go to a TextBoxComp
 * held in _guts, and most property setters forward to it. Device updates arrive through
 * StateVariableValueChanged, where a CRC of each formatted string, kept per item, decides whether
 * to repaint. Edits are written by UpdateStateVariable when focus leaves, on Enter, after the
 * keypad, or when the context menu is built. Banner mode rotates the text on a timer and blocks
 * editing input. AvbStreamIdTextBox replaces the write step with stream id checks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls.Keypad;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.AVB;
using Application = System.Windows.Forms.Application;
using Utilities;
using Foundation;
using Foundation.Attributes;

namespace TELTANEX.VALRIBEX.Controls
{
	[ToolboxOrder(18)]
	[ToolboxName("Text Box")]
	[ToolboxBitmap(typeof (resfinder), "TELTANEX.VALRIBEX.Controls.Images.TextBox.bmp")]
	[TELTANEX.VALRIBEX.Controls.TeltaNexControl]
	[Designer(typeof (TeltaNexBaseDesigner))]
	public class TeltaNexTextBox : TeltaNexSVControl, IDrawFastControl, IHProHasTextBoxComp
	{
		#region Fields and Constructor

		#region Constant Fields

		/// <summary>
		/// Value that Attached writes into every item's stateCache. MixedState treats an item still
		/// holding it as having no value yet.
		/// </summary>
		protected const float _stateCacheUnused = 0.0f;
		protected const string DefaultText = "Text Box";

		#endregion Constant Fields

		/// <summary>
		/// Shared by all instances; it hashes display strings into the 32 bits stored in each
		/// item's stateCache.
		/// </summary>
		protected static Crc32 _crcObj = new Crc32();
		private Color _borderColor;
		protected TextBoxComp _guts;
		/// <summary>
		/// Inset in pixels, passed to TextBoxComp and used as the offset for the alert icons.
		/// </summary>
		protected readonly int BORDER = 2;
		/// <summary>
		/// Set by an accepted left press. While it is set, moves go to _guts, and it lets OnMouseUp
		/// pass the release on.
		/// </summary>
		protected bool _inMouse = false;
		/// <summary>
		/// Set by a double click so that OnMouseUp does not also pass the release of that click to
		/// _guts.
		/// </summary>
		protected bool _inDoubleMouse = false;
		protected bool _bannerScrollEnable;
		protected ScrollSpeed _bannerScrollSpeed;
		/// <summary>
		/// Timer ticks since the last banner step; it is reset to 0 after each scroll.
		/// </summary>
		private int _tickCount;

		public TeltaNexTextBox()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

			_controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
			// Control types the designer may convert this box into.
			_SupportedMorphTypes = new Type[]
				{
					typeof(TeltaNexBtnList), 
					typeof(TeltaNexCheckBox), 
					typeof(TeltaNexOnOffButton), 
					typeof(TeltaNexSpinner), 
					typeof(TeltaNexPot), 
					typeof(TeltaNexSliderH), 
					typeof(TeltaNexSliderV), 
					typeof(TeltaNexButton)
				};

			// Must exist before Text, Font and the colors are assigned below, because those
			// setters write to _guts.
			_guts = new TextBoxComp(this, BORDER);

			Text = DefaultText;
			_borderColor = Color.WhiteSmoke;

			Font = new Font("Microsoft Sans Serif", 8f);

			// Control-surface boxes get light text on black with a left-aligned adjusted border;
			// other boxes get black on white. Both get the same size.
			if (CreatingControlOnCCPanel) // This is used to specify a ControlSurface Control.
			{
				Size = new Size(124, 24);
				ForeColor = Color.WhiteSmoke;
				BackColor = Color.Black;
				TextAlign = HorizontalAlignment.Left;
				Border3DStyle = Border3DStyle.Adjust;
			}
			else
			{
				Size = new Size(124, 24);
				ForeColor = Color.Black;
				BackColor = Color.White;
			}
			HelpLink = "Text_Box.htm";
		}

		#endregion Fields and Constructor

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Properties

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override double Version
		{
			get { return (double) 1.2; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string HappyClassName
		{
			get { return DefaultText; }
		}

		[Description("The default text in the box.")]
		[Category("Text Attributes")]
		[SituationalReadonly("IsTextEditable")]
		[DisplayName("Text")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[PropertyOrder(600)]
		[Browsable(true)]
		[DefaultValue(DefaultText)]
		[IosFriendlyAttribute]
		public override string Text
		{
			get { return _guts.Text; }
			set
			{
				_guts.Text = value;
				InvalidateEx();
			}
		}

		[Browsable(false)]
		public bool IsTextEditable
		{
			// Named by the SituationalReadonly attribute on Text. It returns true with no bound
			// variable, false for stream-id and matrix types, and otherwise the variable's
			// IsReadOnly value.
			get
			{
				if (SV == null)
				{
					return true;
				}
				if (SV.DataType == eSvValueTypes.AVBStreamID || SV.DataType == eSvValueTypes.Matrix)
				{
					return false;
				}
				return SV.IsReadOnly;
			}
		}

		[DefaultValue(32767)]
		[Browsable(true)]
		[Category("Text Attributes")]
		[PropertyOrder(605)]
		[DisplayName("Maximum Length")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The maximum number of characters for this textbox.")]
		public int MaxLength
		{
			get { return _guts.MaxLength; }
			set
			{
				// Zero or negative lengths are ignored, so the previous maximum stays.
				if (value > 0)
				{
					_guts.MaxLength = value;
					InvalidateEx();
				}
			}
		}

		[Browsable(false)]
		[DefaultValue(null)]
		public string TextLen
		{
			get { return null; }
			set { }
		}

		[DefaultValue(typeof (HorizontalAlignment), "Center")]
		[Category("Text Attributes")]
		[PropertyOrder(610)]
		[DisplayName("Text Alignment")]
		[Description("The alignment for the text.")]
		public HorizontalAlignment TextAlign
		{
			get { return _guts.TextAlign; }
			set
			{
				_guts.TextAlign = value;
				InvalidateEx();
			}
		}

		[DefaultValue(typeof (Font), "Microsoft Sans Serif")]
		[IosFriendlyAttribute]
		[Category("Text Attributes")]
		[PropertyOrder(620)]
		[DisplayName("Text Font")]
		[Description("The text font.")]
		[TypeConverter(typeof (TeltaNexFontContverter))]
		[Editor(typeof (FontEditor), typeof (UITypeEditor))]
		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				_guts.Font = value;
				InvalidateEx();
			}
		}

		[Category("Text Attributes")]
		[PropertyOrder(630)]
		[DisplayName("Text Color")]
		[IosFriendlyAttribute]
		[Description("The color of the text.")]
		[DefaultValue(typeof (Color), "Black")]
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				// Transparent is rejected and the old color is kept. _guts gets the grey-adjusted
				// color, while base keeps the raw one so StateVariableAccessChanged can adjust it
				// again.
				if (value != Color.Transparent)
				{
					base.ForeColor = value;
					_guts.ForeColor = AdjustColor(value, greyMatrix);
					InvalidateEx();
				}
			}
		}
		
		[IosFriendlyAttribute]
		[DisplayName("Value Format")]
		[DefaultValue("0.##")]
		[Browsable(true)]
		[Description("The format to use when displaying the value.  This is an advanced feature and must follow English conventions.")]
		[Category("Text Attributes")]
		[PropertyOrder(640)]
		public override string Format
		{
			get { return base.Format; }
			set
			{
				base.Format = value;
				// Reformats the current value with the new format so the box matches it at once.
				Text = SVString;
				InvalidateEx();
			}
		}

		[DisplayName("Text Border Style")]
		[Description("The border style to be used.")]
		[DefaultValue(typeof (Border3DStyle), "Sunken")]
		[PropertyOrder(650)]
		[Category("Text Attributes")]
		public Border3DStyle Border3DStyle
		{
			get { return _guts.Border3DStyle; }
			set
			{
				_guts.Border3DStyle = value;
				InvalidateEx();
			}
		}

		[Browsable(true)]
		[Category("\tText Attributes")]
		[Description("Scroll the text across the box like a banner if the text is " +
		             "longer than the length of the box")]
		[DefaultValue(false)]
		[PropertyOrder(660)]
		[DisplayName("Banner Scroll")]
		public bool BannerScrollEnable
		{
			get { return _bannerScrollEnable; }
			set
			{
				_bannerScrollEnable = value;
				InvalidateEx();
			}
		}

		[Category("\tText Attributes")]
		[PropertyOrder(670)]
		[DefaultValue(typeof (ScrollSpeed), "Medium")]
		[DisplayName("Banner Scroll Speed")]
		[Description("The speed at which the text should scroll by")]
		[Browsable(true)]
		public ScrollSpeed BannerScrollSpeed
		{
			get { return _bannerScrollSpeed; }
			set
			{
				_bannerScrollSpeed = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Rotates the text one character left, only when its measured width reaches the control
		/// width less 2 pixels. For example, "ABCD" becomes "BCDA". Assigning Text repaints the
		/// box.
		/// </summary>
		private void DoBannerScroll()
		{
			bool textTooWide;
			using (Graphics measureGraphics = CreateGraphics())
			{
				textTooWide = measureGraphics.MeasureString(Text, Font).Width >= Width - 2;
			}
			if (textTooWide)
			{
				var textScroll = new System.Text.StringBuilder(Text);
				char firstChar = textScroll[0];
				textScroll.Remove(0, 1);
				textScroll.Insert(textScroll.Length, firstChar);
				Text = textScroll.ToString();
			}
		}

		[Description("Background color of the control")]
		[DefaultValue(typeof (Color), "White")]
		[Category("\t\t\t\t\tAppearance")]
		[PropertyOrder(120)]
		[DisplayName("Background Color")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				_guts.BackColor = value;
				InvalidateEx();
			}
		}

		[DefaultValue(typeof (Size), "120,24")]
		[TeltaNexCopyPasteProperty(false)]
		public override Size ControlSize
		{
			get { return base.ControlSize; }

			set
			{
				// Keeps _guts the same size as the control; OnSizeChanged does the same for direct
				// resizes.
				base.ControlSize = value;
				_guts.Size = value;
			}
		}

		[DefaultValue(typeof (Color), "White")]
		[IosFriendlyAttribute]
		[Category("\t\t\t\t\tAppearance")]
		[PropertyOrder(120)]
		[DisplayName("Border Color")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Border color of the control")]
		public Color BorderColor
		{
			get { return _borderColor; }
			set
			{
				_borderColor = value;
				InvalidateEx();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionStart
		{
			get { return _guts.SelectionStart; }
			set
			{
				_guts.SelectionStart = value;
				InvalidateEx();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionLength
		{
			get { return _guts.SelectionLength; }
			set
			{
				_guts.SelectionLength = value;
				InvalidateEx();
			}
		}

		#endregion Properties

		#region State Variable Parameter Flow

		[Browsable(false)]
		protected override float StateCacheUnused
		{
			get { return _stateCacheUnused; }
		}

		/// <summary>
		/// Pushes the greyed and writable flags to _guts and recomputes the grey-adjusted text
		/// color, since Greyed may have changed. Unreadable boxes are emptied; readable ones reload
		/// SVString only when at least one item is bound.
		/// </summary>
		public override void StateVariableAccessChanged()
		{
			base.StateVariableAccessChanged();

			_guts.Greyed = Greyed;
			_guts.IsWriteable = IsWriteable;
			_guts.ForeColor = AdjustColor(ForeColor, greyMatrix);
			
			if (IsReadable == false)
			{
				_guts.Text = "";
			}
			else
			{
				if (_StateVariableItems.Count > 0)
				{
					_guts.Text = SVString;
				}
			}
		}

		/// <summary>
		/// Writes the edited text to the primary variable. It does nothing unless the box is
		/// writable and a primary variable exists.
		/// </summary>
		public virtual void UpdateStateVariable()
		{
			if (IsWriteable == true && GetPrimarySV() != null)
			{
				string stVal = SVString;
				if (_guts.Text == stVal)
				{
					//Skip if user did not edit the textbox.
					return;
				}

				// For a non-string variable left empty, this puts the old text back, so the write
				// below sends the previous value.
				SetTextForStringSV(stVal);
				try
				{
					SVString = _guts.Text;
					// Reads the value back so the box shows it as the variable formats it, not as
					// it was typed.
					_guts.Text = SVString;
					_guts.ResetIndicators();
					InvalidateEx();
				}
				catch (Exception ex)
				{
					// A failed set is reported in a dialog in design mode and in the event log at
					// run time. The box then reverts to the value it had before the edit.
					if (DesignMode)
					{
						new Dialog<Answer>(DialogType.Error, "TextBox parameter set error.", ex.Message, new Answer[] { Answer.Ok });
					}
					else
					{
						EventLog.TeltaNexLog.Log(0, EventLog.logType.Message, EventLog.logCategory.Monitor, EventLog.logPriority.High, DateTime.Now, "TextBox parameter set error.", ex.Message);
					}
					_guts.Text = stVal;
					_guts.ResetIndicators();
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// Each cache is reset before base.Attached runs, so later notifications compare against
		/// the marker and not against a stale CRC.
		/// </summary>
		public override void Attached()
		{
			foreach (StateVariableItem stateVarCache in _StateVariableItems)
			{
				stateVarCache.stateCache = StateCacheUnused;
			}
			base.Attached();
		}

		/// <summary>
		/// Handles only items whose object and id match. Each formatted string is hashed and
		/// compared with that item's cache. Only item 0 sets the box text; the other items just
		/// update their cache and repaint, which feeds the mixed-state icon. An unreadable box is
		/// cleared, and base is always called last.
		/// </summary>
		public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
		{
			if (IsReadable == true)
			{
				for (int i = 0; i < _StateVariableItems.Count; i++)
				{
					StateVariableItem svItem = _StateVariableItems[i];
					if (svItem.OBJ == obj && svItem.svID == svid && svItem.SV != null) // if (Object, SV) pair is valid...
					{
						string newVal = svItem.SV.GetUnitString(GetSVUnits(svItem.SV), Format, DisplayUnits);

						// compute a CRC of the display string & compare it to the cached value.
						var c = new FloatUIntUnion();
						// The union stores the CRC bits as a uint and reads the same bits as a
						// float, so the float cache holds the exact CRC pattern.
						_crcObj.StringCrc32(newVal, ref c._uint32);

						// A repaint is also forced when the cache matches but the box text
						// differs, which covers edits the user left unsent; text the user is
						// still typing is kept.
						if (c._float != svItem.stateCache || (!Focused && !string.Equals(_guts.Text, newVal)))
						{
							svItem.stateCache = c._float;
							// first SV is always primary...
							if (i == 0)
							{
								_guts.Text = newVal;
								_guts.ResetIndicators();
							}
							InvalidateEx();
						}
					}
				}
			}
			else
			{
				//not readable..
				_guts.Text = null;
				InvalidateEx();
			}
			base.StateVariableValueChanged(obj, svid);
		}

		[Browsable(false)]
		public override bool MixedState
		{
			get
			{
				// check if there are any mixed state parameters
				if ((_StateVariableItems != null) && (_StateVariableItems.Count > 1) && (DesignMode == false))
				{
					uint equalCompareVal = (uint) StateCacheUnused;
					FloatUIntUnion d = new FloatUIntUnion();
					for (int i = 0; i < _StateVariableItems.Count; i++)
					{
						StateVariableItem svItem = _StateVariableItems[i];
						d._float = svItem.stateCache;

						if (d._uint32 != StateCacheUnused && equalCompareVal == StateCacheUnused)
						{
							equalCompareVal = d._uint32;
							// compare against the first parameter that has stateCache value.
							continue;
						}
						else if (d._uint32 != equalCompareVal)
						{
							return true;
						}
					}
				}
				return false;
			}
		}


		protected override void ValueUnitChanged()
		{
			base.ValueUnitChanged();
			// Reformats the shown value in the new unit.
			_guts.Text = SVString;
			InvalidateEx();
		}

		protected virtual void SetTextForStringSV(string oldText)
		{
			if (GetPrimarySV().DataType != eSvValueTypes.String && string.IsNullOrEmpty(_guts.Text))
			{
				_guts.Text = oldText;
			}
		}

		#endregion State Variable Parameter Flow

		#region Special Draw Routines

		/// <summary>
		/// Paints background, text and highlight into an off-screen bitmap in that order, then
		/// copies it unscaled so the control is updated in a single draw.
		/// </summary>
		public override void Draw(Graphics gr)
		{
			UndoExTransparentStyle();
			Bitmap image = new Bitmap(Width, Height);
			Graphics offScreenContext = Graphics.FromImage(image);

			DrawBackground(image, offScreenContext);
			DrawFast(offScreenContext);
			DrawHighlightImage(offScreenContext, image, ClientRectangle);

			gr.DrawImageUnscaled(image, ClientRectangle);

			offScreenContext.Dispose();
			image.Dispose();
		}

		/// <summary>
		/// Draws the background unless in design mode, brightened by 0.05 while hovering. Then it
		/// draws the border, the mixed icon inset by BORDER+2, and the text only when readable. The
		/// attach icon goes last so it sits on top; only Attached and Detached draw one, and
		/// OverrideAlert hides both.
		/// </summary>
		public void DrawFast(Graphics dc)
		{
			if (!DesignMode)
			{
				if (MouseHovering)
				{
					DrawFastBackgroundHighlighted(dc, 0.05f);
				}
				else
				{
					DrawFastBackground(dc);
				}
			}
			ColorBorder.DrawColorBorder(dc, _borderColor, _guts.Border3DStyle, ClientRectangle);
			if (MixedState == true)
			{
				dc.DrawImage(AlertIconMixed, BORDER + 2, BORDER + 2, AlertIconMixed.Width, AlertIconMixed.Height);
			}

			_guts.DesignMode = DesignMode;
			if (IsReadable == true)
			{
				_guts.DrawFast(dc);
			}

			if (!OverrideAlert)
			{
				switch (_controlAttachMode)
				{
					case ControlAttachMode.Attached:
						dc.DrawImage(AlertIcon, BORDER, BORDER);
						break;
					case ControlAttachMode.Detached:
						dc.DrawImage(AlertIconRed, BORDER, BORDER);
						break;
				}
			}
		}

		#endregion Special Draw Routines

		#region Event Overrides (Mouse, Size, Key Inputs...)

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			_guts.Size = Size;
		}

		public void BannerScrollTimerStateChanged(Timer timer, bool start)
		{
			// Does nothing unless banner mode is on. Starting appends two spaces so the rotation
			// leaves a gap between the end and start of the text; stopping unhooks the handler.
			if (_bannerScrollEnable == true)
			{
				if (start == true)
				{
					//Adding spaces in-between the banner text
					Text += "  ";
					timer.Tick += BannerScrollTimer_Tick;
				}
				else
				{
					timer.Tick -= BannerScrollTimer_Tick;
				}
			}
		}

		public void BannerScrollTimer_Tick(object sender, EventArgs e)
		{
			// For Fast, every tick scrolls. For Medium, ticks 1 and 2 make one scroll. For any
			// other speed, ticks 1 and 2 pass and tick 3 reaches the default branch and scrolls.
			// Each scroll resets the count to 0.
			_tickCount = _tickCount + 1;

			switch (_tickCount)
			{
				case 1:
					if (_bannerScrollSpeed == ScrollSpeed.Fast)
					{
						DoBannerScroll();
						_tickCount = 0;
					}
					break;
				case 2:
					if (_bannerScrollSpeed == ScrollSpeed.Medium)
					{
						DoBannerScroll();
						_tickCount = 0;
					}
					break;
				default:
					DoBannerScroll();
					_tickCount = 0;
					break;
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			//Not to launch Keypad form
			if (_bannerScrollEnable == false)
			{
				_guts.OnEnter(e);
				base.OnEnter(e);
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			_guts.OnLeave(e);
			base.OnLeave(e);
			// Commits the edit, except when parameters are mixed or banner mode is on; leaving
			// never writes in those states.
			if (!MixedState && !_bannerScrollEnable)
			{
				UpdateStateVariable();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Presses are ignored unless the box is writable, the button is left and
			// IsControlLeftClicked is false.
			if (IsWriteable == true && e.Button == MouseButtons.Left && IsControlLeftClicked() == false)
			{
				_guts.OnMouseDown(e);
				_inMouse = true;
				_inDoubleMouse = false;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_inMouse == true)
			{
				_guts.OnMouseMove(e);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (IsWriteable == true && e.Button == MouseButtons.Left && IsControlLeftClicked() == false && _guts.SelectionLength == 0)
			{
				// The size of the last open form whose name contains the architect string is
				// passed to the keypad for placement. It stays empty if no such form is open.
				Size designSurface = Size.Empty;
				foreach (Form openForm in Application.OpenForms)
				{
					if (openForm.ToString().Contains("TeltaNexDesktop.SystemArchitect"))
					{
						designSurface = openForm.Size;
					}
				}
				FormTypes DeviceFormDisplay = TeltaNexApplication.DeviceFormDisplayMode;
				// In FormSSV display mode with a bound variable, the keypad supplies the new text,
				// which is committed at once. Otherwise the release goes to _guts only after a
				// press started here and no double click followed.
				if (DeviceFormDisplay == FormTypes.FormSSV && SV != null)
				{
					TeltaNexKeyPad keypad = new TeltaNexKeyPad(SV);
					keypad.CreateKeypadForm(PointToScreen(e.Location), designSurface, Text, ValueUnit);
					Text = keypad.Value;
					UpdateStateVariable();
				}
				else
				{
					if (_inMouse == true && _inDoubleMouse == false)
					{
						_guts.OnMouseUp(e);
						_inMouse = false;
					}
				}
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			_inDoubleMouse = true;
			_guts.OnMouseDoubleClick(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Banner mode swallows every dialog key by returning true. Otherwise a writable box
			// lets _guts handle the key first.
			if (_bannerScrollEnable == false)
			{
				if (IsWriteable == true)
				{
					if (_guts.ProcessDialogKey(keyData) == true)
					{
						return true;
					}
				}

				return base.ProcessDialogKey(keyData);
			}
			else
			{
				return true;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (_bannerScrollEnable == false)
			{
				if (IsWriteable == true)
				{
					_guts.OnKeyPress(e);
					// An Enter left unhandled by _guts runs OnLeave, which commits the edit
					// without moving focus.
					if ((e.Handled == false) && (e.KeyChar == '\r'))
					{
						OnLeave(e);
					}
				}
				base.OnKeyPress(e);
			}
		}

		#endregion Event Overrides

		#region Context Menu

		public override void SetupContextMenu()
		{
			// Banner mode leaves the menu unchanged. Otherwise any pending edit is committed
			// first. The Mixed State Editor item goes in before the base and _guts items, and only
			// for writable boxes with several parameters.
			if (_bannerScrollEnable == false)
			{
				if (IsWriteable == true && HasMultipleParameters == true)
				{
					ToolStripMenuItem mixedstate = new ToolStripMenuItem();
					mixedstate.Text = "Mixed State Editor";
					mixedstate.Click += MixedStateEditor;
					_contexMenuStrip.Items.Add(mixedstate);
				}
				UpdateStateVariable();
				base.SetupContextMenu();
				_guts.SetupContextMenu(_contexMenuStrip);
			}
		}

		private void MixedStateEditor(object sender, EventArgs e)
		{
			// The popup needs the items, caller and preference before Generate builds its
			// controls. It is shown modally and disposed after it closes.
			var p = new PopupMVSliders();

			// tell the popup (children) what to display
			p.StateVariableItems = StateVariableItems;

			// translate the list into controls
			p.CallingControl = this;
			p.ControlPreferrence = PreferredControl.TEXTBOX;
			p.Generate();

			// show the Popup as modal
			p.ShowDialog();
			p.Dispose();
		}

		#endregion Context Menu

		#region Property Flows

		public override ArrayList HiddenProperties
		{
			get
			{
				// Adds these names to the list that base.HiddenProperties returns.
				ArrayList al = base.HiddenProperties;
				al.Add("AccessibleDescription");
				al.Add("AccessibleName");
				al.Add("AccessibleRole");
				al.Add("RightToLeft");
				al.Add("AllowDrop");
				al.Add("ContextMenu");
				al.Add("Enabled");
				al.Add("ImeMode");
				al.Add("Locked");
				al.Add("CausesValidation");
				al.Add("Modifiers");
				al.Add("AutoScroll");
				al.Add("AutoScrollMargin");
				al.Add("AutoScrollMinSize");
				al.Add("Value");
				al.Add("Visible");
				al.Add("Cursor");
				al.Add("Tag");
				al.Add("DataBindings");
				al.Add("DynamicProperties");
				al.Add("Anchor");
				al.Add("Dock");
				al.Add("DockPadding");
				al.Add("BackgroundImage");
				al.Add("BackgroundImageInfo");

				return al;
			}
		}

		/// <summary>
		/// Hashtable.Add throws if base already stored any of these keys.
		/// </summary>
		public override void WriteProperties(Hashtable h)
		{
			base.WriteProperties(h);

			h.Add("Text", Text);
			h.Add("MaxLength", MaxLength.ToString());
			h.Add("Alignment", TextAlign.ToString());
			h.Add("BorderStyle", Border3DStyle.ToString());
			h.Add("Version", Version.ToString());
			h.Add("BannerScrollEnable", BannerScrollEnable.ToString());
			h.Add("BannerSpeed", BannerScrollSpeed.ToString());
		}

		/// <summary>
		/// Text and MaxLength fall back to "" and 32767, and the enums fall back to their current
		/// values. The banner keys are applied only when present, so property sets without them
		/// keep the current banner settings. Version is written but not read back.
		/// </summary>
		public override void ReadProperties(Hashtable h)
		{
			base.ReadProperties(h);

			Text = Safe.ToString(h["Text"], "");
			MaxLength = Safe.ToInt(h["MaxLength"], 32767);
			TextAlign = (HorizontalAlignment) Safe.ToEnum(typeof (HorizontalAlignment), h["Alignment"], TextAlign);
			Border3DStyle = (Border3DStyle) Safe.ToEnum(typeof (Border3DStyle), h["BorderStyle"], Border3DStyle);
			if (h.Contains("BannerScrollEnable"))
			{
				BannerScrollEnable = Safe.ToBool(h["BannerScrollEnable"]);
			}
			if (h.Contains("BannerSpeed"))
			{
				BannerScrollSpeed = (ScrollSpeed) Safe.ToEnum(typeof (ScrollSpeed), h["BannerSpeed"], BannerScrollSpeed);
			}
		}

		public override void MorphMe(TeltaNexControl srcCtrl)
		{
			base.MorphMe(srcCtrl);

			// set the default colors for a TextBox control.
			TextAlign = HorizontalAlignment.Center;
			Border3DStyle = Border3DStyle.Sunken;
			ForeColor = Color.Black;
			BackColor = Color.White;
		}

		#endregion Property Flows

		#region IHProHasTextBoxComp Members

		/*
		 * These are required the TELTANEX.VALRIBEX.Controls.Keypad.TeltaNexKeyPad to access the TextBox's controls.
		 */

		Graphics IHProHasTextBoxComp.CreateGraphics()
		{
			return base.CreateGraphics();
		}

		#endregion IHProHasTextBoxComp Members
	}

	#region AvbStreamIdTextBox

	[ToolboxBitmap(typeof (resfinder), "TELTANEX.VALRIBEX.Controls.Images.TextBox.bmp")]
	[TELTANEX.VALRIBEX.Controls.TeltaNexInvisibleControl]
	[ToolboxName("AVB Stream ID Text Box")]
	[Designer(typeof (TeltaNexBaseDesigner))]
	public class AvbStreamIdTextBox : TeltaNexTextBox
	{
		public AvbStreamIdTextBox()
		{
		}

		/// <summary>
		/// The typed id is written only when it is non-empty, passes ValidateStreamIDMode and is
		/// not reported taken by CheckIfStreamIDIsAlreadyTaken. Otherwise the box reverts to the
		/// current value. Indicators are reset and the box repainted in both cases.
		/// </summary>
		public override void UpdateStateVariable()
		{
			string stVal = SVString;

			// validate the new string, the format is eui64 seperated by :
			if (_guts.Text != "" && EthernetAVUtilities.ValidateStreamIDMode(_guts.Text) &&
			    !EthernetAVUtilities.CheckIfStreamIDIsAlreadyTaken(_guts.Text, null))
			{
				SVString = _guts.Text;
			}
			else
			{
				// if not set it back to what it was, so they can re-scan the devices...
				_guts.Text = stVal;
			}
			_guts.ResetIndicators();
			InvalidateEx();
		}
	}

	#endregion AvbStreamIdTextBox
}
