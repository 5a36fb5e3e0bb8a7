namespace TELTANEX.VALRIBEX.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// A panel window of widgets: it shows the tooltip a widget hands it as the mouse enters.
    /// </summary>
    public class TeltaNexControlForm : TeltaNexFormBase
    {
        private readonly ToolTip _toolTip = new ToolTip();

        /// <summary>Points every widget of the form (in containers too) at the parameters of obj and attaches it.</summary>
        public void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj)
        {
            IHProContainerHelper.WalkForm(Controls, (ctrl, args) =>
            {
                var svControl = ctrl as TeltaNexSVControl;
                if (svControl != null)
                    svControl.Attach(obj);
            }, null);
        }

        /// <summary>Has every widget of the form show its parameters' current values again.</summary>
        public void UpdateControls()
        {
            IHProContainerHelper.WalkForm(Controls, (ctrl, args) =>
            {
                var svControl = ctrl as TeltaNexSVControl;
                if (svControl != null)
                    svControl.Attached();
            }, null);
        }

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
