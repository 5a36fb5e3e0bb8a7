/*
 * A text link that opens another panel. PanelId is stored in the control's property table as an
 * address string and rebuilt from that string on load. A click outside the designer asks
 * SystemFunctionMediator to show that panel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>Underlined text on a panel that opens another panel when clicked.</summary>
    [TeltaNexControl]
    [Designer(typeof(TeltaNexLinkLabelDesigner))]
    [Description("Panel Link")]
    [ToolboxName("Panel Link")]
    public class TeltaNexPanelLink : TeltaNexControl, IDrawFastControl
    {
        public TeltaNexPanelLink()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            ForeColor = Color.Blue;
            Size = new Size(100, 20);
            Cursor = Cursors.Hand;
            HelpLink = "Panel_Link.htm";
        }

        public override string HappyClassName
        {
            get { return "Panel Link"; }
        }

        /// <summary>The panel the link opens.</summary>
        [Browsable(false)]
        public global::Utilities.FormId PanelId { get; set; }

        public override void WriteProperties(System.Collections.Hashtable h)
        {
            base.WriteProperties(h);
            // Without a panel the key is left out, and reading such a table back leaves PanelId as
            // it was.
            if (PanelId != null)
                h.Add("PanelId", PanelId.ToString());
        }

        public override void ReadProperties(System.Collections.Hashtable h)
        {
            base.ReadProperties(h);
            string id = h["PanelId"] as string;
            if (!string.IsNullOrEmpty(id))
            {
                // The saved string is parsed as a network address, whose node, vd and Obj parts
                // make up the form id.
                var a = new global::Utilities.IQNetAddress(id);
                PanelId = new global::Utilities.FormId(a.node, a.vd, a.Obj);
            }
        }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            // Clicks in the designer get only the base handling, so editing a panel never opens
            // the linked one.
            if (!DesignMode)
                SystemFunctionMediator.DisplayPanel(PanelId);
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // An underlined copy of the control's font is made for each paint and disposed after
            // the text is drawn.
            using (var font = new Font(Font, FontStyle.Underline))
                TextRenderer.DrawText(dc, Text, font, ClientRectangle, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
