using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using TELTANEX.VALRIBEX.Controls;

namespace ControlPanels
{
    /// <summary>
    /// Maps between the design surface's adorner window and the control under design nested in the
    /// surface's view.
    /// </summary>
    public class NestedControlTranslator
    {
        private readonly Control _panel;
        private readonly Control _innerControl;
        private readonly BehaviorService _behaviorService;

        public NestedControlTranslator(Control panel, Control innerControl, BehaviorService behaviorService)
        {
            _panel = panel;
            _innerControl = innerControl;
            _behaviorService = behaviorService;
        }

        /// <summary>
        /// The point of the adorner window as a point on the control under design.
        /// </summary>
        public virtual Point GetPointOnInnerControl(Point pointInAdornerWindow)
        {
            return _innerControl.PointToClient(_behaviorService.AdornerWindowPointToScreen(pointInAdornerWindow));
        }

        /// <summary>
        /// Where the control under design lies in the adorner window, cut to the visible view.
        /// </summary>
        public virtual Rectangle InnerControlBoundsInAdornerWindow
        {
            get
            {
                Rectangle inner = _behaviorService.ControlRectInAdornerWindow(_innerControl);
                Rectangle view = _behaviorService.ControlRectInAdornerWindow(_panel);
                return Rectangle.Intersect(inner, view);
            }
        }
            /// <summary>
        /// Whether the designer may place controls inside the control: a panel window or a
        /// widget container.
        /// </summary>
        public static bool CanBeParent(object control)
        {
            return control is Form || control is IHProContainer;
        }

        /// <summary>
        /// The innermost control that can be a parent and lies under location (a point on root),
        /// and location as a point on that control. With none under it, root itself.
        /// </summary>
        public static void GetDeepestParentControlAtPoint(Control root, Point location, out Control parent, out Point point)
        {
            parent = root;
            point = location;
            Control child = parent.GetChildAtPoint(point, GetChildAtPointSkip.Invisible);
            while (child != null && CanBeParent(child))
            {
                point = child.PointToClient(parent.PointToScreen(point));
                parent = child;
                child = parent.GetChildAtPoint(point, GetChildAtPointSkip.Invisible);
            }
        }
    }
}
