/*
 * Wraps the WinForms MessageBox behind the program's own button, image and result enums. Show maps
 * the buttons through ButtonsOf and the image through IconOf, calls MessageBox.Show, and maps the
 * DialogResult back through ResultOf. Each mapping has a default case, so an undefined enum value
 * still shows a box: an OK button, no icon, and a None result.
 */
using System.Windows.Forms;

namespace Utilities
{
    public enum WPFMessageBoxButtons
    {
        OK = 0,
        /// <summary>
        /// Ok and Yes share OK's value 0, so ButtonsOf shows a single OK button for both.
        /// </summary>
        Ok = OK,
        /// <summary>
        /// A single button that confirms; it answers OK.
        /// </summary>
        Yes = OK,
        OKCancel = 1,
        YesNo = 2,
        /// <summary>
        /// YesNo_Question is only an alias of YesNo (2); it does not pick the Question icon, which
        /// comes from the image argument alone.
        /// </summary>
        YesNo_Question = YesNo,
        YesNoCancel = 3,
        RetryCancel = 4,
    }

    public enum WPFMessageBoxImage
    {
        None = 0,
        Information = 1,
        Question = 2,
        Warning = 3,
        /// <summary>
        /// Exclamation and Stop share the values of Warning and Error, so IconOf treats each pair
        /// the same.
        /// </summary>
        Exclamation = Warning,
        Error = 4,
        Stop = Error,
    }

    public enum WPFMessageBoxResult
    {
        /// <summary>
        /// ResultOf returns None for any DialogResult it has no case for.
        /// </summary>
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 3,
        No = 4,
        Retry = 5,
    }

    /// <summary>
    /// The program's modal message box: a caption, a message, a set of buttons and an icon; it
    /// answers the button pressed (Cancel, or No where there is no Cancel, when it is closed).
    /// </summary>
    public static class WPFMessageBox
    {
        public static WPFMessageBoxResult Show(string message)
        {
            // Empty caption, a single OK button and no icon.
            return Show(string.Empty, message);
        }

        public static WPFMessageBoxResult Show(string caption, string message, WPFMessageBoxButtons buttons = WPFMessageBoxButtons.OK, WPFMessageBoxImage image = WPFMessageBoxImage.None)
        {
            // MessageBox.Show takes the text before the caption, the reverse of this method's
            // parameter order.
            return ResultOf(MessageBox.Show(message, caption, ButtonsOf(buttons), IconOf(image)));
        }

        private static MessageBoxButtons ButtonsOf(WPFMessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case WPFMessageBoxButtons.OKCancel: return MessageBoxButtons.OKCancel;
                case WPFMessageBoxButtons.YesNo: return MessageBoxButtons.YesNo;
                case WPFMessageBoxButtons.YesNoCancel: return MessageBoxButtons.YesNoCancel;
                case WPFMessageBoxButtons.RetryCancel: return MessageBoxButtons.RetryCancel;
                // Also catches OK, its aliases and undefined numbers; for example,
                // (WPFMessageBoxButtons)7 shows an OK button.
                default: return MessageBoxButtons.OK;
            }
        }

        private static MessageBoxIcon IconOf(WPFMessageBoxImage image)
        {
            switch (image)
            {
                case WPFMessageBoxImage.Information: return MessageBoxIcon.Information;
                case WPFMessageBoxImage.Question: return MessageBoxIcon.Question;
                case WPFMessageBoxImage.Warning: return MessageBoxIcon.Warning;
                case WPFMessageBoxImage.Error: return MessageBoxIcon.Error;
                default: return MessageBoxIcon.None;
            }
        }

        private static WPFMessageBoxResult ResultOf(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.OK: return WPFMessageBoxResult.OK;
                case DialogResult.Cancel: return WPFMessageBoxResult.Cancel;
                case DialogResult.Yes: return WPFMessageBoxResult.Yes;
                case DialogResult.No: return WPFMessageBoxResult.No;
                case DialogResult.Retry: return WPFMessageBoxResult.Retry;
                // DialogResult values such as Abort, Ignore or None end here.
                default: return WPFMessageBoxResult.None;
            }
        }
    }
}
