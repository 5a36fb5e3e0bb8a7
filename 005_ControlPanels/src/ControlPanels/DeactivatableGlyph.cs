using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;

namespace ControlPanels
{
    /// <summary>
    /// An invisible glyph over the control under design. While enabled it takes the mouse over that
    /// control, so its behavior gets the clicks instead of the designer; while disabled the
    /// designer works as usual.
    /// </summary>
    public class DeactivatableGlyph : Glyph
    {
        private readonly NestedControlTranslator _translator;

        public DeactivatableGlyph(Behavior behavior, NestedControlTranslator translator) : base(behavior)
        {
            _translator = translator;
        }

        public bool IsEnabled { get; set; }

        public override Rectangle Bounds
        {
            get { return _translator.InnerControlBoundsInAdornerWindow; }
        }

        public override Cursor GetHitTest(Point p)
        {
            return IsEnabled && Bounds.Contains(p) ? Cursors.Cross : null;
        }

        public override void Paint(PaintEventArgs pe)
        {
        }
    }
}
