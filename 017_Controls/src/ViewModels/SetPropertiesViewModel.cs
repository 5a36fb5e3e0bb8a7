/*
 * Drives a small dialog for entering one value. When the view loads, it focuses the text box,
 * clears the window's system-menu style bit and resets the value to 1. OK and Cancel both close
 * through TryClose. OnDeactivate then swaps the value for an empty string unless OK was pressed,
 * so PropertyValue tells a confirmed entry from a cancelled one.
 */
using System;
using System.Runtime.InteropServices;
using Caliburn.Micro;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows;
using Controls.Views;
using Foundation;

namespace Controls.ViewModels
{
    public class SetPropertiesViewModel : Screen, ISetProperties
    {
        /// <summary>
        /// The Win32 style index and the system-menu style bit used with GetWindowLong and
        /// SetWindowLong.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;

        private object _value;
        private bool _setValue;
        private int _minimumValue;
        private int _maximumValue;

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public SetPropertiesViewModel()
        {            
            DisplayName = "Add BLU Link Channels";
            _value = 1;
            _minimumValue = 1;
        }

        public object PropertyValue
        {
            get { return _value; }
            set { _value = value; }
        }

        public void OnOKClicked(object sender, MouseEventArgs eventArgs)
        {
            // OnDeactivate reads this flag when the dialog closes to decide whether to keep the
            // entered value.
            _setValue = true;
            TryClose();
        }

        public void OnCancelClicked(object sender, MouseEventArgs eventArgs)
        {
            _setValue = false;
            TryClose();
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            var thisView = view as SetPropertiesView;
            if (thisView != null)
            {
                thisView.textBox1.Focus();
            }

            IntPtr hwnd = new WindowInteropHelper(view as Window).Handle;
            // Clearing WS_SYSMENU removes the title-bar system menu and close box, so the dialog
            // is closed through its own buttons.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);

            // Reset on each load so the dialog starts at 1 and unconfirmed.
            _value = 1;
            _setValue = false;
        }

        public override void TryClose(bool? dialogResult)
        {
            base.TryClose(dialogResult);
        }

        protected override void OnDeactivate(bool close)
        {
            // Cancel, or any close without OK, leaves an empty string in place of the typed value.
            if (!_setValue)
            {
                _value = string.Empty;
            }
            base.OnDeactivate(close);
        }

        public int MaximumValue
        {
            get { return _maximumValue; }
            set
            {
                _maximumValue = value;
                // Raised so bound views pick up a new limit; the maximum stays 0 until set, while
                // the minimum starts at 1.
                NotifyOfPropertyChange(() => MaximumValue);
            }
        }

        public int MinimumValue
        {
            get { return _minimumValue; }
            set
            {
                _minimumValue = value;
                NotifyOfPropertyChange(() => MinimumValue);
            }
        }
    }
}
