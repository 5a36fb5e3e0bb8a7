using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;

namespace ControlPanels
{
    /// <summary>
    /// Takes the mouse from the designer while its glyph is hit and reports each release of a
    /// button, at the last point the mouse was seen in the adorner window.
    /// </summary>
    public class MouseBehavior : Behavior
    {
        private readonly MouseEventHandler _onMouseUp;
        private Point _lastLocation;

        public MouseBehavior(MouseEventHandler onMouseUp)
        {
            _onMouseUp = onMouseUp;
        }

        public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
        {
            _lastLocation = mouseLoc;
            return true;
        }

        public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
        {
            _lastLocation = mouseLoc;
            return true;
        }

        public override bool OnMouseUp(Glyph g, MouseButtons button)
        {
            _onMouseUp?.Invoke(this, new MouseEventArgs(button, 1, _lastLocation.X, _lastLocation.Y, 0));
            return true;
        }
    }
}
