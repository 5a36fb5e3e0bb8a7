namespace TELTANEX.VALRIBEX.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>A control its container can paint, at its bounds, onto the container's surface.</summary>
    public interface IDrawControl
    {
        int Left { get; set; }

        int Top { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        void Draw(Graphics g);
    }

    /// <summary>Called for each control a container walk reaches.</summary>
    public delegate void FormWalkerCallback(Control ctrl, object args);

    /// <summary>The mouse event a region button passes on to the controls lying on it.</summary>
    public enum RoutedMouseEvent
    {
        OnMouseDown,
        OnMouseUp,
        OnMouseMove,
        OnMouseClick,
        OnMouseDoubleClick
    }
}
