using System.Drawing;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// The button under a column of the mixed-state editor: a click sets every parameter of the
    /// editor to the value of the column's one (Primary).
    /// </summary>
    public class ForceButton : TeltaNexSVControl
    {
        public ForceButton()
        {
            Text = "Force All";
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>The index among the items whose value the others take.</summary>
        public int Primary { get; set; }

        /// <summary>The primary value written to every item.</summary>
        public void Force()
        {
            if (Primary < 0 || Primary >= _StateVariableItems.Count)
                return;
            StateVariable from = _StateVariableItems[Primary].SV;
            if (from == null)
                return;
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi != null && svi.SV != null && svi.SV != from)
                    svi.SV.SetValue(this, from.Value);
            }
        }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            Force();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ButtonRenderer.DrawButton(e.Graphics, ClientRectangle, Text, Font, SeeFocus && Focused,
                Enabled ? System.Windows.Forms.VisualStyles.PushButtonState.Normal : System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
        }
    }
}
