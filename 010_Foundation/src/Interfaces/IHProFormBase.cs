/*
 * Form pane that also acts as a live control that can draw while invisible and handles
 * convert-to-custom. It adds setters for floating state and menu refresh.
 */
using System.Windows.Controls;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Foundation.Interfaces
{
    public interface IHProFormBase : IFormPane, ILiveControl, IDrawInvisibleControl, INeedConvertToCustomHandler
    {
        void SetIsFloating(bool isFloating);
        void UpdateConvertToCustomMenuItems();
    }
}
