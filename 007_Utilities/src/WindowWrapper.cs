using System;
using System.Windows;
using System.Windows.Interop;

namespace Utilities
{
    /// <summary>
    /// The program's main window as a WinForms owner: forms shown with it stay in front of the
    /// main window. The shell hands over the main window's handle once it is loaded.
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private static IntPtr _primaryGUIThreadHWnd = IntPtr.Zero;

        public IntPtr Handle
        {
            get { return _primaryGUIThreadHWnd; }
        }

        public static void SetPrimaryGUIThreadHWnd(IntPtr hWnd)
        {
            _primaryGUIThreadHWnd = hWnd;
        }

        /// <summary>
        /// Makes owner the owner of a WPF window; with no owner window the main window's handle is used.
        /// </summary>
        public static void SetOwner(Window window, Window owner)
        {
            if (owner != null)
                window.Owner = owner;
            else
                new WindowInteropHelper(window).Owner = _primaryGUIThreadHWnd;
        }
    }
}
