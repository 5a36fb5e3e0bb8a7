/*
 * A momentary push button for control panels. A left press marks the button pressed, starts the
 * base class timer and, in bump mode, moves the primary state variable up or down by a percentage
 * of its range. Mouse-up, losing focus or the timer elapsing writes the off value back. It extends
 * the on/off button with a multi-line mode that draws a secondary label under the primary one.
 * Bump up and bump down are kept mutually exclusive through undoable property changes. Secondary
 * indication items and the extra settings persist through the XML complex properties and the
 * property hashtable, and their images are registered when marked.
 */
using System;
using System.ComponentModel;
using System.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using System.Xml;
using System.Collections;
using TELTANEX.VALRIBEX.Storage;
using Foundation;
using Foundation.Interfaces;
using Foundation.Attributes;
using Utilities.ViewModels;
using EventLog;
using Utilities;
using System.Reflection;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// The momentary button is a pushbutton that sends a statevariable a value when being pushed.
	/// </summary>
	[TeltaNexControl]
	[Designer(typeof(TeltaNexBaseDesigner))]
	[ToolboxName("Button - Momentary")]
	[ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.ButtonMomentary.png")]
	[Description("Momentary Button Control")]
	[ToolboxOrder(33)]
	public class TeltaNexMomentaryButton : TeltaNexOnOffButton, IHProStateIndicationControl
	{
		private const string DefaultText = "Button";

		private ImageInfoItem	m_ImageInfo = new ImageInfoItem();
		/// <summary>
		/// Set on a writable left press outside design mode. It is cleared on mouse-up, timer
		/// elapse and lost focus, and OnLostFocus acts only while it is still set.
		/// </summary>
		private bool		buttonPressed;
		/// <summary>
		/// Set by OnMouseCaptureChanged when Ctrl is held. The next left press only clears it: no
		/// pressed flag, no timer, no bump and no redraw.
		/// </summary>
		private bool ctrlDown;
		/// <summary>
		/// Chooses between the base drawing and DrawMultiLineItem. It also decides how the On/Off
		/// primary setters store items and whether the secondary properties are hidden.
		/// </summary>
		private bool _isMultiLine;

		/// <summary>
		/// Held as text. The Bumppercent setter only accepts integers 1 to 100, and OnMouseDown
		/// parses it as a double at press time.
		/// </summary>
		private string _bumpPercent = "5";
		/// <summary>
		/// In multi-line mode these supply only the lower label's text and color; their backing
		/// color and image are not drawn.
		/// </summary>
		protected StateIndicationItem _onSecondaryIndicationItem;
		protected StateIndicationItem _offSecondaryIndicationItem;

		/// <summary>
		/// IsBumpUp and IsBumpDown switch each other off, so at most one of these stays true after
		/// either setter runs.
		/// </summary>
		private bool _isbumpUp;
		private bool _isbumpDown;
		/// <summary>
		/// Font of the lower label in DrawMultiLineItem.
		/// </summary>
		private Font _secondaryTextFont = new System.Drawing.Font("Estrangelo Edessa", 8.0F, System.Drawing.FontStyle.Regular);

		/// <summary>
		/// The call order matters. Off the panel, the size is read from the on item's backing
		/// image, which only exists after InitializeStateIndications has run.
		/// </summary>
		public TeltaNexMomentaryButton()
		{
			InitializeComponent();

			// Control types this button can morph from or into; see MorphMe for the ones it copies
			// settings from.
			_SupportedMorphTypes = new Type[]
				{
					typeof(TeltaNexButton),
					typeof(TeltaNexBtnList),
					typeof(TeltaNexCheckBox),
					typeof(TeltaNexOnOffButton),
					typeof(TeltaNexLatchingButton)
				};
			InitializeStateIndications();
			// The 66 x 20 size matches the blank button image InitializeStateIndications picks for
			// this case.
			if (CreatingControlOnCCPanel)
			{
				Size = new Size(66, 20);
				Font = new Font("Estrangelo Edessa", 8.0F, FontStyle.Bold);
			}
			else
				Size = new System.Drawing.Size(this.stateIndicatorOnItem.BackingImage.Size.Width, this.stateIndicatorOnItem.BackingImage.Size.Height);
			HelpLink = "Button_-_Momentary.htm";
		}

		/// <summary>
		/// Builds six items: primary on/off, secondary on/off and flash on/off. Panel buttons share
		/// one blank image and rely on backing colors and ON/OFF labels. Other buttons use distinct
		/// up/down images with empty labels and transparent backing, so the image alone shows the
		/// state.
		/// </summary>
		protected override void InitializeStateIndications()
		{
			ImageLibrarian il = ImageLibrarian.Instance;
			ImageInfoItem ON;
			ImageInfoItem OFF;

			// The ON and OFF image infos chosen here are shared by the primary, secondary and
			// flash item of the same polarity.
			if (CreatingControlOnCCPanel)
			{
				ON = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL);
				OFF = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL);
			}
			else
			{
				ON = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.ButtonOnDown.png", ResType.THIS_DLL);
				OFF = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.ButtonOffUp.png", ResType.THIS_DLL);
			}

			if (CreatingControlOnCCPanel)
			{
				stateIndicatorOnItem = new StateIndicationItem();
				this.stateIndicatorOnItem.StateName = "ON";
				this.stateIndicatorOnItem.LabelText = "ON";
				this.stateIndicatorOnItem.LabelColor = Color.WhiteSmoke;
				this.stateIndicatorOnItem.BackingColor = Color.LimeGreen;
				this.stateIndicatorOnItem.BackingImageInfo = ON;
				// Every item built in this method gets "1" as its ObsoleteStateValue, in both
				// branches.
				this.stateIndicatorOnItem.ObsoleteStateValue = "1";

				stateIndicatorOffItem = new StateIndicationItem();
				this.stateIndicatorOffItem.StateName = "OFF";
				this.stateIndicatorOffItem.LabelText = "OFF";
				this.stateIndicatorOffItem.LabelColor = Color.WhiteSmoke;
				this.stateIndicatorOffItem.BackingColor = Color.DimGray;
				this.stateIndicatorOffItem.BackingImageInfo = OFF;
				this.stateIndicatorOffItem.ObsoleteStateValue = "1";

				this._onSecondaryIndicationItem = new StateIndicationItem();
				this._onSecondaryIndicationItem.StateName = "On";
				this._onSecondaryIndicationItem.LabelText = "ON";
				// Secondary items are marked as unable to take a backing image or color. The panel
				// defaults differ from the primary item only in these flags and the state name's
				// case.
				this._onSecondaryIndicationItem.CanBackingImage = false;
				this._onSecondaryIndicationItem.CanBackingColor = false;
				this._onSecondaryIndicationItem.LabelColor = Color.WhiteSmoke;
				this._onSecondaryIndicationItem.BackingColor = Color.LimeGreen;
				this._onSecondaryIndicationItem.BackingImageInfo = ON;
				this._onSecondaryIndicationItem.ObsoleteStateValue = "1";

				this._offSecondaryIndicationItem = new StateIndicationItem();
				this._offSecondaryIndicationItem.StateName = "Off";
				this._offSecondaryIndicationItem.LabelText = "OFF";
				this._offSecondaryIndicationItem.CanBackingImage = false;
				this._offSecondaryIndicationItem.CanBackingColor = false;
				this._offSecondaryIndicationItem.LabelColor = Color.WhiteSmoke;
				this._offSecondaryIndicationItem.BackingColor = Color.DimGray;
				this._offSecondaryIndicationItem.BackingImageInfo = OFF;
				this._offSecondaryIndicationItem.ObsoleteStateValue = "1";

				this.stateIndicatorFlashOnItem = new StateIndicationItem();
				this.stateIndicatorFlashOnItem.StateName = "Flash On";
				this.stateIndicatorFlashOnItem.LabelText = "ON";
				this.stateIndicatorFlashOnItem.LabelColor = Color.WhiteSmoke;
				this.stateIndicatorFlashOnItem.BackingColor = Color.YellowGreen;
				this.stateIndicatorFlashOnItem.BackingImageInfo = ON;
				this.stateIndicatorFlashOnItem.ObsoleteStateValue = "1";

				this.stateIndicatorFlashOffItem = new StateIndicationItem();
				this.stateIndicatorFlashOffItem.StateName = "Flash Off";
				this.stateIndicatorFlashOffItem.LabelText = "OFF";
				this.stateIndicatorFlashOffItem.LabelColor = Color.WhiteSmoke;
				this.stateIndicatorFlashOffItem.BackingColor = Color.LightGray;
				this.stateIndicatorFlashOffItem.BackingImageInfo = OFF;
				this.stateIndicatorFlashOffItem.ObsoleteStateValue = "1";
				// Returning here keeps the non-panel defaults below from overwriting the panel
				// items.
				return;
			}

			// Non-panel defaults: empty label text and a transparent backing let the up/down
			// images carry the look.
			stateIndicatorOnItem = new StateIndicationItem();
			this.stateIndicatorOnItem.StateName = "On";
			this.stateIndicatorOnItem.LabelText = "";
			this.stateIndicatorOnItem.LabelColor = Color.LightGray;
			this.stateIndicatorOnItem.BackingColor = Color.Transparent;
			this.stateIndicatorOnItem.BackingImageInfo = ON;
			this.stateIndicatorOnItem.ObsoleteStateValue = "1";

			stateIndicatorOffItem = new StateIndicationItem();
			this.stateIndicatorOffItem.StateName = "Off";
			this.stateIndicatorOffItem.LabelText = "";
			this.stateIndicatorOffItem.LabelColor = Color.LightGray;
			this.stateIndicatorOffItem.BackingColor = Color.Transparent;
			this.stateIndicatorOffItem.BackingImageInfo = OFF;
			this.stateIndicatorOffItem.ObsoleteStateValue = "1";

			this._onSecondaryIndicationItem = new StateIndicationItem();
			this._onSecondaryIndicationItem.StateName = "On";
			this._onSecondaryIndicationItem.LabelText = "";
			this._onSecondaryIndicationItem.CanBackingImage = false;
			this._onSecondaryIndicationItem.CanBackingColor = false;
			this._onSecondaryIndicationItem.LabelColor = Color.LightGray;
			// The secondary backing colors are stored even though DrawMultiLineItem never paints
			// them.
			this._onSecondaryIndicationItem.BackingColor = Color.Green;
			this._onSecondaryIndicationItem.BackingImageInfo = ON;
			this._onSecondaryIndicationItem.ObsoleteStateValue = "1";
			this._offSecondaryIndicationItem = new StateIndicationItem();
			this._offSecondaryIndicationItem.StateName = "Off";
			this._offSecondaryIndicationItem.LabelText = "";
			this._offSecondaryIndicationItem.CanBackingImage = false;
			this._offSecondaryIndicationItem.CanBackingColor = false;
			this._offSecondaryIndicationItem.LabelColor = Color.LightGray;
			this._offSecondaryIndicationItem.BackingColor = Color.DarkGray;
			this._offSecondaryIndicationItem.BackingImageInfo = OFF;
			this._offSecondaryIndicationItem.ObsoleteStateValue = "1";

			this.stateIndicatorFlashOnItem = new StateIndicationItem();
			this.stateIndicatorFlashOnItem.StateName = "Flash On";
			this.stateIndicatorFlashOnItem.LabelText = "";
			this.stateIndicatorFlashOnItem.LabelColor = Color.LightGray;
			this.stateIndicatorFlashOnItem.BackingColor = Color.Transparent;
			this.stateIndicatorFlashOnItem.BackingImageInfo = ON;
			this.stateIndicatorFlashOnItem.ObsoleteStateValue = "1";

			this.stateIndicatorFlashOffItem = new StateIndicationItem();
			this.stateIndicatorFlashOffItem.StateName = "Flash Off";
			this.stateIndicatorFlashOffItem.LabelText = "";
			this.stateIndicatorFlashOffItem.LabelColor = Color.LightGray;
			this.stateIndicatorFlashOffItem.BackingColor = Color.Transparent;
			this.stateIndicatorFlashOffItem.BackingImageInfo = OFF;
			this.stateIndicatorFlashOffItem.ObsoleteStateValue = "1";
		}

		/// <summary>
		/// Starts with an empty StateVariableItems array. OnMouseUp checks its length, so code that
		/// reads it sees an array, not null.
		/// </summary>
		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// TeltaNexMomentaryButton
			// 
			this.Name = "TeltaNexMomentaryButton";
			this.StateVariableItems = new TELTANEX.VALRIBEX.Controls.StateVariableItem[0];
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Reported version is fixed at 1.2 and kept out of the property grid and designer
		/// serialization.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override double Version
		{
			get
			{
				return 1.2;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string HappyClassName
		{
			get
			{
				return "Button - Momentary";
			}
		}

		/// <summary>
		/// Passes straight through to the base size. The override only adds a default of 68,46 and
		/// keeps the size out of copy/paste.
		/// </summary>
		[DefaultValue(typeof(Size), "68,46")]
		[TeltaNexCopyPasteProperty(false)]
		public override Size ControlSize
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

		/// <summary>
		/// Enabling multi-line grows a control whose client height is exactly 20 to a height of 60.
		/// The change goes through the Caretaker, so it can be undone. Disabling multi-line does
		/// not shrink the control back.
		/// </summary>
		[Category("				Button")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("Button")]
		[Description("The buttons text.")]
		[Browsable(true)]
		[DisplayName("Multi-line")]
		[PropertyOrder(600)]
		public bool IsMultiLine
		{
			get
			{
				return _isMultiLine;
			}
			set
			{
				// Acting only on a real change keeps repeated assignments from queuing extra undo
				// steps or redraws.
				if (value != _isMultiLine)
				{
					_isMultiLine = value;
					if (_isMultiLine)
					{
						// For example, a panel button created at 66 x 20 queues Height 20 to 60
						// when multi-line is switched on. A button already resized to 30 keeps its
						// height.
						if (this.ClientRectangle.Height == 20)
						{
							PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
							PropertyDescriptor pd = pdc.Find("Height", false);
							Foundation.Caretaker.Instance.AddExecute(new UndoPropertyChange(this, pd, this.Height, 60, "Height"));
						}
					}
					InvalidateEx();
				}
			}
		}
		/// <summary>
		/// Turning bump up on while bump down is set queues an undoable change that sets IsBumpDown
		/// to false. That nested setter sees both flags no longer true, so it does not bounce back.
		/// </summary>
		[DefaultValue("Button")]
		[PropertyOrder(700)]
		[DisplayName("Bump up")]
		[Description("The buttons text.")]
		[Browsable(true)]
		[Category("				Button")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool IsBumpUp
		{
			get
			{
				return _isbumpUp;
			}
			set
			{
				if (value != _isbumpUp)
				{
					_isbumpUp = value;
					// By this point _isbumpUp is already true, so only the other flag needs
					// clearing.
					if (_isbumpUp && _isbumpDown)
					{
						PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
						PropertyDescriptor pd = pdc.Find("IsBumpDown", false);
						Foundation.Caretaker.Instance.AddExecute(new UndoPropertyChange(this, pd, this.IsBumpDown, false, "IsBumpDown"));
					}

					InvalidateEx();
				}
			}
		}
		/// <summary>
		/// Mirror of IsBumpUp. Turning bump down on clears bump up through the Caretaker so the
		/// pair stays exclusive.
		/// </summary>
		[PropertyOrder(800)]
		[DisplayName("Bump Down")]
		[Description("The buttons text.")]
		[Browsable(true)]
		[Category("				Button")]
		[DefaultValue("Button")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool IsBumpDown
		{
			get
			{
				return _isbumpDown;
			}
			set
			{
				if (value != _isbumpDown)
				{
					_isbumpDown = value;
					if (_isbumpDown && _isbumpUp)
					{
						PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
						PropertyDescriptor pd = pdc.Find("IsBumpUp", false);
						Foundation.Caretaker.Instance.AddExecute(new UndoPropertyChange(this, pd, this.IsBumpUp, false, "IsBumpUp"));
					}
					InvalidateEx();
				}
			}
		}
		/// <summary>
		/// Only strings that parse as an integer from 1 to 100 replace the stored value. "10" is
		/// taken, while "150", "0", "abc" or null leave the previous value. The control redraws in
		/// every case.
		/// </summary>
		[Category("				Button")]
		[Browsable(true)]
		[Description("The buttons text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("Button")]
		[PropertyOrder(800)]
		[DisplayName("Bump %")]

		public string Bumppercent
		{
			get
			{
				return _bumpPercent;
			}
			set
			{
				string old = _bumpPercent;
				int temp;
				// int.TryParse returns false for null or non-numeric text, which falls to the else
				// branch and keeps the old value.
				if (int.TryParse(value, out temp))
				{
					// Out-of-range integers are ignored silently, with no exception and no change.
					if (temp > 0 && temp <= 100)
						_bumpPercent = value;
				}
				else
				{
					_bumpPercent = old;
				}

				InvalidateEx();
			}
		}
		/// <summary>
		/// The primary font is the control's own Font. DrawMultiLineItem uses it for the upper
		/// label.
		/// </summary>
		[DefaultValue(typeof(Font), "Microsoft Sans Serif")]
		[TypeConverter(typeof(TeltaNexFontContverter))]
		[Description("The font of the primary text.")]
		[Editor(typeof(System.Drawing.Design.FontEditor), typeof(UITypeEditor))]
		[Category("				Button")]
		[DisplayName("Primary Font")]
		[PropertyOrder(400)]
		public override Font LabelFont
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Used only for the lower label in multi-line mode, and hidden from the grid otherwise by
		/// DynamicHiddenProperties.
		/// </summary>
		[Editor(typeof(System.Drawing.Design.FontEditor), typeof(UITypeEditor))]
		[Category("				Button")]
		[DisplayName("Secondary Font")]
		[PropertyOrder(401)]
		[Description("The font of the secondary text.")]
		[DefaultValue(typeof(Font), "Microsoft Sans Serif")]
		[TypeConverter(typeof(TeltaNexFontContverter))]
		public Font SecondaryTextFont
		{
			get
			{
				return this._secondaryTextFont;
			}
			set
			{
				_secondaryTextFont = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// In multi-line mode the setter stores a new item built from the value, recentres the text
		/// and redraws. Otherwise it defers to the on/off base setter.
		/// </summary>
		[Category("				Button")]
		[DisplayName("On Primary Indication")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Sets the Button Label, Label Color, Background Color, and Background Image for the On State.")]
		[Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
		[PropertyOrder(402)]
		[TeltaNexCopyPasteProperty(true)]
		[IosFriendly]
		[TypeConverter(typeof(IHProStateIndicationConverter))]
		public override StateIndicationItem OnStateIndicationItem
		{
			get
			{
				return this.stateIndicatorOnItem;
			}
			set
			{
				if (_isMultiLine)
				{
					this.stateIndicatorOnItem = new StateIndicationItem(value);
					UpdateTextOffset();
					InvalidateEx();
				}
				else
					base.OnStateIndicationItem = value;
			}
		}
		/// <summary>
		/// Always stores a new item built from the value, then recentres text and redraws, whether
		/// or not multi-line is on.
		/// </summary>
		[Category("				Button")]
		[DisplayName("On Secondary Indication")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Sets the Button Label, Label Color, Background Color, and Background Image for the On State.")]
		[Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
		[PropertyOrder(403)]
		[TeltaNexCopyPasteProperty(true)]
		[IosFriendly]
		[TypeConverter(typeof(IHProStateIndicationConverter))]
		public StateIndicationItem OnSecondaryIndicationItem
		{
			get
			{
				return this._onSecondaryIndicationItem;
			}
			set
			{
				this._onSecondaryIndicationItem = new StateIndicationItem(value);
				UpdateTextOffset();
				InvalidateEx();
			}
		}
		/// <summary>
		/// Off counterpart of OnStateIndicationItem, with the same multi-line/base split.
		/// </summary>
		[Category("				Button")]
		[DisplayName("Off Primary Indication")]
		[Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Sets the Button Label, Label Color, Background Color, and Background Image for the Off State.")]
		[PropertyOrder(404)]
		[TeltaNexCopyPasteProperty(true)]
		[IosFriendly]
		[TypeConverter(typeof(IHProStateIndicationConverter))]
		public override StateIndicationItem OffStateIndicationItem
		{
			get
			{
				return this.stateIndicatorOffItem;
			}
			set
			{
				if (_isMultiLine)
				{
					this.stateIndicatorOffItem = new StateIndicationItem(value);
					UpdateTextOffset();
					InvalidateEx();
				}
				else
					base.OffStateIndicationItem = value;
			}
		}
		/// <summary>
		/// Off counterpart of OnSecondaryIndicationItem, always building a new item from the value.
		/// </summary>
		[Category("				Button")]
		[DisplayName("Off Secondary Indication")]
		[Editor("TELTANEX.VALRIBEX.Controls.StateIndicationEditor", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Sets the Button Label, Label Color, Background Color, and Background Image for the Off State.")]
		[PropertyOrder(405)]
		[TeltaNexCopyPasteProperty(true)]
		[IosFriendly]
		[TypeConverter(typeof(IHProStateIndicationConverter))]
		public StateIndicationItem OffSecondaryIndicationItem
		{
			get
			{
				return this._offSecondaryIndicationItem;
			}
			set
			{
				this._offSecondaryIndicationItem = new StateIndicationItem(value);
				UpdateTextOffset();
				InvalidateEx();
			}
		}
		/// <summary>
		/// Centres the default text size inside the control. For example, width 66 with text 30
		/// wide gives X = 18; height 60 with text 14 high gives Y = 23. The int cast truncates any
		/// half pixel.
		/// </summary>
		private new void UpdateTextOffset()
		{
			SizeF bounds = ComputeDefaultTextSize(null);
			textOffset.X = (int)((this.Width - bounds.Width) / 2);
			textOffset.Y = (int)((this.Height - bounds.Height) / 2);
		}


		/// <summary>
		/// Timeout path: clears the pressed flag and writes the off value, except in bump mode.
		/// Unlike mouse-up, it writes it when the off value is empty, and it leaves m_state alone.
		/// </summary>
		public override void TimeTimerEvent(object Sender, System.Timers.ElapsedEventArgs e)
		{
			// The timer is stopped before the pressed state is cleared.
			base.StopTimeTimer();

			buttonPressed = false;
			// In bump mode the variable was already changed on press, so nothing is written on
			// timeout. Unlike mouse-up, an empty off value is still written here.
			if (!_isbumpUp && !_isbumpDown)
				SVString = m_OffValue;
			InvalidateEx();
		}

		/// <summary>
		/// Specialization of method to include SV object classID check for bump up/down buttons.
		/// </summary>
		public override bool SVIsCompatable(StateVariable sv)
		{
			// The check applies only in bump mode. A null state variable passes, and only the
			// Success flag of the guard result is returned, so the explanation text goes no
			// further.
			if (_isbumpDown || _isbumpUp)
			{
				if (sv != null && sv.ClassID != 110)
					return new GuardMethodResults(ResultConclusion.Failure, new SimpleExplanation("Bump up/down facility is not supported for this SV.")).Success;
			}
			return new GuardMethodResults(ResultConclusion.Success).Success;
		}

		/// <summary>
		/// Points the primary and flash on/off items back at the blank 66 x 20 image, leaving the
		/// secondary items alone. It then redraws and refreshes the four matching property grid
		/// rows.
		/// </summary>
		protected override void ResetImages(object sender, System.EventArgs e)
		{
			ImageLibrarian il = ImageLibrarian.Instance;
			this.stateIndicatorOnItem.BackingImageInfo = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL);
			this.stateIndicatorOffItem.BackingImageInfo = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL);
			this.stateIndicatorFlashOnItem.BackingImageInfo = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL);
			this.stateIndicatorFlashOffItem.BackingImageInfo = il.LookupResource("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png", ResType.THIS_DLL);

			this.InvalidateEx();
			RefreshPropertyGrid("OnStateIndicationItem");
			RefreshPropertyGrid("OffStateIndicationItem");
			RefreshPropertyGrid("FlashOnStateIndicationItem");
			RefreshPropertyGrid("FlashOffStateIndicationItem");
		}

		#region Mouse actions
		/// <summary>
		/// In bump mode the current value is read before base.OnMouseDown runs. If there is no
		/// primary state variable, the method returns without calling the base at all.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			int old = 0; // to be used for bump up/down calculation.
			try
			{
				if (this._isbumpUp || this._isbumpDown)
				{
					StateVariable sv = GetPrimarySV();
					if (sv == null)
						return;
					// The unboxing cast throws InvalidCastException for a non-int value. The catch
					// below logs it, and the press continues with old still 0.
					old = (int)sv.Value;
				}
			}
			catch (InvalidCastException ex)
			{
				TeltaNexLog.Log(0, logType.ERROR, logCategory.SYSTEM, logPriority.LOW, System.DateTime.Now, "SV has got Unexpected Value", ex.Message);
			}

			base.OnMouseDown(e);

			if (this.IsWriteable)
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Left && !DesignMode)
				{
					// A Ctrl-held press is swallowed once: the flag is cleared and nothing else
					// happens for this click.
					if (ctrlDown)
					{
						ctrlDown = false;
					}
					else
					{
						buttonPressed = true;
						base.StartTimeTimer();		// has to be after base class:OnMouseDown call or else there will be no delay.
						try
						{
							if (_isbumpUp)
							{
								double d;
								// The TryParse result is ignored; the Bumppercent setter only ever
								// stores integer text from 1 to 100.
								double.TryParse(_bumpPercent, out d);
								// Step size is the inclusive range times the percent, rounded half
								// up. For Min 0, Max 99 and "5": 100 * 5 / 100 = 5.0, + 0.5 = 5.5,
								// truncated to 5. For Max 255: 256 * 0.05 = 12.8, + 0.5 = 13.3,
								// giving 13.
								long inc = (long)(0.5 + (((int)GetPrimarySV().Max) - ((int)GetPrimarySV().Min) + 1) * d / 100.0);
								GetPrimarySV().Value = (int)(old + inc);
								// Listeners are notified of the new value as a local change.
								GetPrimarySV().FireChangeNotification(this, eSvChangeType.LOCAL_CHANGE);
							}
							else if (_isbumpDown)
							{
								double d;
								double.TryParse(_bumpPercent, out d);
								// Same step as bump up, subtracted from the value captured before
								// the base call.
								long inc = (long)(0.5 + (((int)GetPrimarySV().Max) - ((int)GetPrimarySV().Min) + 1) * d / 100.0);
								GetPrimarySV().Value = (int)(old - inc);
								GetPrimarySV().FireChangeNotification(this, eSvChangeType.LOCAL_CHANGE);
							}
						}
						catch (InvalidCastException ex)
						{
							TeltaNexLog.Log(0, logType.ERROR, logCategory.SYSTEM, logPriority.LOW, System.DateTime.Now, "Bump button SV has got Unexpected Value", ex.Message);
						}

						InvalidateEx();
					}
				}
			}
		}

		/// <summary>
		/// Changes state on mouse event.
		/// </summary>
		public override void UserChangeState()
		{
			// In bump mode this only toggles m_state locally, stopping the timer on the way to 0
			// and starting it on the way to 1 if it is not running. No value is written.
			if (this._isbumpUp || this._isbumpDown)
			{
				if (m_state == 1)
				{
					if (timerStarted)
						StopTimeTimer();
					m_state = 0;
				}
				else
				{
					if (!timerStarted)
						StartTimeTimer();	// has to be after base class:OnMouseDown call or else there will be no delay.
					m_state = 1;
				}
				InvalidateEx();
			}
			else
				base.UserChangeState();
		}

		/// <summary>
		/// The base handler runs first. Then any writable left release clears the press and ends in
		/// m_state 0.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (this.IsWriteable)
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Left && !DesignMode)
				{
					buttonPressed = false;

					if (StateVariableItems.Length == 0)
					{
						m_state = 0;
					}
					// The off value is written only outside bump mode and only when it is
					// non-empty. The timer path writes it even when empty.
					if (!_isbumpDown && !_isbumpUp && !string.IsNullOrEmpty(m_OffValue))
					{
						SVString = m_OffValue;
					}
					m_state = 0;
					InvalidateEx();
				}
			}
		}

		/// <summary>
		/// 17 is the Win32 virtual-key code for Ctrl. The 0x8000 bit of GetAsyncKeyState is set
		/// while the key is down, which arms ctrlDown for the next press.
		/// </summary>
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);

			if (this.IsWriteable)
			{
				if (!DesignMode && ((TeltaNexControl.GetAsyncKeyState(17) & 0x8000) == 0x8000))
					ctrlDown = true;
			}
		}

		/// <summary>
		/// Ends a press that never got its mouse-up. The off value is written under the same
		/// conditions as OnMouseUp, and the control returns to state 0.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			if (this.IsWriteable)
			{
				if (!DesignMode)
				{
					// Without a pending press, focus loss changes nothing.
					if (buttonPressed)
					{
						buttonPressed = false;
						if (!_isbumpUp && !_isbumpDown && !string.IsNullOrEmpty(m_OffValue))
						{
							SVString = m_OffValue;
						}
						m_state = 0;
						InvalidateEx();
					}
				}
			}
		}
		#endregion

		#region Reflection
		#region Dynamic Hidden Properties
		/// <summary>
		/// Adds Action and TimerInterval to whatever list the base returns. FactoryHiddenProperties
		/// below adds the same two names.
		/// </summary>
		public override System.Collections.ArrayList HiddenProperties
		{
			get
			{
				ArrayList tmpAL = base.HiddenProperties;

				tmpAL.Add("Action");
				tmpAL.Add("TimerInterval");
				return tmpAL;
			}
		}

		public override System.Collections.ArrayList FactoryHiddenProperties
		{
			get
			{
				ArrayList tmpAL = base.FactoryHiddenProperties;

				tmpAL.Add("Action");
				tmpAL.Add("TimerInterval");
				return tmpAL;
			}
		}

		/// <summary>
		/// Secondary items and font are hidden unless multi-line is on. Bump properties are hidden
		/// when a primary state variable exists and its ClassID is not 110. With no variable bound
		/// they stay visible, matching SVIsCompatable.
		/// </summary>
		public override ArrayList DynamicHiddenProperties
		{
			get
			{
				ArrayList properties = base.DynamicHiddenProperties;

				if (!_isMultiLine)
				{
					properties.Add("OffSecondaryIndicationItem");
					properties.Add("OnSecondaryIndicationItem");
					properties.Add("SecondaryTextFont");
				}

				TELTANEX.VALRIBEX.Storage.StateVariable sv = GetPrimarySV();
				if (sv != null && sv.ClassID != 110)
				{
					properties.Add("IsBumpDown");
					properties.Add("IsBumpUp");
					properties.Add("Bumppercent");
				}

				return properties;
			}
		}

		#endregion
		#endregion // Reflection method.

		#region Drawing methods
		/// <summary>
		/// Draws the state indicator given the 'On' flag value
		/// </summary>
		/// <param name="dc">Graphics context for rendering.</param>
		/// <param name="rect">Target rectangle of the state indicator</param>
		/// <param name="stringFormat">Parameters for the label rendering</param>
		public override void DrawButton(int state, Graphics dc, Rectangle rect, StringFormat stringFormat)
		{
			// Single-line buttons use the base drawing unchanged.
			if (!_isMultiLine)
			{
				base.DrawButton(state, dc, rect, stringFormat);
				return;
			}

			// The flash item is drawn, single-line, when flashInPhase and timerEventTriggered
			// agree (both true or both false). Otherwise the two-line item is drawn. States other
			// than 0 and 1 draw only the focus rectangle.
			if (state == 1)
			{
				if (flashInPhase)
				{
					if (timerEventTriggered)
					{
						SolidBrush lb = new SolidBrush(this.stateIndicatorFlashOnItem.LabelColor);
						DrawIndicationItem(stateIndicatorFlashOnItem, dc, rect, stringFormat, lb);
					}
					else
						DrawMultiLineItem(stateIndicatorOnItem, _onSecondaryIndicationItem, dc, rect, stringFormat);
				}
				else
				{
					if (!timerEventTriggered)
					{
						SolidBrush lb = new SolidBrush(this.stateIndicatorFlashOnItem.LabelColor);
						DrawIndicationItem(stateIndicatorFlashOnItem, dc, rect, stringFormat, lb);
					}
					else
						DrawMultiLineItem(stateIndicatorOnItem, _onSecondaryIndicationItem, dc, rect, stringFormat);
				}
			}
			else if (state == 0)
			{
				if (flashInPhase)
				{
					if (timerEventTriggered)
					{
						SolidBrush lb = new SolidBrush(this.stateIndicatorFlashOffItem.LabelColor);
						DrawIndicationItem(stateIndicatorFlashOffItem, dc, rect, stringFormat, lb);
					}
					else
						DrawMultiLineItem(stateIndicatorOffItem, _offSecondaryIndicationItem, dc, rect, stringFormat);
				}
				else
				{
					if (!timerEventTriggered)
					{
						SolidBrush lb = new SolidBrush(this.stateIndicatorFlashOffItem.LabelColor);
						DrawIndicationItem(stateIndicatorFlashOffItem, dc, rect, stringFormat, lb);
					}
					else
						DrawMultiLineItem(stateIndicatorOffItem, _offSecondaryIndicationItem, dc, rect, stringFormat);
				}
			}
			// DRAW FOCUS RECTANGLE
			if (SeeFocus && this.Focused)
			{
				// The focus rectangle, inset 4 pixels on each side, is skipped when the entry
				// assembly has the name checked here.
				if (Assembly.GetEntryAssembly().GetName().Name != "BandManager")
				{
					Rectangle r = new Rectangle(0, 0, Width, Height);
					r.Inflate(-4, -4);
					ControlPaint.DrawFocusRectangle(dc, r);
				}
			}
		}

		/// <summary>
		/// Fills the backing color, then draws the backing image at 0.09f. The upper area starts 5
		/// pixels down and spans two thirds of the height; the lower area starts at two thirds and
		/// spans one third. Both are then inset 5 pixels on each side.
		/// </summary>
		void DrawMultiLineItem(StateIndicationItem primaryItem, StateIndicationItem secondaryItem, Graphics dc, Rectangle rect, StringFormat stringFormat)
		{
			dc.FillRectangle(new SolidBrush(primaryItem.BackingColor), rect);
			if (primaryItem.BackingImage != null)
			{
				DrawImageUsingDrawState(dc, primaryItem.BackingImage, rect, 0.09f);
			}

			Rectangle upperRect = new Rectangle(rect.X, (rect.Y + 5), rect.Width, (int)((double)rect.Height * (2.0f / 3.0f)));

			// For a 0,0,66,60 rect: the upper area is (0,5,66,40) and the lower is (0,40,66,20).
			// After Inflate(-5,-5) they become (5,10,56,30) and (5,45,56,10).
			Rectangle lowerRect = new Rectangle(rect.X, (rect.Y + ((int)((double)rect.Height * (2.0f / 3.0f)))), rect.Width, (rect.Height / 3));

			upperRect.Inflate(-5, -5);
			lowerRect.Inflate(-5, -5);

			dc.DrawString(primaryItem.LabelText, LabelFont, new SolidBrush(primaryItem.LabelColor), upperRect, stringFormat);
			// Only the secondary item's label text and color are used; its backing color and image
			// are not drawn.
			dc.DrawString(secondaryItem.LabelText, this._secondaryTextFont, new SolidBrush(secondaryItem.LabelColor), lowerRect, stringFormat);

		}


		#endregion  // Drawing method.

		#region Morphing Function
		/// <summary>
		/// A latching source is tested first, so it takes the first branch even if it would also
		/// pass the on/off test. It copies the on value and four items. An on/off source also
		/// copies the off value and then reskins each item with the blank image and fixed colors.
		/// base.MorphMe runs last in both cases.
		/// </summary>
		public override void MorphMe(TeltaNexControl srcCtrl)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			if (srcCtrl is TeltaNexLatchingButton)
			{

				TeltaNexLatchingButton ctrl = (TeltaNexLatchingButton)srcCtrl;

				OnValue = ctrl.OnValue;

				OnStateIndicationItem = ctrl.OnStateIndicationItem;
				OffStateIndicationItem = ctrl.OffStateIndicationItem;

				FlashOnStateIndicationItem = ctrl.FlashOnStateIndicationItem;
				FlashOffStateIndicationItem = ctrl.FlashOffStateIndicationItem;
			}
			else if (srcCtrl is TeltaNexOnOffButton)
			{
				TeltaNexOnOffButton ctrl = (TeltaNexOnOffButton)srcCtrl;

				OnValue = ctrl.OnValue;

				OnStateIndicationItem = ctrl.OnStateIndicationItem;
				// The image and color are set on whatever item the getter now returns, after the
				// setter has stored it.
				OnStateIndicationItem.BackingImage = new Bitmap(assembly.GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png"));
				OnStateIndicationItem.BackingColor = Color.LimeGreen;
				OffValue = ctrl.OffValue;

				OffStateIndicationItem = ctrl.OffStateIndicationItem;
				OffStateIndicationItem.BackingImage = new Bitmap(assembly.GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png"));
				OffStateIndicationItem.BackingColor = Color.DimGray;

				FlashOnStateIndicationItem = ctrl.FlashOnStateIndicationItem;
				FlashOnStateIndicationItem.BackingImage = new Bitmap(assembly.GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png"));
				FlashOnStateIndicationItem.BackingColor = Color.LimeGreen;
				FlashOffStateIndicationItem = ctrl.FlashOffStateIndicationItem;
				FlashOffStateIndicationItem.BackingImage = new Bitmap(assembly.GetManifestResourceStream("TELTANEX.VALRIBEX.Controls.Images.Empty button 66 x 20.png"));
				FlashOffStateIndicationItem.BackingColor = Color.DimGray;
			}
			base.MorphMe(srcCtrl);
		}

		#endregion

		#region IO Methods
		/// <summary>
		/// Writes a ComplexProperties element tagged "TeltaNexOnOffButton_2.1", holding both
		/// secondary items, before the base writes its own block. ReadComplexProperties recognises
		/// this same tag.
		/// </summary>
		public override void WriteComplexProperties(XmlTextWriter w)
		{
			w.WriteStartElement("ComplexProperties");
			w.WriteAttributeString("Tag", "TeltaNexOnOffButton_2.1");

			w.WriteStartElement("SecondaryIndicationItemList");
			w.WriteStartElement("SecondaryIndicationOnItem");
			w.WriteAttributeString("StateName", this.OnSecondaryIndicationItem.StateName);
			w.WriteAttributeString("LabelText", this.OnSecondaryIndicationItem.LabelText);
			w.WriteAttributeString("LabelColor", Safe.FromColor(this.OnSecondaryIndicationItem.LabelColor));
			w.WriteAttributeString("BackingColor", Safe.FromColor(this.OnSecondaryIndicationItem.BackingColor));
			w.WriteAttributeString("CanBackingColor", this.OnSecondaryIndicationItem.CanBackingColor.ToString());

			if (this.OnSecondaryIndicationItem.BackingImage != null)
			{
				// A handle of -1 means the image is not registered yet. The lookup registers it,
				// and the handle is cached on the item for later writes and MarkImages.
				if (this.OnSecondaryIndicationItem.BackingImageHandle == -1)
				{
					ImageInfoItem ii = ImageLibrarian.Instance.LookupResource(this.OnSecondaryIndicationItem.BackingImage, ResType.FILE);
					this.OnSecondaryIndicationItem.BackingImageHandle = ii.Handle;
				}
				// Image and CanBackingImage are written only when a backing image exists, so
				// ReadComplexProperties loads an image only when this attribute is present.
				w.WriteAttributeString("Image", this.OnSecondaryIndicationItem.BackingImageHandle.ToString());
				w.WriteAttributeString("CanBackingImage", this.OnSecondaryIndicationItem.CanBackingImage.ToString());
			}
			w.WriteEndElement();
			w.WriteStartElement("SecondaryIndicationOffItem");
			w.WriteAttributeString("StateName", this.OffSecondaryIndicationItem.StateName);
			w.WriteAttributeString("LabelText", this.OffSecondaryIndicationItem.LabelText);
			w.WriteAttributeString("LabelColor", Safe.FromColor(this.OffSecondaryIndicationItem.LabelColor));
			w.WriteAttributeString("BackingColor", Safe.FromColor(this.OffSecondaryIndicationItem.BackingColor));
			w.WriteAttributeString("CanBackingColor", this.OffSecondaryIndicationItem.CanBackingColor.ToString());

			if (this.OffSecondaryIndicationItem.BackingImage != null)
			{
				if (this.OffSecondaryIndicationItem.BackingImageHandle == -1)
				{
					ImageInfoItem ii = ImageLibrarian.Instance.LookupResource(this.OffSecondaryIndicationItem.BackingImage, ResType.FILE);
					this.OffSecondaryIndicationItem.BackingImageHandle = ii.Handle;
				}
				w.WriteAttributeString("Image", this.OffSecondaryIndicationItem.BackingImageHandle.ToString());
				w.WriteAttributeString("CanBackingImage", this.OffSecondaryIndicationItem.CanBackingImage.ToString());
			}
			w.WriteEndElement();
			w.WriteEndElement();

			w.WriteEndElement();
			base.WriteComplexProperties(w);



		}

		/// <summary>
		/// For this class's tag, it reads secondary items until the SecondaryIndicationItemList end
		/// element. Any other tag goes to the base.
		/// </summary>
		public override void ReadComplexProperties(XmlTextReader r, string tag)
		{
			if (tag == "TeltaNexOnOffButton_2.1")
			{
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.Element)
					{
						switch (r.Name)
						{
							case "SecondaryIndicationOnItem":
								{
									StateIndicationItem si = new StateIndicationItem();
									_onSecondaryIndicationItem = si;
									si.StateName = r.GetAttribute("StateName");
									si.LabelText = r.GetAttribute("LabelText");
									si.LabelColor = Safe.ToColor(r.GetAttribute("LabelColor"));
									si.CanBackingColor = Safe.ToBool(r.GetAttribute("CanBackingColor"));
									si.BackingColor = Safe.ToColor(r.GetAttribute("BackingColor"));
									si.CanBackingImage = Safe.ToBool(r.GetAttribute("CanBackingImage"));

									if (r.GetAttribute("Image") != null)
									{
										// A missing or unparsable number falls back to -1. The
										// result is passed through the librarian's forwarding map
										// before the image is fetched.
										int i = Safe.ToInt(r.GetAttribute("Image"), -1);
										i = ImageLibrarian.Instance.GetForwardingHandle(i);
										si.BackingImageHandle = i;
										si.BackingImage = ImageLibrarian.Instance.GetImage(i, false);
									}
								}
								break;
							case "SecondaryIndicationOffItem":
								{
									StateIndicationItem si = new StateIndicationItem();
									_offSecondaryIndicationItem = si;
									si.StateName = r.GetAttribute("StateName");
									si.LabelText = r.GetAttribute("LabelText");
									si.LabelColor = Safe.ToColor(r.GetAttribute("LabelColor"));
									si.CanBackingColor = Safe.ToBool(r.GetAttribute("CanBackingColor"));
									si.BackingColor = Safe.ToColor(r.GetAttribute("BackingColor"));
									si.CanBackingImage = Safe.ToBool(r.GetAttribute("CanBackingImage"));

									if (r.GetAttribute("Image") != null)
									{
										int i = Safe.ToInt(r.GetAttribute("Image"), -1);
										i = ImageLibrarian.Instance.GetForwardingHandle(i);
										si.BackingImageHandle = i;
										si.BackingImage = ImageLibrarian.Instance.GetImage(i, false);
									}
								}
								break;
						}
					}
					// Stopping at the list's end leaves the rest of the stream for the caller's
					// reader loop.
					if (r.NodeType == XmlNodeType.EndElement && r.Name == "SecondaryIndicationItemList")
						break;
				}
			}
			else
				base.ReadComplexProperties(r, tag);
		}

		/// <summary>
		/// The base entries are added first, then five keys of this class. Booleans are stored as
		/// "True"/"False" text.
		/// </summary>
		public override void WriteProperties(Hashtable h)
		{
			base.WriteProperties(h);
			h.Add("SecondaryTextFont", Safe.FromFont(this.SecondaryTextFont));

			h.Add("IsMultiLine", this._isMultiLine.ToString());
			h.Add("IsBumpDown", this._isbumpDown.ToString());
			h.Add("IsBumpUp", this._isbumpUp.ToString());
			h.Add("Bumppercent", this._bumpPercent.ToString());
		}

		/// <summary>
		/// Values pass through the property setters. IsMultiLine may grow a 20-high control to 60,
		/// and Bumppercent rejects anything outside 1 to 100. If both bump flags were stored true,
		/// setting IsBumpUp after IsBumpDown queues an undoable change clearing bump down.
		/// </summary>
		public override void ReadProperties(Hashtable h)
		{
			base.ReadProperties(h);
			this.SecondaryTextFont = Safe.ToFont(h["SecondaryTextFont"], this.SecondaryTextFont);
			this.IsMultiLine = Safe.ToBool(h["IsMultiLine"], false);
			this.IsBumpDown = Safe.ToBool(h["IsBumpDown"], false);
			this.IsBumpUp = Safe.ToBool(h["IsBumpUp"], false);
			this.Bumppercent = Safe.ToString(h["Bumppercent"]);
		}


		/// <summary>
		/// After the base marks its images, each secondary item's image is registered if its handle
		/// is still -1, then marked so the librarian keeps it.
		/// </summary>
		public override void MarkImages()
		{
			base.MarkImages();
			ImageLibrarian il = ImageLibrarian.Instance;
			if (this._onSecondaryIndicationItem.BackingImage != null && this._onSecondaryIndicationItem.BackingImageHandle == -1)
			{
				ImageInfoItem ii = il.LookupResource(this._onSecondaryIndicationItem.BackingImage, ResType.FILE);
				this._onSecondaryIndicationItem.BackingImageHandle = ii.Handle;
			}

			if (this._onSecondaryIndicationItem.BackingImageHandle != -1)
				il.MarkItem(this._onSecondaryIndicationItem.BackingImageHandle);

			if (this._offSecondaryIndicationItem.BackingImage != null && this._offSecondaryIndicationItem.BackingImageHandle == -1)
			{
				ImageInfoItem ii = il.LookupResource(this._offSecondaryIndicationItem.BackingImage, ResType.FILE);
				this._offSecondaryIndicationItem.BackingImageHandle = ii.Handle;
			}

			if (this._offSecondaryIndicationItem.BackingImageHandle != -1)
				il.MarkItem(this._offSecondaryIndicationItem.BackingImageHandle);
		}


		#endregion
	}
}
