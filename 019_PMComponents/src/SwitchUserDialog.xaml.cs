/*
 * Lets the user switch the current access-control user by choosing one of the existing users and
 * entering that user's password. On construction the combo box is filled from the shared
 * PMAccessControlManager and preselects the first entry. Clicking the password box opens an
 * on-screen keypad, whose result is copied in only when the keypad was confirmed. OK hashes the
 * typed password, compares it with the stored hash and, on a match, makes that user CurrentUser
 * and closes with DialogResult true.
 */
using AccessControl;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PMAccessControl;
using PMComponents.Controls;
using Utilities;

namespace PMComponents
{
	/// <summary>
	/// Interaction logic for SwitchUserDialog.xaml
	/// </summary>
	public partial class SwitchUserDialog : Window
	{

		#region Private Member Fields

		/// <summary>
		/// Set by PopUpKeyPad when the keypad is confirmed and cleared once the result is copied,
		/// so a cancelled keypad leaves the password box unchanged.
		/// </summary>
		bool _isOkBtnPressed;
		ObservableCollection<PMUser> _pmUsersCollection = new();

		#endregion

		#region Constructor

		public SwitchUserDialog()
		{
			InitializeComponent();
			
			if (Application.Current != null)
			{
				Owner = Application.Current.MainWindow;
			}

			FillupExistingUsers();
		}

		#endregion

		#region Public Properties

		public ObservableCollection<PMUser> PMUsersCollection
		{
			get { return _pmUsersCollection; }
			set { _pmUsersCollection = value; }
		}

		/// <summary>
		/// Users are added in a fixed order: system engineer, FoH engineer, Guest1, Guest2; only
		/// slots that hold a user appear.
		/// </summary>
		private void FillupExistingUsers()
		{
			if (PMAccessControlManager.Instance.SystemEngineer != null)
			{
				PMUsersCollection.Add(PMAccessControlManager.Instance.SystemEngineer);
			}
			if (PMAccessControlManager.Instance.FoHEngineer != null)
			{
				PMUsersCollection.Add(PMAccessControlManager.Instance.FoHEngineer);
			}
			if (PMAccessControlManager.Instance.Guest1 != null)
			{
				PMUsersCollection.Add(PMAccessControlManager.Instance.Guest1);
			}
			if (PMAccessControlManager.Instance.Guest2 != null)
			{
				PMUsersCollection.Add(PMAccessControlManager.Instance.Guest2);
			}

			// With no users nothing is selected, and OkBtnClick then does nothing.
			if (_pmUsersCollection.Count > 0)
			{
				_switchUserCombobox.SelectedIndex = 0;
			}
		}
		
		#endregion

		#region Event Handlers

		private void PasswordPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The keypad opens at the click point, converted from window to screen coordinates.
			string password = PopUpKeyPad(PointToScreen(e.GetPosition(this)), userPassword.Password);

			if (_isOkBtnPressed)
			{
				userPassword.Password = password;
				_isOkBtnPressed = false;
			}
		}

		private void OkBtnClick(object sender, RoutedEventArgs e)
		{
			if (_switchUserCombobox.SelectedItem is PMUser pmUser)
			{
				byte[] byteArray = GetPasswordOnUserType(pmUser.UserType);
				// Compares the hash of the typed password with the stored hash over the stored
				// hash's length; on mismatch the box is cleared and the dialog stays open.
				if (!MD5HashPassword.AreEqual(MD5HashPassword.hashPassword(userPassword.Password), byteArray, byteArray.Length))
				{
					userPassword.Clear();
					WPFMessageBox.Show("Invalid password");
					return;
				}

				// CurrentUser changes only after a password match.
				PMAccessControlManager.Instance.CurrentUser = pmUser;
				DialogResult = true;
				Close();
			}
		}

		private byte[] GetPasswordOnUserType(PMUserType userType)
		{
			byte[] password = null;
			var pmAccessControlManager = PMAccessControlManager.Instance;
			if (pmAccessControlManager != null)
			{
				switch (userType)
				{
					case PMUserType.SystemEngineer:
						password = pmAccessControlManager.SystemEngineer.Password;
						break;
					case PMUserType.FohEngineer:
						password = pmAccessControlManager.FoHEngineer.Password;
						break;
					case PMUserType.Guest1:
						password = pmAccessControlManager.Guest1.Password;
						break;
					case PMUserType.Guest2:
						password = pmAccessControlManager.Guest2.Password;
						break;
				}
			}
			return password;
		}

		private void CancelBtnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
		
		#endregion

		#region Private Methods

		private string PopUpKeyPad(Point location, string existingPassword)
		{
			var password = string.Empty;
			var keyPad = new OnScreenKeypad(existingPassword, true)
			{
				Left = (int)location.X,
				Top = (int)location.Y,
				IsPosNegEnabled = false
			};

			keyPad.IsPasswordEnabled = true;

			if (keyPad.ShowDialog() is true)
			{
				_isOkBtnPressed = true;
				password = keyPad.Password;
			}

			// Returns an empty string when the keypad is cancelled.
			return password;
		}

		#endregion

	}
}
