/*
 * A view model for a dialog that lets the user pick between V4 and V5 speaker presets and whether
 * to show the dialog again, storing both choices in the injected preferences. When the view loads,
 * the two preset flags are read from the stored version value and the checkbox is cleared. The two
 * flag setters keep the flags opposite to each other and write the version back when a flag turns
 * on. Accept stores the show-again choice and closes the dialog, and ShowHelp opens a fixed help
 * topic.
 */
using System.Text;
using System.Windows.Forms;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using PMComponents.Interfaces;
using Utilities;

namespace PMComponents.ViewModels
{
    public class DPDAEducationViewModel : Caliburn.Micro.Screen, IDPDAEductionDialog
    {
        private bool _useV4Presets;
        private bool _useV5Presets;
        private readonly IPMPreferences _pmPreferences;

        public DPDAEducationViewModel(IPMPreferences pmPreferences)
        {
            GuardClause.Confirm("DPDAEducationViewModel constructor", pmPreferences);
            DisplayName = "DPDA Speaker Preset Options";
            _pmPreferences = pmPreferences;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // Both flags come from the stored version. If the stored version matches neither
            // value, both stay false. Because the setters act only on a change, loading writes
            // back at most the value that is already stored.
            UseV4Presets = _pmPreferences.DPDAVersion == 0x2A;
            UseV5Presets = _pmPreferences.DPDAVersion == 0x32;
            // The checkbox is cleared on every load, so a dialog that is opened again starts
            // unticked.
            DontShowAgain = false;
        }

        public string Instruction
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append("In order to run DRADETIA VERTEC DRIVEPACK DP-DA V5 presets ");
                sb.Append("ensure that all units are updated to DPDA-1103.bnd firmware or higher and ");
                sb.Append("(refer to the Performance Manager help file and ");
                sb.Append("DRADETIA Pro Technical Bulletin TB-053 for complete details).");
                return sb.ToString();
            }
        }

        public bool UseV4Presets
        {
            get
            {
                return _useV4Presets;
            }
            set
            {
                // This equality guard ends the mutual recursion. Setting V4 to true sets V5 to
                // false, and V5's setter then assigns V4 = true, which already matches and
                // returns. V5 therefore raises its change notice before V4 does.
                if (_useV4Presets != value)
                {
                    _useV4Presets = value;
                    UseV5Presets = !_useV4Presets;
                    // Only the flag that turns on writes the version. Turning a flag off writes
                    // nothing here, because the nested setter for the other flag turns on and
                    // writes its own value.
                    if (_useV4Presets)
                    {
                        _pmPreferences.DPDAVersion = 0x2A;
                    }

                    NotifyOfPropertyChange(() => UseV4Presets);
                }
            }
        }

        public bool UseV5Presets
        {
            get
            {
                return _useV5Presets;
            }
            set
            {
                if (_useV5Presets != value)
                {
                    _useV5Presets = value;
                    UseV4Presets = !_useV5Presets;
                    if (_useV5Presets)
                    {
                        _pmPreferences.DPDAVersion = 0x32;
                    }
                    NotifyOfPropertyChange(() => UseV5Presets);
                }
            }
        }

        public string HelpMessage
        {
            get { return "Press Help link button below for more information."; }
        }

        public bool DontShowAgain { get; set; }

        public string DontShowMessage
        {
            get { return "Don't show information again"; }
        }

        public void Accept()
        {
            // The preference is stored inverted: ticking "don't show" stores false.
            _pmPreferences.ShowDPDAEducation = !DontShowAgain;
            TryClose();
        }

        public void ShowHelp()
        {
            const string helpUri = "/DRADETIA/DRADETIA_VERTEC_DRIVEPACK_DPDA_V5_Warning.htm";
            // A null parent control is passed, with the fixed topic path inside the application's
            // help namespace.
            Help.ShowHelp(null, TeltaNexApplication.PerformanceManagerHelpNamespace, helpUri);
        }
    }
}
