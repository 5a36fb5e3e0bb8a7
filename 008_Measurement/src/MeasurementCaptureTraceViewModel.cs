/*
 * Asks the user for a name for a captured trace in a dialog titled "Capture Trace". OK closes with
 * a true result and Cancel with a false one, and the caller then reads TraceName.
 */
using Caliburn.Micro;
using Foundation.Interfaces;
using PMComponents.Controls;
using System.Windows.Input;

namespace Measurement
{
    public class MeasurementCaptureTraceViewModel : Screen, IMeasurementCaptureTraceViewModel
    {
        private const string DIALOG_TITLE = "Capture Trace";

        private string _traceName;

        public MeasurementCaptureTraceViewModel()
        {
            DisplayName = DIALOG_TITLE;
        }

        public string TraceName
        {
            get
            {
                return _traceName;
            }

            set
            {
                // Null, empty or whitespace input is ignored, so TraceName keeps its last
                // non-blank value, or null if none was ever set. No change notification is raised.
                if (!string.IsNullOrWhiteSpace(value) && _traceName != value)
                {
                    _traceName = value;
                }
            }
        }

        public void TraceName_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(sender);
        }

        public void OnOk()
        {
            TryClose(true);
        }

        public void OnCancel()
        {
            TryClose(false);
        }
    }
}
