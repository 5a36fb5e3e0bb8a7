/*
 * A list box control that keeps its item storage, selection, scrolling and per-item painting in a
 * ListBoxComp helper, and forwards size, colors, font, mouse and key input to it. Items come from
 * the inherited m_useList, which RefreshCtrlList copies into the helper, and each paint is
 * composed into an off-screen bitmap. The control can also live as a child popup for a
 * TeltaNexComboBox or TeltaNexKeyPad. In that mode a selection, Escape or loss of focus tells the
 * owner, detaches the control and closes its hosting form. SingleControlForm is a borderless form
 * that takes the size of its first control, and TeltaNexMenuItem adds a popup event that callers
 * raise themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TELTANEX.VALRIBEX.Controls.Keypad;

namespace TELTANEX.VALRIBEX.Controls
{
	[ToolboxName("List Box")]
	[ToolboxOrder(44)]
	[TeltaNexControlAttribute()]
	[Designer(typeof(TELTANEX.VALRIBEX.Controls.TeltaNexBaseDesigner))]
	[ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.Value-ListBox.bmp")]
	public class TeltaNexListBox : TeltaNexDiscreteControl, IDrawFastControl, IHProHasListBoxComp
	{
		protected static readonly int BORDER = 2;
		protected static readonly int SCROLL = 15;
		protected static readonly int BASE_HEIGHT = 150;
		protected static readonly int BASE_WIDTH = 120;

        protected ListBoxComp _guts;

		private bool _isChild;

		private TeltaNexComboBox _comboParent;
		private TeltaNexKeyPad _keyPadParent;

		private Color _selectedItemColor;

		public event EventHandler SelectedIndexChanged;

		private Border3DStyle _borderStyle = Border3DStyle.Adjust;

		public TeltaNexListBox() : base()
		{
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

			// The helper must exist before Size, BackColor and ForeColor are set below, because
			// those overrides and OnSizeChanged write straight into _guts.
			_guts = new ListBoxComp(this, TeltaNexListBox.BORDER, TeltaNexListBox.SCROLL);

			// Controls created on the CC panel get a dark palette at 144x152, and all others get a
			// white one at BASE_WIDTH x BASE_HEIGHT (120x150).
			if (TeltaNexControl.CreatingControlOnCCPanel)
			{
				_selectedItemColor = Color.FromArgb(225, 112, 0);
				Size = new Size(144, 152);
				BackColor = Color.Black;
				ForeColor = Color.WhiteSmoke;
			}
			else
			{
				_selectedItemColor = SystemColors.Highlight;
				Size = new Size(TeltaNexListBox.BASE_WIDTH, TeltaNexListBox.BASE_HEIGHT);
				BackColor = Color.White;
				ForeColor = Color.Black;
			}

            Font = new System.Drawing.Font("Microsoft Sans Serif", 8);

			// An empty array rather than null, so IdealHeight and RefreshCtrlList see zero items
			// before any are assigned.
			m_useList = new DiscreteItem[0];

			// Add supported response types and morph types
			//
			this._controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
			this._SupportedMorphTypes = new Type[] { typeof(TeltaNexComboBox), typeof(TeltaNexRadBtns) };

			HelpLink = @"List_Box.htm";
		}

		public TeltaNexListBox(TeltaNexComboBox combo) : this()
		{
			// A combo child highlights the row under the mouse, and _isChild makes selection,
			// Escape and focus loss tear the control down.
			_isChild = true;
			_guts.MouseHoverHighlight = true;
			_comboParent = combo;
		}

		public TeltaNexListBox(TeltaNexKeyPad keyPad) : this()
		{
			// A keypad child gets no hover highlight, but it shares the same teardown behavior as
			// a combo child.
			_isChild = true;
			_keyPadParent = keyPad;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override double Version
		{
			get 
			{
				return 1.2;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string HappyClassName
		{
			get
			{
				return "List Box";
			}
		}

        [DisplayName("Selected Index")]
        [DefaultValue(-1)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("\t\t\t\tList Box")]
        [PropertyOrder(100)]
        [Description("Selected Index")]
		public override int SelectedIndex
		{
			get
			{
				return _guts.SelectedIndex;
			}
			set
			{
				// SelectChanged and SelectedIndexChanged fire even when the value is unchanged, so
				// setting the same index again still counts as a pick.
				if (_guts.SelectedIndex != value)
					_guts.SelectedIndex = value;

				SelectChanged(null, null);

				// The combo is resynced before any teardown, so it has the final index when
				// ListBoxTeardown is called on it.
				if (_comboParent != null && _comboParent.SelectedIndex != _guts.SelectedIndex)
					_comboParent.ResyncSelectedIndex(_guts.SelectedIndex);

				if (SelectedIndexChanged  != null)
					SelectedIndexChanged(this, new EventArgs());

				// A child that is still parented closes itself once an item is picked, and a
				// standalone list only repaints.
				if (_isChild && Parent != null)
				{
					TearDownControl();
				}
				else
				{
					InvalidateEx();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override int CtrlItemCount
		{
			get
			{
				return _guts.Items.Count;
			}
		}

		[DefaultValue(typeof(Color), "White")]
		[Description("The background color of the text area.")]
		[Category("\t\t\t\tList Box")]
        [PropertyOrder(120)]
        [DisplayName("Background Color")]
        public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				_guts.BackColor = value;
				InvalidateEx();
			}
		}

		[Category("\t\t\t\tList Box")]
		[Description("The color of the text.")]
        [DefaultValue(typeof(System.Drawing.Color), "Black")]
        [PropertyOrder(130)]
		[DisplayName("Text Color")]
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				// Transparent is ignored here, so the text never becomes invisible.
				if (value != Color.Transparent)
				{
					base.ForeColor = value;
					// The helper paints with the greyMatrix-adjusted color, while the raw color
					// stays on the base property for serialization and later readjustment.
					_guts.ForeColor = AdjustColor(value, TeltaNexControl.greyMatrix);
					InvalidateEx();
				}
			}
		}

		[DefaultValue(typeof(Font), "Microsoft Sans Serif")]
		[TypeConverter(typeof(TeltaNexFontContverter))]
		[Editor("System.Drawing.Design.FontEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [Category("\t\t\t\tList Box")]
        [PropertyOrder(140)]
        [DisplayName("Font")]
		[Description("The font of the text.")]
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				_guts.Font = value;
				InvalidateEx();
			}
		}

		#region Hidden Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int IdealHeight
		{
			get
			{
                int count = m_useList != null ? m_useList.Length : 0;
				// For example, 5 items at a font height of 13 give 5*13 + 2*2 = 69 pixels, while
				// 20 items give 264, which the check below caps at 150.
				int actualHeight = (count * Font.Height) + (2 * BORDER);

				// Make sure the list box doesn't grow too tall...
				//
                if (actualHeight > TeltaNexListBox.BASE_HEIGHT)
                    return TeltaNexListBox.BASE_HEIGHT;

				return actualHeight;
			}
		}

		#endregion
		
		[TeltaNexCopyPasteProperty(false)]
		[DefaultValue(typeof(Size), "150,120")]
		public override Size ControlSize
		{
			get
			{
				return base.ControlSize;
			}
			set
			{
				base.ControlSize = value;
                _guts.Size = value;
			}
		}

		#region Appearance

		[DisplayName("Tool Tip Text")]
		[Browsable(true)]
		[PropertyOrder(200)]
		[Category("\t\t\t\t\tAppearance")]
		[Description("Tool tip text which will appear when a mouse hovers over the control.")]
		public override string ToolTipText
		{
			get{ return base.ToolTipText; }
			set{ base.ToolTipText = value; }
		}

		#endregion

		[Browsable(true)]
		[PropertyOrder(150)]
		[Description("The border style.")]
		[Category("\t\t\t\t\tList Box")]
		[DefaultValue(typeof(Border3DStyle), "Adjust")]
		[DisplayName("Border Style")]
		public Border3DStyle Border3DStyle
		{
			get
			{
				return _borderStyle;
			}
			set
			{
				_borderStyle = value;
                InvalidateEx();
			}
		}

		[DisplayName("Selected Item Color")]
		[PropertyOrder(150)]
		[Description("Selected item color.")]
		[Category("\t\t\t\t\tList Box")]
		public Color SelectedItemColor
		{
			get
			{
				return _selectedItemColor;
			}
			set
			{
				_selectedItemColor = value;
                InvalidateEx();
			}
		}

        public override void Draw(System.Drawing.Graphics gr)
        {
            UndoExTransparentStyle();

            // Every layer is drawn into an off-screen bitmap the size of the control and then
            // copied once, unscaled, onto the target graphics.
            Bitmap resultBmp  = new Bitmap (Width, Height);
            Graphics resultGr = Graphics.FromImage(resultBmp);
            
            DrawBackground(resultBmp, resultGr);

            DrawFast(resultGr);

            DrawHighlightImage(resultGr, resultBmp, ClientRectangle);

            gr.DrawImageUnscaled(resultBmp, ClientRectangle);
           
            resultGr.Dispose();
            resultBmp.Dispose();
        }

		public void DrawFast(Graphics dc)
		{
            // The background is drawn only at run time, lightened by 0.05 while the mouse hovers,
            // and it is left out in the designer.
            if (!this.DesignMode)
            {
                if ( MouseHovering)
                    DrawFastBackgroundHighlighted(dc, .05F);
                else
                    DrawFastBackground(dc);
            }

            // When hosted by a combo box, the selected row uses the combo's highlight color, so
            // the popup matches its owner.
            if (_comboParent != null)
            {
                _guts.DrawFast(dc, _comboParent.SelectedItemColor);
            }
            else
            {
                _guts.DrawFast(dc, SelectedItemColor);
            }
				
			// The rectangle is one pixel short of each side because DrawRectangle covers width+1
			// by height+1 pixels, and this keeps the right and bottom edges visible.
			Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            if (MouseHovering)
            {
                dc.DrawRectangle(SystemPens.GradientActiveCaption, rect);
            }
            else
            {
                dc.DrawRectangle(SystemPens.GradientInactiveCaption, rect);
            }			

            ControlPaint.DrawBorder3D(dc, this.ClientRectangle, _borderStyle);
			
			// Attach-mode alert icons sit in the top-left corner inside the border, but never on a
			// combo popup or when OverrideAlert is set.
			if (OverrideAlert == false && _comboParent == null)
            {
                if (_controlAttachMode == ControlAttachMode.RemoteLocal)
                {
                    dc.DrawImage(AlertIcon, BORDER, BORDER);
                }
                else if (_controlAttachMode == ControlAttachMode.Detached)
                {
                    dc.DrawImage(AlertIconRed, BORDER, BORDER);
                }
            }

            if (MixedState && _comboParent == null)
            {
                // The mixed-state icon is offset two more pixels than the alert icons.
                dc.DrawImage(AlertIconMixed, BORDER + 2, BORDER + 2, AlertIconMixed.Width, AlertIconMixed.Height);
            }
		}

		public override void StateVariableAccessChanged()
		{
			base.StateVariableAccessChanged();
			// A change in access can change the greyMatrix adjustment, so the helper's text color
			// is recomputed from the raw ForeColor.
			_guts.ForeColor = AdjustColor(ForeColor, TeltaNexControl.greyMatrix);
		}

		protected override void  OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// The helper's size is kept equal to the control's size so that its layout and
			// scrolling fit the current bounds.
			_guts.Size = Size;
		}
		#region Required Overrides

		protected override void  RefreshCtrlList()
		{
			List<DiscreteItem> items = new List<DiscreteItem>();
			
			// A list that is not readable hands the helper an empty list, so no items show until
			// it becomes readable.
			if (IsReadable && m_useList != null && m_useList.Length > 0)
			{
				for(int i=0; i<m_useList.Length; i++)
				{
					items.Add(m_useList[i]);
				}
			}

            _guts.Items = items;

            InvalidateEx();
		}

		#endregion

		/// <summary>
		/// This runs for child lists only. It tells the owning combo or keypad first, then drops
		/// the bandwidth handler and state variable items, and finally closes the hosting form.
		/// </summary>
		private void TearDownControl()
		{
			if (_comboParent != null)
			{
				_comboParent.ListBoxTeardown();
			}
			else if (_keyPadParent != null)
			{
				_keyPadParent.ListBoxTeardown();
			}

			DetachBandwidthHandler();
			_StateVariableItems.Clear();

			if (ParentForm != null)
			{
				ParentForm.Close();
			}
		}
    
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Forward mouse event...
			//
			if (IsWriteable && e.Button == MouseButtons.Left && !IsControlLeftClicked())
				_guts.OnMouseDown(e);
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// Forward mouse event...
			//
			_guts.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Forward mouse event...
			//
			_guts.OnMouseMove(e);

		}	

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
				
			// Forward mouse event...
			//
			_guts.OnMouseWheel(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Look for an escape key...
			//
			if (keyData == Keys.Escape && _isChild)
				TearDownControl();

			// Forward first...
			//
			if (_guts.ProcessDialogKey(keyData))
				return true;

			return base.ProcessDialogKey (keyData);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			if (_isChild)
				TearDownControl();
		}

		#region Serialization

		public override ArrayList HiddenProperties
		{
			get
			{
				// Each name is appended to the list that the base class returns.
				ArrayList h = base.HiddenProperties;
				
                h.Add("AccessibleDescription");
                h.Add("AccessibleName");
                h.Add("AccessibleRole");
                h.Add("RightToLeft");
                h.Add("AllowDrop");
                h.Add("ContextMenu");
                h.Add("Enabled");
                h.Add("ImeMode");
                h.Add("Locked");
                h.Add("CausesValidation");
                h.Add("Modifiers");
                h.Add("AutoScroll");
                h.Add("AutoScrollMargin");
                h.Add("AutoScrollMinSize");
                h.Add("Cursor");
                h.Add("Visible");
                h.Add("DynamicProperties");
                h.Add("Tag");
                h.Add("DataBindings");
                h.Add("Anchor");
                h.Add("Dock");
                h.Add("DockPadding");
                h.Add("BackgroundImage");
                h.Add("BackgroundImageInfo");
                h.Add("ListCount");
                h.Add("ItemHeight");

				return h;
			}
		}

		public override void WriteProperties(Hashtable h)
		{
			base.WriteProperties (h);
			// Version is written out but is not read back in ReadProperties. The border style is
			// stored by its enum name.
			h.Add("Version", Version.ToString());
			h.Add("BorderStyle", _borderStyle.ToString());
			h.Add("SelectedItemColor", global::Utilities.Safe.FromColor(this.SelectedItemColor));
		}

		public override void ReadProperties(Hashtable h)
		{
			base.ReadProperties (h);
			// Missing or unreadable entries keep the current values as fallbacks, and the item
			// list is rebuilt afterwards so the helper reflects the restored state.
			_borderStyle = (Border3DStyle)global::Utilities.Safe.ToEnum(typeof(Border3DStyle), h["BorderStyle"], _borderStyle);
			_selectedItemColor = global::Utilities.Safe.ToColor(h["SelectedItemColor"], _selectedItemColor);
			RefreshCtrlList();
		}
		#endregion

		public override void MorphMe(TeltaNexControl srcCtrl)
		{
			base.MorphMe (srcCtrl);
				
			if (srcCtrl is TeltaNexComboBox)
			{
				TeltaNexComboBox srcCombo = (TeltaNexComboBox)srcCtrl;
			}
			else if (srcCtrl is TeltaNexRadBtns)
			{
				TeltaNexRadBtns srcBtns = (TeltaNexRadBtns)srcCtrl;
			}

		}
	}

	
	public class SingleControlForm : Form
	{
		// Designer Window...
		//
        private System.ComponentModel.Container components = null;

		public SingleControlForm()
		{
            InitializeComponent();

            // The form paints itself with double buffering, and its child controls are drawn in
            // OnPaint.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// The form has no border and no taskbar entry, and a manual start position lets the caller
        /// set Location before showing it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.SuspendLayout();
            BackColor = System.Drawing.Color.Black;
            this.ForeColor = System.Drawing.Color.WhiteSmoke;
            Size = new System.Drawing.Size(144, 152);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Opacity = 1;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;

            this.ResumeLayout(false);
        }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// The form resizes to its first hosted control, so a list popup opens exactly as large
			// as the list.
			if (Controls.Count > 0 && Size != Controls[0].Size)
				Size = Controls[0].Size;
		}

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            // Child controls are drawn through IHProContainerHelper after the base paint, within
            // the clip rectangle.
            TELTANEX.VALRIBEX.Controls.IHProContainerHelper.DrawChildControls(pevent.Graphics, pevent.ClipRectangle, this.Controls);
        }
	}

	/// <summary>
	/// Wrapper around the built in menu items.  Adds a popup notification that can be fired on demand.
	/// </summary>
	public class TeltaNexMenuItem : System.Windows.Forms.MenuItem
	{
		public delegate void MenuPopupHandler();
		/// <summary>
		/// MenuPopup is separate from the inherited Popup event and is raised only through
		/// FireMenuPopup.
		/// </summary>
		public event MenuPopupHandler MenuPopup;		

		/// <summary>
		/// Each shorter constructor passes MenuMerge.Add, merge order 0 and null for any handlers
		/// or items it leaves out.
		/// </summary>
		public TeltaNexMenuItem() 
			: this(MenuMerge.Add, 0, Shortcut.None, null, null, null, null, null)
		{
		}
	
		public TeltaNexMenuItem(string text) 
			: this(MenuMerge.Add, 0, Shortcut.None, text, null, null, null, null)
		{
		}
		
		public TeltaNexMenuItem(string text, MenuItem[] items) 
			: this(MenuMerge.Add, 0, Shortcut.None, text, null, null, null, items)
		{
		}

		public TeltaNexMenuItem(string text, EventHandler onClick) 
			: this(MenuMerge.Add, 0, Shortcut.None, text, onClick, null, null, null)
		{			
		}

		public TeltaNexMenuItem(string text, EventHandler onClick, Shortcut shortcut) 
			: this(MenuMerge.Add, 0, shortcut, text, onClick, null, null, null)
		{			
		}

		public TeltaNexMenuItem(MenuMerge mergeType, int mergeOrder, Shortcut shortcut, string text,
			EventHandler onClick, EventHandler onPopup, EventHandler onSelect, MenuItem[] items)
			: base (mergeType, mergeOrder, shortcut, text, onClick, onPopup, onSelect, items)
		{
		}

		public void FireMenuPopup()
		{
			// The event is optional, so raising it with no subscribers does nothing.
			if (MenuPopup != null)
				MenuPopup();
		}
	}
}
