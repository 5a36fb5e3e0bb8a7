/*
 * Reports whether an object is stacked on end and gives its transform. It also reports array frame
 * use and orientation.
 */
using System.Windows.Media;

namespace Foundation.Interfaces
{
    public interface IStackOnEnd
    {
        bool IsStackedOnEnd { get; }
        Transform StackedOnEndTransform { get; }
        bool IsUsingArrayFrame { get; }
        System.Windows.Controls.Orientation ArrayFrameOrientation { get; }
    }
}
