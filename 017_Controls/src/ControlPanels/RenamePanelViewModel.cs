namespace ControlPanels
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using Caliburn.Micro;
    using Foundation;

    /// <summary>
    /// ViewModel for RenamePanel
    /// </summary>
    public class RenamePanelViewModel : Screen
    {
        /// <summary>
        /// Window style index and system menu bit, used to remove the title bar close button when
        /// cancelling is not allowed.
        /// </summary>
        private const int GWL_STYLE = -16;

        private const int WS_SYSMENU = 0x00080000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private string _updatedName;
        private string _oldName;
        private IStringValidation _source;
        private RenamePanelView view1;
        private bool _usedforDevNetwork = false;

        private bool _canOkButtonEnable = true;
        private bool _isCancelAllowed = true;
        /// <summary>
        /// Defaults to true, so closing by Escape or the window frame reports the rename as
        /// canceled.
        /// </summary>
        private bool _canceled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenamePanelViewModel"/> class.
        /// </summary>
        /// <param name="oldName">Name to be replaced</param>
        /// <param name="source">The instance of name validation source</param>
        /// <param name="isCancelAllowed">Is cancel button allowed or not</param>
        /// <param name="title">The title of the panel</param>
        public RenamePanelViewModel(string oldName, IStringValidation source, bool isCancelAllowed = true, string title = "")
        {
            // Only an exactly empty name is rejected. A null oldName passes this check and fails
            // later in Trim.
            if (oldName == string.Empty || source == null)
            {
                throw new ArgumentNullException("RenamePanelViewModel constructor.");
            }

            this._source = source;
            this._oldName = oldName;
            // Result keeps the old name until a validated new name is accepted.
            this.Result = oldName;

            this._isCancelAllowed = isCancelAllowed;

            if (string.IsNullOrWhiteSpace(title))
            {
                this.DisplayName = "Rename Panel";
            }
            else
            {
                this.DisplayName = title;
            }
        }

        public bool UseForGettingFileName
        {
            get
            {
                return this._usedforDevNetwork;
            }

            set
            {
                this._usedforDevNetwork = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether cand Okay button enable or not
        /// </summary>
        public bool CanOkButtonEnable
        {
            get
            {
                return this._canOkButtonEnable;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Cancel button is allowed or not
        /// </summary>
        public bool IsCancelAllowed
        {
            get
            {
                return this._isCancelAllowed;
            }

            set
            {
                this._isCancelAllowed = value;
                this.NotifyOfPropertyChange(() => this.IsCancelAllowed);
            }
        }

        /// <summary>
        /// Gets the string result of this operation.
        /// </summary>
        public string Result
        {
            get;
            private set;
        }

        /// <summary>
        /// Invokes (and by the Framework, is invoked) whenever the view
        /// is loaded and the viewmodel can start doing some action-y things
        /// </summary>
        /// <param name="view">the view object</param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            this.view1 = view as RenamePanelView;

            if (view1 != null)
            {
                this.view1.nameTextbox.Text = this._oldName;
                this.view1.nameTextbox.SelectAll();
                this.view1.nameTextbox.Focus();

                // Runs validation-state setup for the starting text, so the OK button state
                // matches it before any typing.
                this.TextChanged(this._oldName);

                if (!this.IsCancelAllowed)
                {
                    // Disable close.
                    IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(this.view1).Handle;
                    // Clearing WS_SYSMENU hides the system menu and close button. KeyDown ignores
                    // Esc while cancelling is disallowed.
                    SetWindowLong(windowHandle, RenamePanelViewModel.GWL_STYLE, GetWindowLong(windowHandle, RenamePanelViewModel.GWL_STYLE) & ~RenamePanelViewModel.WS_SYSMENU);
                }
            }
        }

        /// <summary>
        /// Invoked when KeyDown event occurs, this will callback
        /// </summary>
        /// <param name="sender">The sender of the key down event</param>
        /// <param name="e">The event arguments</param>
        public void KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return: // Pressed "Enter"
                    this.DoOkayAction();
                    break;

                case Key.Escape: // Pressed "Esc"
                    // Escape closes only when cancelling is allowed. _canceled remains true.
                    if (this.IsCancelAllowed)
                    {
                        this.TryClose();
                    }

                    break;
            }
        }

        /// <summary>
        /// Invoked when text changed event occurs, this will callback
        /// </summary>
        /// <param name="text">The text of the event</param>
        public void TextChanged(string text)
        {
            // The stored name is trimmed, so leading and trailing spaces are never part of the
            // result.
            string trimmedText = text.Trim();
            this._canOkButtonEnable = trimmedText.Length > 0;
            this.NotifyOfPropertyChange(() => this.CanOkButtonEnable);
            this._updatedName = trimmedText;
        }

        /// <summary>
        /// Invoked when ok button is pressed, this will callback
        /// </summary>
        public void OkClicked()
        {
            this.DoOkayAction();
        }

        /// <summary>
        /// Invoked when cancel button is pressed, this will callback
        /// </summary>
        public void CancelClicked()
        {
            this._canceled = true;
            this.TryClose();
        }

        public bool Canceled
        {
            get
            {
                return this._canceled;
            }
        }

        /// <summary>
        /// Do the Action when Ok button is pressed
        /// </summary>
        private void DoOkayAction()
        {
            // _updatedName is set by TextChanged, which OnViewLoaded calls with the old name
            // before OK can be pressed.
            StringValidationStatus statusOfNameValidation = this._source.Validate(this._oldName, this._updatedName);

            if (statusOfNameValidation.Equals(StringValidationStatus.NameValidated))
            {
                // After validation passes, an empty name still closes the dialog, but it leaves
                // Result unchanged and counts as canceled.
                if (!string.IsNullOrEmpty(this._updatedName))
                {
                    this.Result = this._updatedName;
                    _canceled = false;
                    
                }

                this.TryClose();
            }
            else if (statusOfNameValidation.Equals(StringValidationStatus.NameIsEmpty))
            {
                if (string.IsNullOrWhiteSpace(this._updatedName))
                {
                    // Whitespace-only input is cleared and OK disabled so the user must type a
                    // name. view1 is used here without a null check.
                    this.view1.nameTextbox.Text = string.Empty;
                    this.view1.nameTextbox.Focus();
                    this._canOkButtonEnable = false;
                    this.NotifyOfPropertyChange(() => this.CanOkButtonEnable);
                }
            }
            else
            {
                // Any other validation status closes the dialog, and the rename counts as
                // canceled.
                this.TryClose();
            }
        }
    }
}
