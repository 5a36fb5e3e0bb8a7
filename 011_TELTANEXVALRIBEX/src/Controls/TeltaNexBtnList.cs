/*
 * A button that cycles through its value list. A left-button press, release or click, whichever
 * Action names, calls Step, which advances SelectedIndex modulo the item count. The SelectedIndex
 * setter reports the change through SelectChanged and repaints. DrawFast looks up the
 * StateIndicationItem at that index for colour, image and label. Without one, it falls back to the
 * list entry's label and the control's fore colour. In design mode, on a parameter that is not
 * writeable, or with an empty list, presses change nothing.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A button that steps through the entries of its value list: each press (on down, up or
    /// click as Action says) selects the next entry and sets the parameter to it. It shows the
    /// state indication (colour, label, image) of the selected entry.
    /// </summary>
    [TeltaNexControl]
    [Description("Multi-State Button")]
    [ToolboxName("Multi-State Button")]
    public class TeltaNexBtnList : TeltaNexDiscreteControl, IDrawFastControl
    {
        /// <summary>
        /// -1 means no entry is selected, which draws an empty label.
        /// </summary>
        private int m_selectedIndex = -1;
        /// <summary>
        /// Indexed in step with the value list but may be shorter. Entries past its end draw with
        /// the list label and no fill.
        /// </summary>
        private StateIndicationItem[] m_stateItems = new StateIndicationItem[0];
        private OnOffAction m_action = OnOffAction.OnDown;

        public TeltaNexBtnList()
        {
            // Accepts numeric or text parameters, and can be turned into a combo box, list box or
            // radio buttons.
            _controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexComboBox), typeof(TeltaNexListBox), typeof(TeltaNexRadBtns) };
            Size = new Size(50, 50);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            HelpLink = "Button_MultiState.htm";
        }

        public override string HappyClassName
        {
            get { return "Button - Multi-State"; }
        }

        /// <summary>The look of each entry of the value list, by index.</summary>
        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("State Indications")]
        public StateIndicationItem[] StateIndicationItems
        {
            get { return m_stateItems; }
            set
            {
                m_stateItems = value ?? new StateIndicationItem[0];
                InvalidateEx();
            }
        }

        [Category("\t\t\t\t\tBehavior")]
        [DisplayName("Button Action")]
        [DefaultValue(typeof(OnOffAction), "OnDown")]
        public OnOffAction Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                // Any value is stored without a range check. DrawFast checks the bounds before
                // using it for a lookup.
                m_selectedIndex = value;
                SelectChanged(this, System.EventArgs.Empty);
                InvalidateEx();
            }
        }

        [Browsable(false)]
        public override int CtrlItemCount
        {
            // A missing list counts as zero entries, which stops Step from dividing by zero.
            get { return m_useList == null ? 0 : m_useList.Length; }
        }

        protected override void RefreshCtrlList()
        {
            InvalidateEx();
        }

        /// <summary>Selects the entry after the current one, the first after the last.</summary>
        private void Step()
        {
            if (DesignMode || !IsWriteable || CtrlItemCount == 0)
                return;
            // For example, with 3 entries the index goes -1→0, 0→1, 1→2 and 2→0, so the first
            // press from no selection picks the first entry.
            SelectedIndex = (m_selectedIndex + 1) % CtrlItemCount;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only one of the three mouse handlers matches the Action setting, so each press steps
            // exactly once. Right-button presses only get the base handling.
            if (e.Button == MouseButtons.Left && m_action == OnOffAction.OnDown)
                Step();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && m_action == OnOffAction.OnUp)
                Step();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left && m_action == OnOffAction.OnClick)
                Step();
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // The item is null when the index is outside the state items, for example at -1 or
            // beyond a shorter array.
            StateIndicationItem item = m_selectedIndex >= 0 && m_selectedIndex < m_stateItems.Length ? m_stateItems[m_selectedIndex] : null;
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            string text = item != null ? item.LabelText
                : (m_selectedIndex >= 0 && m_selectedIndex < CtrlItemCount ? m_useList[m_selectedIndex].Label : "");
            Color fore = item != null ? item.LabelColor : ForeColor;
            if (item != null)
            {
                // When greyed, the fill colour and the label colour are both passed through
                // greyMatrix.
                using (var brush = new SolidBrush(Greyed ? AdjustColor(item.BackingColor, greyMatrix) : item.BackingColor))
                    dc.FillRectangle(brush, rect);
                if (item.BackingImage != null)
                    DrawImageUsingDrawState(dc, item.BackingImage, rect, 0.09f);
            }
            TextRenderer.DrawText(dc, text ?? "", Font, rect, Greyed ? AdjustColor(fore, greyMatrix) : fore,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            // The rectangle is one pixel smaller than the control, so the right and bottom border
            // lines fall inside it.
            dc.DrawRectangle(SystemPens.ControlDark, rect);
            // The focus rectangle is only drawn when SeeFocus is set and the control has focus.
            if (SeeFocus && Focused)
                ControlPaint.DrawFocusRectangle(dc, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
