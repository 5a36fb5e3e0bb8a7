/*
 * Draws fixed multi-line text. TextLines stores the lines, Text joins and splits them on '\n', and
 * every change repaints through InvalidateEx. Painting and the panel's fast draw both go through
 * DrawFast. It fills the back colour unless that is transparent, then maps the ContentAlignment
 * value onto the horizontal and vertical alignment of a StringFormat.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>Fixed text on a panel: its lines drawn in its font and colour, aligned as TextAlign says.</summary>
    [TeltaNexControl]
    [Description("Text")]
    [ToolboxName("Text")]
    public class TeltaNexAnnotation : TeltaNexControl, IDrawFastControl
    {
        /// <summary>
        /// This is never null, because the setter turns null into one empty line, so Text reads
        /// back "".
        /// </summary>
        private string[] m_textLines = new[] { "" };
        private ContentAlignment m_textAlign = ContentAlignment.MiddleLeft;

        public TeltaNexAnnotation()
        {
            // SupportsTransparentBackColor has to be set before BackColor becomes Transparent,
            // because a control without this style rejects a transparent back colour. ResizeRedraw
            // makes the alignment apply again after a resize.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Size = new Size(100, 20);
            HelpLink = "Text.htm";
        }

        public override string HappyClassName
        {
            get { return "Text"; }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Text")]
        public string[] TextLines
        {
            get { return m_textLines; }
            set
            {
                m_textLines = value ?? new[] { "" };
                InvalidateEx();
            }
        }

        /// <summary>The lines as one text, a line break between two.</summary>
        [Browsable(false)]
        public override string Text
        {
            get { return string.Join("\n", m_textLines); }
            // Null text becomes a single empty line. For example, "a\nb" becomes the lines "a" and
            // "b".
            set { TextLines = (value ?? "").Split('\n'); }
        }

        /// <summary>Whether the text is a Q bandwidth read-out; a label the designer makes for a control is not.</summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public bool DisplayQBandwidth { get; set; }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Text Alignment")]
        [DefaultValue(ContentAlignment.MiddleLeft)]
        public ContentAlignment TextAlign
        {
            get { return m_textAlign; }
            set
            {
                m_textAlign = value;
                InvalidateEx();
            }
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            using (var format = new StringFormat())
            using (var brush = new SolidBrush(ForeColor))
            {
                int a = (int)m_textAlign;
                // The ContentAlignment values are bit flags: Right is 0x4/0x40/0x400 and Center is
                // 0x2/0x20/0x200. For example, MiddleRight (0x40) & 0x444 is non-zero, so it maps
                // to Far.
                format.Alignment = (a & 0x444) != 0 ? StringAlignment.Far : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Near;
                // The rows are Top below 0x10, Middle from 0x10 to 0x40, and Bottom from 0x100 up.
                // For example, the default MiddleLeft (0x10) is centred vertically.
                format.LineAlignment = a >= 0x100 ? StringAlignment.Far : a >= 0x10 ? StringAlignment.Center : StringAlignment.Near;
                dc.DrawString(Text, Font, brush, ClientRectangle, format);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
