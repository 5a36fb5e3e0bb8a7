/*
 * Shows a modal WinForms message box and reports which button was pressed. The Answer and
 * DialogType enums give several names to one value, so every spelling of a kind behaves the same.
 * The Dialog<T> constructor builds the window, shows it and returns only once it closes, leaving
 * the pressed answer in GivenResponse. IconOf turns the kind into a system icon.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Utilities
{
    /// <summary>
    /// Answers a Dialog offers as buttons. Callers spell some in several ways; each spelling is
    /// one value.
    /// </summary>
    public enum Answer
    {
        OK = 0,
        Ok = OK,
        Cancel = 1,
        Yes = 2,
        YES = Yes,
        No = 3,
        NO = No,
        CLOSE = 4,
    }

    /// <summary>
    /// Kind of a Dialog; it picks the icon. Callers spell the kinds in several ways; each spelling
    /// is one value.
    /// </summary>
    public enum DialogType
    {
        Information = 0,
        Info = Information,
        Message = Information,
        MessageBox = Information,
        Notification = Information,
        NOTIFICATION = Information,
        OK = Information,
        OKOnly = Information,
        OkOnly = Information,
        CLOSE = Information,
        Save = Information,
        Warning = 1,
        WARNING = Warning,
        WarningMessage = Warning,
        ISSUE = Warning,
        OutsideChance = Warning,
        miscretry = Warning,
        WarningOkCancel = Warning,
        Warning_OK = Warning,
        Error = 2,
        ERROR = Error,
        ErrorMessage = Error,
        ExceptionError = Error,
        Question = 3,
        YesNo = Question,
        YesNoCancel = Question,
        YesNoNeverStop = Question,
        OkCancel = Question,
        CANCEL = Question,
        WrongDevice = 4,
        UnableToMatch = 5,
        UnableToTalk = 6,
        ResidualChannel = 7,
    }

    /// <summary>
    /// A modal message with one button per answer, shown when it is created. GivenResponse holds
    /// the button pressed, or the default answer (else the first) when the window is closed
    /// without one.
    /// </summary>
    public class Dialog<T>
    {
        /// <summary>
        /// With no answers the default answer is default(T).
        /// </summary>
        public Dialog(DialogType type, string title, string message, params T[] answers)
            : this(type, answers.FirstOrDefault(), title, message, answers)
        {
        }

        public Dialog(DialogType type, T defaultAnswer, string title, string message, params T[] answers)
        {
            // Set before the window opens, so closing it without a button leaves this value.
            GivenResponse = defaultAnswer;
            using (var form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterScreen, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, ShowInTaskbar = false })
            {
                var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(10) };
                layout.Controls.Add(new PictureBox { Image = IconOf(type).ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize }, 0, 0);
                // A maximum height of 0 puts no limit on height, so long text wraps at 480 pixels
                // and the label grows downward.
                layout.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(480, 0) }, 1, 0);
                var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
                // The panel lays buttons out right to left, so adding them in reverse shows them
                // in the given order: for answers Yes, No, No is added first and sits rightmost,
                // with Yes to its left.
                foreach (var answer in Enumerable.Reverse(answers))
                {
                    // For an enum with aliased values such as Answer, .NET does not define which
                    // of the equal names ToString returns.
                    var button = new Button { Text = answer.ToString(), AutoSize = true };
                    T given = answer;
                    // Closing the form makes ShowDialog return, which ends the constructor.
                    button.Click += (s, e) => { GivenResponse = given; form.Close(); };
                    buttons.Controls.Add(button);
                }
                layout.Controls.Add(buttons, 1, 1);
                form.Controls.Add(layout);
                form.ShowDialog();
            }
        }

        public T GivenResponse { get; private set; }

        private static Icon IconOf(DialogType type)
        {
            // Aliases share a value, so the Warning case also catches WARNING, ISSUE, miscretry
            // and the rest; Information, its aliases and any unnamed value fall to default.
            switch (type)
            {
                case DialogType.Warning:
                case DialogType.WrongDevice:
                case DialogType.UnableToMatch:
                case DialogType.UnableToTalk:
                case DialogType.ResidualChannel: return SystemIcons.Warning;
                case DialogType.Error: return SystemIcons.Error;
                case DialogType.Question: return SystemIcons.Question;
                default: return SystemIcons.Information;
            }
        }
    }
}
