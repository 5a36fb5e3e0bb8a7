using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Foundation.Attributes;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using Timer = System.Windows.Forms.Timer;

namespace TELTANEX.VALRIBEX.Controls
{
    [TeltaNexControl]
    [ToolboxName("Combo Box")]
    [ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.ComboBox.bmp")]
    [ToolboxOrder(43)]
    [System.ComponentModel.Designer(typeof(TeltaNexBaseDesigner))]
    public class TeltaNexComboBox : TeltaNexDiscreteControl, IDrawFastControl, IHProHasTextBoxComp
    {
        #region Class Private Vars

        private TextBoxComp _textbox;
        private ComboBoxStyle _comboStyle;
        private MouseDownState _mouseDown;
        private bool _inDoubleMouse;
        private Timer _tearDownTimer;
        private bool _inTeardown;
        private Color _selectedItemColor;
        private int _selectedIdx = -1;
        private List<String> _items = new List<string>();

        private static readonly int TEXT_BOX_BORDER = 2;
        private Rectangle _buttonRect = Rectangle.Empty; // Current button rectangle

        #endregion

        #region Event Definitions

        /// <summary>
        /// Indicates that the selection has changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public TeltaNexComboBox()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            _controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
            _SupportedMorphTypes = new Type[] { typeof(TeltaNexListBox), typeof(TeltaNexRadBtns) };
            _textbox = new TextBoxComp(this, TEXT_BOX_BORDER);
            _textbox.TextAlign = HorizontalAlignment.Left;
            _textbox.Border3DStyle = Border3DStyle.Flat;

            // Teardown timer is for preventing resurection of the droplist
            _tearDownTimer = new Timer();
            // Two milliseconds is only meant to let the pending messages from closing the popup be
            // handled. The first tick clears the flag.
            _tearDownTimer.Interval = 2; // Just want to give it a few Windows messages to bomb itself out.
            _tearDownTimer.Tick += TearDownTimer_Tick;

            // Create positioning varies on style
            if (TeltaNexControl.CreatingControlOnCCPanel)
            {
                _comboStyle = ComboBoxStyle.DropDownList;
                Size = new Size(144, 20);
                ForeColor = Color.WhiteSmoke;
                BackColor = Color.Black;
                _selectedItemColor = Color.FromArgb(225, 112, 0);

            }
            else
            {
                _comboStyle = ComboBoxStyle.DropDown;
                Size = new Size(121, 21);
                ForeColor = Color.Black;
                BackColor = Color.White;
                _selectedItemColor = SystemColors.Highlight;
            }
            Font = new Font("Microsoft Sans Serif", 8f); // This will fire a resize event
            m_useList = new DiscreteItem[0];
            HelpLink = "Combo_Box.htm";
        }

        /// <summary>
        /// Stops and releases the teardown timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _tearDownTimer != null)
            {
                _tearDownTimer.Stop();
                _tearDownTimer.Tick -= TearDownTimer_Tick;
                _tearDownTimer.Dispose();
                _tearDownTimer = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// TeltaNex Framework Version
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Version
        {
            get { return 1.2d; }
        }

        /// <summary>
        /// User presentable class name.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string HappyClassName
        {
            get { return "Combo Box"; }
        }

        #region Properties

        /// <summary>
        /// The index of the selected item in the list.
        /// </summary>
        [Category("\t\t\t\tCombo Box"), Description("Selected Index"), DefaultValue(-1), PropertyOrder(100)]
        [DisplayName("Selected Index")]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int SelectedIndex
        {
            get { return _selectedIdx; }
            set
            {
                if (_selectedIdx != value)
                {
                    _selectedIdx = value;
                }
                // SelectChanged and the SelectedIndexChanged event fire even when the index is
                // unchanged, so assigning the same index re-runs the write path. The index is not
                // range-checked.
                SelectChanged(null, null);

                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, new EventArgs());
                }
                InvalidateEx();
            }
        }

        public void ResyncSelectedIndex(int selIdx)
        {
            // m_updateLock is held only around the assignment so the selection can follow a value
            // pushed from outside without being written back as a user change. It stays set if the
            // setter throws.
            m_updateLock = true;
            SelectedIndex = selIdx;
            m_updateLock = false;
        }

        /// <summary>
        /// Called when the popup list closes. The flag stays up for one timer tick so the same
        /// mouse click that closed the popup does not reopen it.
        /// </summary>
        internal void ListBoxTeardown()
        {
            _inTeardown = true;
            if (_tearDownTimer != null)
            {
                _tearDownTimer.Start();
            }
        }

        private void TearDownTimer_Tick(object sender, EventArgs e)
        {
            if (_tearDownTimer != null)
            {
                _tearDownTimer.Stop();
            }
            _inTeardown = false;
        }

        /// <summary>
        /// The number of items in the list.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int CtrlItemCount
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// The background color.
        /// </summary>
        [Category("\t\t\t\tCombo Box"), Description("The background color."), DefaultValue(typeof(Color), "White"), IosFriendlyAttribute, PropertyOrder(110)]
        [DisplayName("Background Color")]
        public override Color BackColor { get { return base.BackColor; } set { base.BackColor = value; _textbox.BackColor = value; InvalidateEx(); } }

        /// <summary>
        /// The color of the text.
        /// </summary>
        [Category("\t\t\t\tCombo Box"), Description("The color of the text."), IosFriendlyAttribute, PropertyOrder(120)]
        [DisplayName("Text Color")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                if (value != Color.Transparent)
                {
                    base.ForeColor = value;
                    // The text box gets the greyed version of the color so a disabled state shows.
                    // Transparent is ignored because text drawn in it would be invisible.
                    _textbox.ForeColor = AdjustColor(value, greyMatrix);
                    InvalidateEx();
                }
            }
        }

        /// <summary>
        /// The text font.
        /// </summary>
        [Category("\t\t\t\tCombo Box"), Description("The text font."), DefaultValue(typeof(Font), "Microsoft Sans Serif"), TypeConverter(typeof(TeltaNexFontContverter)), Editor(typeof(FontEditor), typeof(UITypeEditor)), IosFriendlyAttribute, PropertyOrder(130)]
        [DisplayName("Font")]
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                _textbox.Font = value;
                InvalidateEx();
            } // This will fire a resize event
        }

        /// <summary>
        /// Controls the appearance and functionality of the Combo Box.
        /// </summary>
        [PropertyOrder(140)]
        [DisplayName("Style"), DefaultValue(typeof(ComboBoxStyle), "DropDown"), Category("\t\t\t\tCombo Box"), Description("Controls the appearance and functionality of the Combo Box.")]
        public ComboBoxStyle DropDownStyle
        {
            get { return _comboStyle; }
            set
            {
                _comboStyle = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// Selected item color.
        /// </summary>
        [Category("\t\t\t\t\tCombo Box"), IosFriendlyAttribute, PropertyOrder(150)]
        [DisplayName("Selected Item Color"), Description("Selected item color.")]
        public Color SelectedItemColor
        {
            get { return _selectedItemColor; }
            set
            {
                _selectedItemColor = value;
                InvalidateEx();
            }
        }

        /// <summary>
        /// Tool tip text which appears when a mouse hovers over the control.
        /// </summary>
        [Browsable(true), Category("\t\t\t\t\tAppearance"), PropertyOrder(200), DisplayName("Tool Tip Text")]
        [Description("Tool tip text which appears when a mouse hovers over the control.")]
        public override string ToolTipText
        {
            get
            {
                if ((SelectedIndex >= 0) && (string.IsNullOrEmpty(base.ToolTipText)) && (_items != null) && (_items.Count > 0))
                {
                    if (SelectedIndex < _items.Count)
                    {
                        return _items[SelectedIndex];
                    }
                }
                return base.ToolTipText;
            }
            set
            {
                base.ToolTipText = value;
            }
        }

        [TeltaNexCopyPasteProperty(false)]
        [DefaultValue(typeof(Size), "121,21")]
        public override Size ControlSize
        {
            get { return base.ControlSize; }
            set { base.ControlSize = value; }
        }

        [Browsable(false)]
        protected Size TextboxSize
        {
            // The inner text area without the border on each side. For example, a 108x21 box with
            // Border 2 gives 104x17.
            get { Size s = _textbox.Size; return new Size(s.Width - 2 * _textbox.Border, _textbox.Size.Height - 2 * _textbox.Border); }
        }
        #endregion

        #region Drawing

        public override void Draw(Graphics gr)
        {
            // Everything is composed on an off-screen bitmap of the control's size and blitted
            // once. The bitmap and its Graphics are disposed after the copy.
            UndoExTransparentStyle();
            Bitmap img = new Bitmap(Width, Height);
            Graphics dc = Graphics.FromImage(img);

            // The background of the control gets drawn by the parent.
            DrawBackground(img, dc);

            // Right before we return, draw the control "border"
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
            dc.DrawRectangle(SystemPens.GradientInactiveCaption, r);
            DrawFast(dc);

            DrawHighlightImage(dc, img, ClientRectangle);
            gr.DrawImageUnscaled(img, ClientRectangle);
            dc.Dispose();
            img.Dispose();
        }

        /// <summary>
        /// Generic drawing routine that can be shared with the quick draw operation.
        /// </summary>
        /// <param name="dc"></param>
        public void DrawFast(Graphics dc)
        {
            // Nothing is drawn at run time when the parameter cannot be read. The designer still
            // draws so the control can be placed.
            if (!IsReadable && !DesignMode)
            {
                return;
            }

            if (!DesignMode)
            {
                // Color the background of the section
                Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
                if (MouseHovering)
                {
                    base.DrawFastBackgroundHighlighted(dc, 0.05f);
                    dc.DrawRectangle(SystemPens.GradientActiveCaption, r);
                }
                else
                {
                    base.DrawFastBackground(dc);
                    dc.DrawRectangle(SystemPens.GradientInactiveCaption, r);
                }
            }

            if (MixedState)
                dc.DrawImage(AlertIconMixed, Size.Width - 40, TEXT_BOX_BORDER, AlertIconMixed.Width, AlertIconMixed.Height);

            // Draw the text region
            _textbox.DrawFast(dc);

            // Draw the button
            if (_comboStyle != ComboBoxStyle.Simple)
            {
                DrawComboButton(dc);
            }

            // Now draw the error indicator or what not
            if (_comboStyle == ComboBoxStyle.DropDownList && Focused) // If no edit box lets draw a box around the control so we know it has the focus.
            {
                // The focus box ends at the button's left edge. It relies on _buttonRect having
                // been set by OnSizeChanged, which the Font assignment in the constructor
                // triggers.
                Rectangle focusRect = new Rectangle(4, 4, (_buttonRect.X - 4), (Height - 8));
                ControlPaint.DrawFocusRectangle(dc, focusRect);
            }

            if (!OverrideAlert)
            {
                if (_controlAttachMode == ControlAttachMode.ControlRole)
                {
                    dc.DrawImage(AlertIcon, Size.Width - 40, TEXT_BOX_BORDER);
                }
                else if (_controlAttachMode == ControlAttachMode.Detached)
                {
                    dc.DrawImage(AlertIconRed, Size.Width - 40, TEXT_BOX_BORDER);
                }
            }
        }

        private void DrawComboButton(Graphics dc) // Graphics draw only
        {
            Color borderColor;
            Color bkgndColor;

            // Draw the button's background
			LinearGradientBrush gradient;
			// DropDownList draws no button face, so only the arrow shows on the control's own
			// background. That is why the arrow uses ForeColor there and ControlText elsewhere.
			if (_comboStyle != ComboBoxStyle.DropDownList)
			{
				if (_mouseDown == MouseDownState.Button)
				{
					borderColor = SystemColors.ActiveCaption;
					bkgndColor = SystemColors.GradientActiveCaption;
				}
				else if (MouseHovering)
				{
					borderColor = SystemColors.InactiveCaption;
					bkgndColor = SystemColors.InactiveCaption;
				}
				else
				{
					borderColor = SystemColors.InactiveCaption;
					bkgndColor = SystemColors.GradientInactiveCaption;
				}


				gradient = new LinearGradientBrush(_buttonRect, bkgndColor, borderColor, LinearGradientMode.Vertical);
				dc.FillRectangle(gradient, _buttonRect);
				gradient.Dispose();
			}

            // The vertex locations of the pointer (as a triangle)
            Color arrowColor;

            // Figure out the arrow color
            if (_comboStyle == ComboBoxStyle.DropDownList) { arrowColor = ForeColor; }
            else { arrowColor = SystemColors.ControlText; }

            // The chevron spans the middle half of the button width and 40-60 % of its height. Its
            // stroke is 13 % of the height, so it scales with the font-driven control height.
            float width = (float) (_buttonRect.Width - 1);
            float x0 = width * 0.25f + _buttonRect.X;
            float x1 = width * 0.5f + _buttonRect.X;
            float x2 = width * 0.75f + _buttonRect.X;

            float height = (float) (_buttonRect.Height - 1);
            float y0 = height * 0.4f + _buttonRect.Y;
            float y1 = height * 0.6f + _buttonRect.Y;

            float lineWidth = height * 0.13f;

            PointF[] arrowVertex = new PointF[3];
            arrowVertex[0] = new PointF(x0, y0);
            arrowVertex[1] = new PointF(x1, y1);
            arrowVertex[2] = new PointF(x2, y0);

			Pen arrowPen = new Pen(arrowColor, lineWidth);
			arrowPen.StartCap = LineCap.Square;
			arrowPen.EndCap = LineCap.Square;
			arrowPen.LineJoin = LineJoin.Miter;

			// The smoothing mode is restored because dc is shared with the text and border drawing
			// that come after.
			SmoothingMode previousSmoothnessMode = dc.SmoothingMode;
			dc.SmoothingMode = SmoothingMode.AntiAlias;
            dc.DrawLines(arrowPen, arrowVertex);

			arrowPen.Dispose();
			dc.SmoothingMode = previousSmoothnessMode;
        }
        #endregion

        #region Interaction with TELTANEX API

        /// <summary>
        /// Called when the control is in some way enabled: Focus, Selected, Writeable
        /// </summary>
        public override void StateVariableAccessChanged()
        {
            base.StateVariableAccessChanged();
            _textbox.Greyed = Greyed;
            _textbox.IsWriteable = IsWriteable;
            // The text color is recomputed here because the grey adjustment depends on the access
            // state that was just updated.
            _textbox.ForeColor = AdjustColor(ForeColor, greyMatrix);
        }

        /// <summary>
        /// Called just after the Server has updated the contents of a remote state variable.
        /// </summary>
        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            base.StateVariableValueChanged(obj, svid);
            // Display the right item in the list
            if (IsReadable && (m_useList != null) && (SelectedIndex >= 0) && (m_useList.Length > SelectedIndex) && (m_useList[SelectedIndex] != null))
            {
                _textbox.Text = m_useList[SelectedIndex].Label;
                _textbox.ResetIndicators();
            }
        }

        #endregion
        #region List Handling

        /// <summary>
        /// The list of entries associated with the string value in the Array parameter.
        /// </summary>
        [Description("The list of values and associated list entries."), TypeConverter(typeof(ValueArrayCountConverter)), PropertyOrder(200), DisplayName("ValueArray"), Category("\t\t\t\t\t\tParameters")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override DiscreteItem[] ValueArray
        {
            get { return m_useList; }
            set
            {
                m_userList = value;
                // autoLabels is worked out from the incoming array, so blank labels get filled
                // only when every incoming label is blank.
                bool autoLabels = m_userList.All(x => string.IsNullOrWhiteSpace(x.Label));
                int len = m_userList.Count();
                m_useList = new DiscreteItem[len];
                for (int i = 0; i < len; i++)
                {
                    DiscreteItem item = new DiscreteItem(m_userList[i].Label, m_userList[i].Value);
                    m_useList[i] = item;
                    // A label equal to its value is localized once and the value then takes the
                    // localized label, so both stay equal. For example "1.5" may become "1,5" in
                    // both fields.
                    if (NeedsLocalization && item.Label != null && item.Label == item.Value)
                    {
                        item.Label = FormatInCurrentLocale(item.Label);
                        item.Value = m_useList[i].Label;
                    }
                    else if (item.Value != null)
                    {
                        if (NeedsLocalization)
                        {
                            item.Value = FormatInCurrentLocale(item.Value);
                        }
                        // Blank labels are only filled from the value when every incoming label
                        // is blank. A mix of blank and named labels keeps its blanks.
                        if (autoLabels)
                        {
                            if ((item.Label != null) && (item.Label.Equals(string.Empty)))
                            {
                                item.Label = item.Value;
                            }
                        }
                    }
                }
                // Both lists end up pointing at the same normalized array, so later reads of
                // m_userList see the localized values and not what was assigned.
                m_userList = m_useList;
                LoadList();
                InvalidateEx();
            }
        }

        /// <summary>
        /// If local ValueArray parameters are receieved then attempt to update local variables (local than server)
        /// </summary>
        public override void SvChanged(object sender, StateVariable sv, Foundation.Interfaces.eSvChangeType type)
        {
            // Only local version changes reload the list. After reloading, the stored value is
            // rewritten from the selected entry so the value and the list cannot disagree.
            if (type == Foundation.Interfaces.eSvChangeType.SvVersionLocal)
            {
                LoadList();

                // encurse that the value is in sync with the list
                if ((m_useList != null) && (m_useList.Length > SelectedIndex) && (SelectedIndex >= 0))
                {
                    SVString = m_useList[SelectedIndex].Value;
                }
                InvalidateEx();
            }
            base.SvChanged(sender, sv, type);
        }

        protected override void RefreshCtrlList()
        {
            _items.Clear();
            // An unreadable parameter leaves the display list empty, so CtrlItemCount is 0 and
            // Up/Down do nothing.
            if (IsReadable && (m_useList != null) && (m_useList.Length > 0))
            {
                for (int i = 0; i < m_useList.Length; i++)
                {
                    _items.Add(m_useList[i].Label);
                }
            }
        }
        #endregion

        #region Resizing Event Overrides
        /// <summary>
        /// On resize cleanup if there is alot of space.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The button is a square-ish slot about three quarters of the height wide. For
            // example, Height 21 gives (int)15.75 - 2 = 13 px wide at x = Width - 15, and the text
            // box gets Width - 13.
            int btnRectWidth = (int)((float)Height * 0.75f) - 2;
            _buttonRect = new Rectangle(Width - btnRectWidth - 2, 2, btnRectWidth, Height - 4);
            _textbox.Size = new Size(Width - btnRectWidth, Height);
        }

        #endregion

        #region Owner Drawing Helpers
        /// <summary>
        /// Write the state variable put back in the list if necessary to prevent going of sync.
        /// </summary>
        public void UpdateStateVariable()
        {
            bool found = false;

            string enteredValue = _textbox.Text.Trim();
            if ((m_useList != null) && (m_useList.Length > 0))
            {
                for (int i = 0; i < m_useList.Length; i++)
                {
                    // Typed text is matched against labels case-insensitively after trimming, and
                    // the first match wins. The value is only rewritten when it differs or the
                    // state is mixed, to avoid needless writes.
                    if (String.Compare(m_useList[i].Label, enteredValue, true) == 0)
                    {
                        if (SVString != m_useList[i].Value || MixedState)
                        {
                            SVString = m_useList[i].Value;
                        }
                        found = true;
                        break;
                    }
                }
            }

            // If we didn't get the text updated, assume we don't have to for one of 2 
            // reasons: (1) the same match is from which the string was displayed before
            // or (2) the TeltaNex user cleared our list.
            if (!found)
            {
                _textbox.Text = SVString;
                InvalidateEx();
            }
        }
        #endregion

        #region Mouse Events
        /// <summary>
        /// Mouse down control click handling.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (IsWriteable && e.Button == MouseButtons.Left && !IsControlLeftClicked())
            {
                // DropDownList has no editable text, so a click anywhere opens the list. In the
                // other styles only clicks at or right of the button edge do.
                if (_comboStyle == ComboBoxStyle.DropDownList || e.X >= _buttonRect.X)
                {
                    // A click that lands during teardown only clears the flag. It does not spawn,
                    // so a click meant to close the list does not open it again.
                    if (!_inTeardown)
                    {
                        _mouseDown = MouseDownState.Button;
                        SpawnDropdown();
                    }
                    else
                    {
                        _inTeardown = false;
                    }
                }
                else
                {
                    _mouseDown = MouseDownState.Text;
                    _inDoubleMouse = false;
                    _textbox.OnMouseDown(e);
                }
            }
        }

        private void SpawnDropdown()
        {
            SingleControlForm spawned = new SingleControlForm();
            TeltaNexListBox popup = new TeltaNexListBox(this);
            // Copy those UIG properties that we want to persist.
            popup.StateVariableItems = StateVariableItems;
            popup.ValueArray = ValueArray;
            popup.Font = Font;
            // A transparent popup would show whatever is behind the floating form, so white is
            // used instead.
            popup.BackColor = (BackColor == Color.Transparent) ? Color.White : BackColor;
            popup.ForeColor = ForeColor;
            popup.Location = Point.Empty;
            popup.Size = new Size(Width, popup.IdealHeight);
            // The popup shares the ValueChanged handler and the same ValueArray, so a pick in the
            // list goes through the same write path as the combo.
            popup.ValueChanged = ValueChanged;
            // Need to figure out if we draw the combo list below or above
            // the actual combo box by determining the space available
            Point formloc = Parent.PointToScreen(Location);
            Screen scrn = Screen.PrimaryScreen;
            if (formloc.Y + Height + popup.Height < scrn.Bounds.Height)
            {
                spawned.Location = new Point(formloc.X, formloc.Y + Height);
            }
            else
            {
                spawned.Location = new Point(formloc.X, formloc.Y - popup.Height);
            }
            spawned.Controls.Add(popup);
            popup.Show();
            spawned.Show();
        }

        /// <summary>
        /// Mouse up control handling.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // After a double-click the text box already handled the gesture, so the trailing
            // mouse-up is not passed on again.
            if ((_mouseDown == MouseDownState.Text) && (!_inDoubleMouse))
            {
                _textbox.OnMouseUp(e);
            }

            _mouseDown = MouseDownState.None;
        }

        /// <summary>
        /// Handle loss of mouse capute.
        /// </summary>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);

            if ((_mouseDown == MouseDownState.Text) && (!_inDoubleMouse))
            {
                // Losing capture ends a text drag as if the button were released. Null is passed
                // because there is no mouse position.
                _textbox.OnMouseUp(null);
            }

            _mouseDown = MouseDownState.None;
        }

        /// <summary>
        /// Handle mouse movement while mouse down.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_mouseDown == MouseDownState.Text)
            {
                _textbox.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Handle double-click.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (_comboStyle != ComboBoxStyle.DropDownList)
            {
                _inDoubleMouse = true;
                _textbox.OnMouseDoubleClick(e);
            }
        }
        #endregion

        #region Keyboard Events
        private void UpdateToolDynamicTooltip()
        {
            if (IsReadable && !String.IsNullOrEmpty(ToolTipText))
            {
                TeltaNexControlForm frm = ParentForm as TeltaNexControlForm;
                if (frm != null)
                    frm.SetToolTipText(this, ToolTipText);
            }
        }

        /// <summary>
        /// Handle mouse move within control
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            UpdateToolDynamicTooltip();

            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Handle key pressing from UI
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (IsWriteable)
            {
                if (keyData == Keys.Up)
                {
                    // Move to the previous item in the list.
                    if (_selectedIdx > 0) { SelectedIndex = _selectedIdx - 1; }

                    return true; // Done with key
                }
                else if (keyData == Keys.Down)
                {
                    // Move to the next index item in the list
                    if (_selectedIdx < (_items.Count - 1)) { SelectedIndex = _selectedIdx + 1; }
                    return true;
                }
                else if (_comboStyle != ComboBoxStyle.DropDownList && _textbox.ProcessDialogKey(keyData))
                {
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Handle general key presses
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (_comboStyle != ComboBoxStyle.DropDownList && IsWriteable) { _textbox.OnKeyPress(e); }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Tell the text box to refresh its visuals.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            if (_comboStyle != ComboBoxStyle.DropDownList)
            {
                _textbox.OnEnter(e);
            }
            else
            {
                InvalidateEx();
            }
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            // The editable styles (DropDown and Simple) commit typed text on leaving.
            if (_comboStyle != ComboBoxStyle.DropDownList)
            {
                _textbox.OnLeave(e);
                base.OnLeave(e);
                UpdateStateVariable();
            }
            else
            {
                base.OnLeave(e);
                InvalidateEx();
            }
        }

        #endregion

        #region MorphFunctions
        /// <summary>
        /// Take the on control vars and show them in the dynamic context menu.
        /// </summary>
        public override void SetupContextMenu()
        {
            base.SetupContextMenu();
            if (_comboStyle != ComboBoxStyle.DropDownList)
            {
                _textbox.SetupContextMenu(_contexMenuStrip);
            }
        }
        #endregion

        #region Utility Functions

        System.Drawing.Graphics IHProHasTextBoxComp.CreateGraphics()
        {
            return this.CreateGraphics();
        }

        /// <summary>
        /// Tell TeltaNex which properties to not show in property window
        /// </summary>
        public override System.Collections.ArrayList HiddenProperties
        {
            get
            {
                System.Collections.ArrayList a = base.HiddenProperties;
                a.Add("AccessibleDescription"); a.Add("AccessibleName"); a.Add("AccessibleRole");
                a.Add("RightToLeft");  a.Add("AllowDrop");
                a.Add("ContextMenu"); a.Add("Enabled"); a.Add("ImeMode"); a.Add("Locked"); a.Add("CausesValidation");
                a.Add("Modifiers"); a.Add("AutoScroll"); a.Add("AutoScrollMargin");
                a.Add("AutoScrollMinSize"); a.Add("Cursor"); a.Add("Visible"); a.Add("DynamicProperties");
                a.Add("Tag"); a.Add("DataBindings"); a.Add("Anchor"); a.Add("Dock");
                a.Add("DockPadding"); a.Add("BackgroundImage");a.Add("BackgroundImageInfo");
                return a;
            }
        }

        public override void WriteProperties(System.Collections.Hashtable h)
        {
            base.WriteProperties(h);
            // Hashtable.Add throws if the base class already wrote the same key, so these keys
            // must stay unique across the hierarchy.
            h.Add("Style", DropDownStyle.ToString());
            h.Add("Version", Version.ToString());
            h.Add("SelectedItemColor", global::Utilities.Safe.FromColor(SelectedItemColor));
        }

        public override void ReadProperties(System.Collections.Hashtable h)
        {
            base.ReadProperties(h);
            // Missing or bad stored values fall back to the current style and color. The color is
            // set through the field, so no repaint is requested.
            DropDownStyle = (System.Windows.Forms.ComboBoxStyle)global::Utilities.Safe.ToEnum(typeof(System.Windows.Forms.ComboBoxStyle), h["Style"], DropDownStyle);
            _selectedItemColor = global::Utilities.Safe.ToColor(h["SelectedItemColor"], _selectedItemColor);
        }

        /// <summary>
        /// Enables "Morph" functionality in TELTANEX controls that have HideControl      
        /// </summary>
        public override void MorphMe(TeltaNexControl srcCtrl)
        {
            base.MorphMe(srcCtrl);
            // A control morphed into a combo box always becomes editable DropDown, whatever style
            // it had.
            DropDownStyle = ComboBoxStyle.DropDown;
        }
        #endregion

        private enum MouseDownState
        {
            None, Text, Button
        }
    }

    /// <summary>
    /// Only exists to hide the space controls from the Band Description Tool and to add a "None" value to the ComboBox context menu.
    /// </summary>
    public class TeltaNexComboBoxWithNone : TeltaNexComboBox
    {
        protected override void RefreshCtrlList()
        {
            //rename "0" to "None"
            if (m_useList != null) 
            { foreach (DiscreteItem item in m_useList) { if (item.Label.Equals("0")) { item.Label = "None"; } } }

            base.RefreshCtrlList();
        }

        public override void SetupContextMenu()
        {
			base.SetupContextMenu();

            //rename context menu option from "Reset Param: 0" to "Reset Param: None"
            foreach (object obj in this._contexMenuStrip.Items)
            {
                // This matches the exact menu text the base class produces. Any item that is not a
                // ToolStripMenuItem, such as a separator, would make the cast null and throw.
                if ((obj as ToolStripMenuItem).Text.Equals("Reset Param: 0"))
                {
                    (obj as ToolStripMenuItem).Text = "Reset Param: None";
                }
            }
		}
        
    }
}
