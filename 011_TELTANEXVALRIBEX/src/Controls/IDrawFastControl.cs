namespace TELTANEX.VALRIBEX.Controls
{
    using System.Drawing;

    /// <summary>
    /// A control that can paint itself straight into a given Graphics (the caller arranges
    /// double buffering) and repaint through InvalidateEx.
    /// </summary>
    public interface IDrawFastControl
    {
        void DrawFast(Graphics dc);

        void InvalidateEx();

        Rectangle ControlRectangle { get; }
    }
}
