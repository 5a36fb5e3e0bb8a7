namespace Controls.ViewModels
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using Controls.Views;
    using Caliburn.Micro;

    /// <summary>
    /// Numeric Text Box ViewModel
    /// </summary>
    public class NumericTextBoxViewModel : Screen
    {
        private int _minimumValue;
        private int _maximumValue;
        private int? _inputValue;
        private bool _isOkEnabled;
        private bool _isOkClicked;

        /// <summary>
        /// Initializes a new instance of the NumericTextBoxViewModel class.
        /// </summary>
        /// <param name="minValue">Minimum value</param>
        /// <param name="maxValue">Maximum value</param>
        public NumericTextBoxViewModel(int minValue = int.MinValue, int maxValue = int.MaxValue)
        {
            // By default the bounds cover the whole int range. Nothing in this class checks
            // InputValue against them.
            this.MinimumValue = minValue;
            this.MaximumValue = maxValue;
            this.DisplayName = "Enter Number";
        }

        /// <summary>
        /// Gets the result for numeric text box view
        /// </summary>
        public int? Result
        {
            // Result is null unless OK was clicked. Cancel or closing the window gives null even
            // when a value was typed.
            get { return _isOkClicked ? InputValue : null; }
        }

        /// <summary>
        /// Gets or sets the minimum value
        /// </summary>
        public int MinimumValue
        {
            get { return _minimumValue; }
            set
            {
                _minimumValue = value;
                NotifyOfPropertyChange(() => MinimumValue);
            }
        }

        /// <summary>
        /// Gets or sets the maximum value
        /// </summary>
        public int MaximumValue
        {
            get { return _maximumValue; }
            set
            {
                _maximumValue = value;
                NotifyOfPropertyChange(() => MaximumValue);
            }
        }

        /// <summary>
        /// Gets or sets the input value
        /// </summary>
        public int? InputValue
        {
            get { return _inputValue; }
            // Setting this raises no change notification.
            set { _inputValue = value; }
        }

        /// <summary>
        /// Gets or sets ok enabled or not
        /// </summary>
        public bool IsOkEnabled
        {
            get { return _isOkEnabled; }
            set
            {
                _isOkEnabled = value;
                NotifyOfPropertyChange(() => IsOkEnabled);
            }
        }

        /// <summary>
        /// Invoked to notify the ok button is selected.
        /// </summary>
        public void OnOkClicked()
        {
            _isOkClicked = true;
            TryClose();
        }

        /// <summary>
        /// Invoked to notify the cancel button is selected.
        /// </summary>
        public void OnCancelClicked()
        {
          _inputValue = null;
          TryClose();
        }

        /// <summary>
        /// Notifies the text change event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event</param>
        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var origin = sender as TextBox;
            if (origin != null)
            {
                // OK is enabled for any non-empty text; it is not checked for being numeric or
                // within range.
                IsOkEnabled = origin.Text.Length > 0;
            }
        }
  
        /// <summary>
        /// Invoked to notify a key is pressed.
        /// </summary>
        /// <param name="sender">The sender of the key event</param>
        /// <param name="e">The event arguments</param>
        public void OnKeyBoardPressed(object sender, KeyEventArgs e)
        {
            var pressedKey = e.Key;
           
            // Only Return is handled. When OK is disabled, Return does nothing.
            if (pressedKey != Key.Return)
            {
                return;
            }

            if (IsOkEnabled)
            {
                this.OnOkClicked();
            }
        }

        /// <summary>
        /// Invokes (and by the Framework, is invoked) whenever the view
        /// is loaded and the viewmodel can start doing some action-y things
        /// </summary>
        /// <param name="view">the view object</param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // The view cast may fail for other views, and then focus is left alone.
            var numericView = view as NumericTextBoxView;
            if (numericView != null)
            {
                numericView.numericTextBox.Focus();
            }
        }
    }
} // namespace Controls.ViewModels
