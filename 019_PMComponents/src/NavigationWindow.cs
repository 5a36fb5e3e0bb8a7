using System.ComponentModel;
using System.Windows;

namespace PMComponents
{
    /// <summary>
    /// This is a derived type WPF Window intended to be the base for wizard-like dialogs. It has support for next,
    /// previous (back), and cancel.
    /// </summary>
    public abstract class NavigationWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// An instruction that is displayed at the top of the window.
        /// </summary>
        /// <seealso cref="NextButtonText">Next </seealso>
        public string InstructionText
        {
            get
            {
                return (string)GetValue(InstructionTextProperty);
            }
            set
            {
                SetValue(InstructionTextProperty, value);
            }
        }
        public static readonly DependencyProperty InstructionTextProperty = DependencyProperty.Register("InstructionText", typeof(string), typeof(NavigationWindow));

        /// <summary>
        /// The text displayed on the Next button at the bottom of the window.
        /// </summary>
        public string NextButtonText
        {
            get
            {
                return (string)GetValue(NextButtonTextProperty);
            }
            set
            {
                SetValue(NextButtonTextProperty, value);
            }
        }
        public static readonly DependencyProperty NextButtonTextProperty = DependencyProperty.Register("NextButtonText", typeof(string), typeof(NavigationWindow));
        
        /// <summary>
        /// Specifies if the Next button currently available (Enabled/Disabled.)
        /// </summary>
        protected virtual bool CanGoForward()
        {
            // Default lets every step advance; derived wizards narrow this per step.
            return true;
        }
        /// <summary>
        /// Invoked when the Next button is clicked.
        /// </summary>
        protected abstract void GoForward();

        /// <summary>
        /// Specifies if the Previous (back) button is currently available (Enabled/Disabled.)
        /// </summary>
        protected virtual bool CanGoBack()
        {
            // Default lets every step go back; derived wizards block it on the first step.
            return true;
        }
        /// <summary>
        /// Invoked when the Previous (back) button is clicked.
        /// </summary>
        protected abstract void GoBack();

        /// <summary>
        /// Called when the window is cancelled without saving.
        /// </summary>
        protected virtual void Cancel()
        {
            // Setting DialogResult makes a modal ShowDialog return false; the caller then discards
            // any edits.
            DialogResult = false;
            Close();
        }

        /// <summary>
        ///  Command for Backwards button
        /// </summary>
        public System.Windows.Input.ICommand GoBackCommand
        {
            get
            {
                // A new command object is built on every read; the button asks CanGoBack each time
                // WPF requeries, so the enabled state follows the current step.
                return new Utilities.RelayCommand(o => GoBack(), o => CanGoBack());
            }
        }
        /// <summary>
        /// Command for Forwards button
        /// </summary>
        public System.Windows.Input.ICommand GoForwardCommand
        {
            get
            {
                // Enabled state comes from CanGoForward, which subclasses override per step;
                // returning false greys out the Next button.
                return new Utilities.RelayCommand(o => GoForward(), o => CanGoForward());
            }
        }
        /// <summary>
        /// Command for Cancel button
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                // No CanExecute predicate is given, so Cancel stays available on every step.
                return new Utilities.RelayCommand(o => Cancel());
            }
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event when nothing is subscribed, which would
            // otherwise throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
