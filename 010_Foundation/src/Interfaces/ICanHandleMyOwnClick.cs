/*
 * Decides from the click position whether the object should handle its own click.
 */
using System.Windows;

namespace Foundation.Interfaces
{
    public interface ICanHandleMyOwnClick
    {
        bool ShouldNannyLetMeHandleMyOwnClick(Point clickPosition);
    }
}
