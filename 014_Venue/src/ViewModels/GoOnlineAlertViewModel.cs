using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Venue.ViewModels
{
    /// <summary>
    /// Modal prompt shown when going online. The view model reports through CanMute whether the
    /// user chose to mute.
    /// </summary>
    public class GoOnlineAlertViewModel : Screen, IGoOnlineAlertViewModel
    {
        private const int GWL_STYLE = -16;         //index for style changing
        /// <summary>
        /// Clearing this style removes the close button, so the dialog can only be dismissed
        /// through its two choices.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;    //window style for hiding close(X)
        private bool _canMute;

        #region Native methods
        /// <summary>
        /// Retrieves the specified 32-bit (<c>DWORD</c>) value from the extra class memory or the 32-bit value at the specified offset into the extra window memory of a window
        /// </summary>
        /// <param name="hWnd">Handle to a window.</param>
        /// <param name="nIndex">Zero-based offset to the value to be retrieved.</param>
        /// <returns>If the function succeeds, the return value is the requested value. If the function fails, the return value is zero. To get extended error information</returns>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// The SetWindowLong function changes an attribute of the specified window. 
        /// The function also sets the 32-bit (LONG) value at the specified offset into the extra window memory.
        /// </summary>
        /// <param name="hWnd">A handle to the window and, indirectly, the class to which the window belongs.</param>
        /// <param name="nIndex">The zero-based offset to the value to be set. Valid values are in the range zero through the number of bytes of extra window memory, minus the size of an integer.</param>
        /// <param name="dwNewLong">The replacement value.</param>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion

        public GoOnlineAlertViewModel()
        {
            DisplayName = @"System Mute";
        }

        /// <summary>
        /// Gets a value indicating whether this instance can mute.
        /// </summary>
        /// <value><c>true</c> if this instance can mute; otherwise, <c>false</c>.</value>
        public bool CanMute
        {
            get { return _canMute; }
        }

        /// <summary>
        /// Called when [view loaded].
        /// </summary>
        /// <param name="view">The view.</param>
        protected override void OnViewLoaded(object view)
        {
            // Reset on every load, so a reused instance does not keep an earlier choice.
            _canMute = false;
            // Assumes the view is a Window that already has a handle. A different view type gives
            // a null window here.
            var wih = new WindowInteropHelper(view as Window);
            var hWnd = wih.Handle;
            // Reads the current style and clears only the system-menu bit, so the other window
            // styles stay as they are.
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU);

            base.OnViewLoaded(view);
        }

        /// <summary>
        /// Forces the mute.
        /// </summary>
        public void ForceMute()
        {
            // Set before TryClose so the caller can read the choice once the dialog has closed.
            _canMute = true;
            TryClose();
        }

        /// <summary>
        /// Leaves the unchanged.
        /// </summary>
        public void LeaveUnchanged()
        {
            // Leaves CanMute false.
            TryClose();
        }
    }
}
