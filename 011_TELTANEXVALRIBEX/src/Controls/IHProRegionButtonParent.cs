namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A container that passes a region button's mouse events on to the widgets under it.
    /// </summary>
    public interface IHProRegionButtonParent
    {
        void RouteMouseEvent(IHProRegionButton sender, MouseEventArgs e, RoutedMouseEvent eventType);
        void RouteMouseMove(IHProRegionButton sender, MouseEventArgs e);
        void RouteMouseLeave(EventArgs e);
    }
}
