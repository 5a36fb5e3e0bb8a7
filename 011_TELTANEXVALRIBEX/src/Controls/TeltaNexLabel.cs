/*
 * Shows the primary parameter's value as text. Each value change repaints the label, and the paint
 * turns TextAlign into TextRenderer flags and draws SVString, or nothing while the widget counts
 * as unreadable.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>Shows its parameter's value as text (in the widget's units and format); it cannot change it.</summary>
    [TeltaNexControl]
    [Description("Value Label")]
    [ToolboxName("Label")]
    public class TeltaNexLabel : TeltaNexSVControl, IDrawFastControl
    {
        private ContentAlignment m_textAlign = ContentAlignment.MiddleCenter;

        public TeltaNexLabel()
        {
            _controlType = eControlCompatibility.ALL;
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexTextBox), typeof(TeltaNexGradMeter) };
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Size = new Size(80, 20);
            HelpLink = "Label.htm";
        }

        public override string HappyClassName
        {
            get { return "Label"; }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Text Alignment")]
        [DefaultValue(ContentAlignment.MiddleCenter)]
        public ContentAlignment TextAlign
        {
            get { return m_textAlign; }
            set
            {
                m_textAlign = value;
                InvalidateEx();
            }
        }

        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            // Repaints before passing the change on; the base hook does nothing, so the text is
            // read fresh from the variable at paint time.
            InvalidateEx();
            base.StateVariableValueChanged(obj, svid);
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // ContentAlignment keeps one bit per cell: left, centre and right are 1, 2 and 4
            // within a hex digit, and top, middle and bottom rows use successive digits.
            // MiddleRight is 0x40, so it meets the 0x444 mask and gets Right; it also lies between
            // 0x10 and 0x100, so it gets VerticalCenter.
            int a = (int)m_textAlign;
            TextFormatFlags flags = ((a & 0x444) != 0 ? TextFormatFlags.Right : (a & 0x222) != 0 ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left)
                | (a >= 0x100 ? TextFormatFlags.Bottom : a >= 0x10 ? TextFormatFlags.VerticalCenter : TextFormatFlags.Top);
            TextRenderer.DrawText(dc, IsReadable ? SVString : "", Font, ClientRectangle, ForeColor, flags);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
