/*
 * Two panel decorations tied to no parameter: a text note and a picture. Each one repaints when
 * its Text or Image changes. Both paint through DrawFast, which Draw and OnPaint share, and which
 * draws the base background first.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>A free text note on a panel, tied to no parameter; its text wraps within its bounds.</summary>
    [TeltaNexControl]
    [Description("Note")]
    [ToolboxName("Note")]
    public class TeltaNexNote : TeltaNexControl, IDrawFastControl
    {
        public TeltaNexNote()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.LightYellow;
            Size = new Size(120, 60);
            Text = "Note";
            HelpLink = "Note.htm";
        }

        public override string HappyClassName
        {
            get { return "Note"; }
        }

        /// <summary>
        /// Shown in the property grid under Appearance so the note's text can be edited; the setter
        /// repaints so the new text shows at once.
        /// </summary>
        [Browsable(true)]
        [Category("\t\t\t\t\tAppearance")]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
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
            // WordBreak wraps lines at the client width, starting from the top left corner.
            TextRenderer.DrawText(dc, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.Left | TextFormatFlags.Top);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }

    /// <summary>A picture on a panel, tied to no parameter; the image is stretched to the control's bounds.</summary>
    [TeltaNexControl]
    [Description("Image")]
    [ToolboxName("Image")]
    public class TeltaNexBitmap : TeltaNexControl, IDrawFastControl
    {
        private Image m_image;

        public TeltaNexBitmap()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Size = new Size(64, 64);
            HelpLink = "Image.htm";
        }

        public override string HappyClassName
        {
            get { return "Image"; }
        }

        [Category("\t\t\t\t\tAppearance")]
        public Image Image
        {
            get { return m_image; }
            set
            {
                // The image is neither copied nor disposed here; the control draws whichever
                // object it was last given.
                m_image = value;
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
            // A null image leaves just the background; any other image is stretched to the client
            // area, so its aspect ratio is not kept.
            if (m_image != null)
                dc.DrawImage(m_image, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
