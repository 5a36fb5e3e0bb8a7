/*
 * Collects a new password typed twice, and, when the old-password row is visible, first checks the
 * typed current password against a stored hash. Each password box opens an on-screen keypad placed
 * at the click point. The shared _isOkBtnPressed flag tells the click handlers whether the keypad
 * was confirmed, so a cancel leaves the box unchanged. Any failed check clears all three boxes and
 * keeps the dialog open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using AccessControl;
using PMComponents.Controls;
using Utilities;

namespace PMComponents
{
    public partial class SetPasswordDialog : Window, INotifyPropertyChanged
    {
        #region Data Members
        /// <summary>
        /// Set by PopUpKeyPad when the keypad returns Ok and reset by whichever handler consumes
        /// it. This lets a confirmed empty entry be told apart from a cancel, since both return an
        /// empty string.
        /// </summary>
        private bool _isOkBtnPressed;
        private Visibility _isCtrlVisible;
        #endregion
        #region Constructor
        public SetPasswordDialog(Visibility showOldPassword)
        {
            // The field is set directly, before DataContext is assigned, so the first binding read
            // already sees the value without a change notification.
            _isCtrlVisible = showOldPassword;
            InitializeComponent();

            // set owner
            if (Application.Current != null)
                Owner = Application.Current.MainWindow;

            DataContext = this;
        }
        #endregion

        #region Button Clicks
        private void OKBtnClk(object sender, RoutedEventArgs e)
        {
            if ((IsCtrlVisible).Equals(Visibility.Visible))
            {
                // Hashes the typed current password and compares it with ExistingPassword over
                // that array's length. The caller must assign ExistingPassword before OK is
                // pressed whenever the row is visible.
                var md5Password = MD5HashPassword.hashPassword(currentPassword.Password);

                if (!MD5HashPassword.AreEqual(md5Password, ExistingPassword, ExistingPassword.Length))
                {
                    ClearAll();
                    WPFMessageBox.Show("Password", "Existing and Current passwords doesn't match");
                    return;
                }
            }

            if (!ValidatePassword())
            {
                ClearAll();
                return;
            }
            DialogResult = true;
            Close();
        }

        private void CancelBtnClk(object sender, RoutedEventArgs e)
        {
	        Close();
        }
        #endregion

        #region PassWord Controls MouseLeft Button Down
        private void CurrentPasswordPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Converts the click to screen coordinates so the keypad opens where the user touched.
            var result =PopUpKeyPad(PointToScreen(e.GetPosition(this)),currentPassword.Password);

            if (_isOkBtnPressed)
            {
                currentPassword.Password = result;
                _isOkBtnPressed = false;
            }
        }

        private void PasswordPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var password = PopUpKeyPad(PointToScreen(e.GetPosition(this)), this.password.Password);

            if (_isOkBtnPressed)
            {
                this.password.Password = password;
                _isOkBtnPressed = false;
            }
        }

        private void RePasswordPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var password = PopUpKeyPad(PointToScreen(e.GetPosition(this)), this.retypePassword.Password);

            if (_isOkBtnPressed)
            {
                this.retypePassword.Password = password;
                _isOkBtnPressed = false;
            }
        }
        #endregion

        private string PopUpKeyPad(Point location, string existingPassword)
        {
            var retValue = string.Empty;

            var pwd = new OnScreenKeypad(existingPassword,true)
            {
                Left = (int) location.X,
                Top = (int) location.Y,
                IsPosNegEnabled = false,
                IsPasswordEnabled =  true

            };

            var result = pwd.ShowDialog();

            if (result != null && result.Value)
            {
                // user has pressed Ok on keypad
                _isOkBtnPressed = true;
                retValue = pwd.Password;
            }
            return retValue;
        }

        #region Private Methods

        private bool ValidatePassword()
        {
            //validation status 
            var isValid = true;

            // Checks run in order, and only the first failure is reported. Example: "   " typed
            // twice passes the empty check but fails the trim check, giving the empty-spaces
            // message.
            if (String.IsNullOrEmpty(password.Password) ||
                String.IsNullOrEmpty(retypePassword.Password))
            {
                isValid = false;
                //message window
                WPFMessageBox.Show("Password", "Password cannot be empty.");
            }
            else if (String.IsNullOrEmpty(password.Password.Trim()))
            {
                isValid = false;
                WPFMessageBox.Show("Password", "Password cannot be empty spaces.");
            }

            else if (!password.Password.Equals(retypePassword.Password))
            {
                isValid = false;
                WPFMessageBox.Show("Password", "Either the Verify password field has been left blank or the New and the Verify passwords do not match.");
            }
            return isValid;
        }

        /// <summary>
        /// Clears all three boxes after any failure, so the user must re-enter everything.
        /// </summary>
        private void ClearAll()
        {
            currentPassword.Clear();
            password.Clear();
            retypePassword.Clear();
        }

        #endregion

        #region Properties

        public Visibility IsCtrlVisible
        {
            get { return _isCtrlVisible; }
            set
            {
                _isCtrlVisible = value;
                // DataContext is this dialog, so the notification updates the visibility bindings
                // of the old-password controls.
                NotifyPropertyChanged("IsCtrlVisible");
            }
        }

        public byte[] ExistingPassword { get; set; }

        #endregion
      
        #region INotifyPropertyChanged Members

        private void NotifyPropertyChanged(String data)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(data));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
