/*
 * Modal dialog that exposes a settable WPF Window.
 */
using System.Windows;

namespace Foundation.Interfaces
{
    public interface ICloseableModalDialog
    {
        Window CloseableView { get; set; }
    }
}
