/*
 * Extends WPF's DragDeltaEventArgs with a ThumbName string, set once at construction, so a drag
 * handler can tell which named thumb moved.
 */
using System.Windows.Controls.Primitives;

namespace Controls.ViewModels
{
    public class DragDeltaEventArgsWithThumbName : DragDeltaEventArgs
    {
        public DragDeltaEventArgsWithThumbName(double horizontalChange, double verticalChange, string thumbName) : base(horizontalChange, verticalChange)
        {
            ThumbName = thumbName;
        }

        public string ThumbName { get; private set; }
    }
}
