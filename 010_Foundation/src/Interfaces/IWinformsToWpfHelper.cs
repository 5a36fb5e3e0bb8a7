/*
 * Declares how a Windows Forms control is wrapped as a mobile pane and bound to a ContentPane
 * view.
 */
using System.Windows.Forms;

namespace Foundation.Interfaces
{
    public interface IWinformsToWpfHelper
    {
        IMobilePane WrapControlInMobilePane(Control content);

        void BindViewToViewModel(object content, Infragistics.Windows.DockManager.ContentPane view);
    }
}
