namespace TELTANEX.VALRIBEX.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// A panel window of widgets: it shows the tooltip a widget hands it as the mouse enters.
    /// </summary>
    public class TeltaNexControlForm : TeltaNexFormBase
    {
        private readonly ToolTip _toolTip = new ToolTip();

        public void SetToolTipText(Control ctrl, string text)
        {
            _toolTip.SetToolTip(ctrl, text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
