/*
 * Lets the user create, disable, re-password and set permissions for the four fixed access-control
 * users held by the shared PMAccessControlManager instance. Every button raises one of the static
 * routed commands, and GetUserType reads the clicked button's name to decide which user slot the
 * command acts on. Each change writes straight into the manager, sets _isAccessControlDirty and,
 * for create, disable and permission edits, calls RefreshBindingProperties so the computed
 * properties are re-read. Pressing OK reports a change to Caretaker only when that flag is set.
 */
using PMAccessControl;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using AccessControl;
using Foundation;
using Utilities;

namespace PMComponents
{
	/// <summary>
	/// Interaction logic for SetupAccessControl.xaml
	/// </summary>
	public partial class SetupAccessControl : Window, INotifyPropertyChanged
	{
		#region Private Member Fields

		/// <summary>
		/// The shared manager instance; SwitchUserDialog reads the same Instance, so users created
		/// or disabled here are the ones it lists.
		/// </summary>
		readonly PMAccessControlManager _pmAccessControlManager;
		readonly PMUserAccessPermissions _pmUserAccessPermissions;
		/// <summary>
		/// Set by any confirmed create, disable, password change or permission edit; OkBtnClick
		/// reads it to decide whether to mark the workspace dirty.
		/// </summary>
		bool _isAccessControlDirty;

		#endregion

		#region Constructor
		public SetupAccessControl()
		{
			if (_pmAccessControlManager == null)
			{
				// Always runs in practice, since readonly fields start null inside the
				// constructor.
				_pmAccessControlManager = PMAccessControlManager.Instance;
			}

			_pmUserAccessPermissions = new PMUserAccessPermissions();

			if (Application.Current != null)
			{
				// Owner is assigned before InitializeComponent, and only when a WPF Application
				// exists.
				Owner = Application.Current.MainWindow;
			}

			InitializeComponent();
		}

		#endregion

		#region Public Command Fields

		/// <summary>
		/// Static, so one command object serves all instances; the clicked button, not the command,
		/// decides which user is affected.
		/// </summary>
		public static RoutedCommand CreateUserCommand = new RoutedCommand();
		public static RoutedCommand ChangeUserCommand = new RoutedCommand();
		public static RoutedCommand DisableUserCommand = new RoutedCommand();
		public static RoutedCommand AssignPermissionsCommand = new RoutedCommand();
		public static RoutedCommand HelpCommand = new RoutedCommand();

		#endregion

		#region Public Propoerties

		/// <summary>
		/// Returns true when there is no system engineer, not when one exists.
		/// </summary>
		public bool IsSystemEngineerExists
		{
			get { return _pmAccessControlManager.SystemEngineer == null; }
		}

		public bool IsFoHEngineerExists
		{
			// True only when a system engineer is set and the FoH slot is empty, e.g.
			// SystemEngineer set and FoHEngineer null gives true, SystemEngineer null gives false
			// whatever FoHEngineer holds.
			get { return _pmAccessControlManager.SystemEngineer != null && _pmAccessControlManager.FoHEngineer == null; }
		}

		public bool IsGuest1Exists
		{
			get { return _pmAccessControlManager.SystemEngineer != null && _pmAccessControlManager.Guest1 == null; }
		}

		public bool IsGuest2Exists
		{
			get { return _pmAccessControlManager.SystemEngineer != null && _pmAccessControlManager.Guest2 == null; }
		}

		public string AccessControlStatus
		{
			get { return _pmAccessControlManager.AccessControlStatus; }
		}

		#endregion

		#region Event Handlers

		private void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			System.Windows.Forms.Help.ShowHelp(null, TeltaNexApplication.PerformanceManagerHelpNamespace, "/Tools/Access_Control.htm");
		}

		private void CreateUserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			CreateUser(GetUserType(e));
		}

		private void ChangeUserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ChangeUser(GetUserType(e));
		}

		private void DisableUserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DisableUser(GetUserType(e));
		}

		void AssignPermissionsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// If the button name is unknown, userType is None, no case matches and the view model
			// keeps whatever permissions it last held.
			PMUserType userType = GetUserType(e);
			switch (userType)
			{
				case PMUserType.SystemEngineer:
					// The dialog edits the user's own permissions object through the static view
					// model, so edits apply to the user directly.
					SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.SystemEngineer.UserPermissions;
					break;
				case PMUserType.FohEngineer:
					SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.FoHEngineer.UserPermissions;
					break;
				case PMUserType.Guest1:
					SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.Guest1.UserPermissions;
					break;
				case PMUserType.Guest2:
					SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.Guest2.UserPermissions;
					break;
			}

			// Reset before showing so the check below sees only edits made in this dialog session.
			SelectPermissionsViewModel.IsSelectPermissionsDirty = false;
			var selectPermissionsDialog = new SelectPermissionsDialog();
			// A cancelled or closed dialog returns here without marking the setup dirty or
			// refreshing bindings.
			if (selectPermissionsDialog.ShowDialog() is not true)
			{
				return;
			}

			if (!_isAccessControlDirty && SelectPermissionsViewModel.IsSelectPermissionsDirty)
			{
				_isAccessControlDirty = true;
			}
			RefreshBindingProperties();
		}
		#endregion

		#region Private Methods

		private void CreateUser(PMUserType userType)
		{
			// Collapsed here, whereas ChangeUser passes Visible together with the existing hash.
			var setPasswordDialog = new SetPasswordDialog(Visibility.Collapsed);
			if (setPasswordDialog.ShowDialog() is true)
			{
				switch (userType)
				{
					case PMUserType.SystemEngineer:
						// The password is stored only as the byte array returned by
						// MD5HashPassword.hashPassword.
						_pmAccessControlManager.SystemEngineer = new PMUser(userType, MD5HashPassword.hashPassword(setPasswordDialog.password.Password));
						// Creating the system engineer also makes it the current user; the other
						// three slots leave CurrentUser untouched.
						_pmAccessControlManager.CurrentUser = _pmAccessControlManager.SystemEngineer;

						// set all permission by default
						_pmAccessControlManager.SystemEngineer.UserPermissions = _pmUserAccessPermissions.SetDefaultPermissions();
						SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.SystemEngineer.UserPermissions;
						break;
					case PMUserType.FohEngineer:
						_pmAccessControlManager.FoHEngineer = new PMUser(userType, MD5HashPassword.hashPassword(setPasswordDialog.password.Password));
						_pmAccessControlManager.FoHEngineer.UserPermissions = _pmUserAccessPermissions.SetDefaultPermissions();
						SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.FoHEngineer.UserPermissions;
						break;
					case PMUserType.Guest1:
						_pmAccessControlManager.Guest1 = new PMUser(userType, MD5HashPassword.hashPassword(setPasswordDialog.password.Password));
						_pmAccessControlManager.Guest1.UserPermissions = _pmUserAccessPermissions.SetDefaultPermissions();
						SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.Guest1.UserPermissions;
						break;
					case PMUserType.Guest2:
						_pmAccessControlManager.Guest2 = new PMUser(userType, MD5HashPassword.hashPassword(setPasswordDialog.password.Password));
						_pmAccessControlManager.Guest2.UserPermissions = _pmUserAccessPermissions.SetDefaultPermissions();
						SelectPermissionsViewModel.UserAccessPermissions = _pmAccessControlManager.Guest2.UserPermissions;
						break;
				}

				if (!_isAccessControlDirty)
				{
					_isAccessControlDirty = true;
				}
				RefreshBindingProperties();
				setPasswordDialog.Close();
			}
		}

		private void DisableUser(PMUserType userType)
		{
			// Nothing changes unless the user answers Yes.
			if (WPFMessageBox.Show("Confirm Disabling User", "Are you sure you want to disable this user?",
					WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question) == WPFMessageBoxResult.Yes)
			{
				switch (userType)
				{
					case PMUserType.SystemEngineer:
						// Removing the system engineer also clears CurrentUser, and the other
						// users' Exists properties turn false because they all require a system
						// engineer.
						_pmAccessControlManager.SystemEngineer = null;
						_pmAccessControlManager.CurrentUser = null;
						break;
					case PMUserType.FohEngineer:
						_pmAccessControlManager.FoHEngineer = null;
						break;
					case PMUserType.Guest1:
						_pmAccessControlManager.Guest1 = null;
						break;
					case PMUserType.Guest2:
						_pmAccessControlManager.Guest2 = null;
						break;
				}

				// True when every slot is empty, e.g. after disabling the last remaining guest;
				// CurrentUser is then cleared.
				var start = _pmAccessControlManager.SystemEngineer == null && _pmAccessControlManager.FoHEngineer == null &&
							_pmAccessControlManager.Guest1 == null && _pmAccessControlManager.Guest2 == null;

				if (start)
				{
					_pmAccessControlManager.CurrentUser = null;
				}

				if (!_isAccessControlDirty)
				{
					_isAccessControlDirty = true;
				}
				RefreshBindingProperties();
			}
		}

		private void ChangeUser(PMUserType userType)
		{
			// Reads the selected user's Password directly, so the slot must already hold a user.
			var setPasswordDialog = new SetPasswordDialog(Visibility.Visible) { ExistingPassword = GetPasswordOnUserType(userType) };
			// The password changes only when the dialog returns true.
			if (setPasswordDialog.ShowDialog() is true && _pmAccessControlManager != null)
			{
				switch (userType)
				{
					case PMUserType.SystemEngineer:
						// Only the hash is replaced; permissions and the current user stay as they
						// were, and no binding refresh is made.
						_pmAccessControlManager.SystemEngineer.Password = MD5HashPassword.hashPassword(setPasswordDialog.password.Password);
						break;
					case PMUserType.FohEngineer:
						_pmAccessControlManager.FoHEngineer.Password = MD5HashPassword.hashPassword(setPasswordDialog.password.Password);
						break;
					case PMUserType.Guest1:
						_pmAccessControlManager.Guest1.Password = MD5HashPassword.hashPassword(setPasswordDialog.password.Password);
						break;
					case PMUserType.Guest2:
						_pmAccessControlManager.Guest2.Password = MD5HashPassword.hashPassword(setPasswordDialog.password.Password);
						break;
				}

				if (!_isAccessControlDirty)
				{
					_isAccessControlDirty = true;
				}
			}
		}

		/// <summary>
		/// Maps a button's Name to its user slot, so renaming a button changes which user it
		/// controls; any unlisted name yields None.
		/// </summary>
		private PMUserType GetUserType(string userName)
		{
			var returnVal = PMUserType.None;

			switch (userName)
			{
				case "sysEngEnableBtn":
				case "sysEngPermissionBtn":
				case "sysEngDisableBtn":
				case "sysEngChangeBtn":
					returnVal = PMUserType.SystemEngineer;
					break;

				case "fohEngEnableBtn":
				case "fohEngPermissionBtn":
				case "fohEngDisableBtn":
				case "fohEngChangeBtn":
					returnVal = PMUserType.FohEngineer;
					break;

				case "guest1EnableBtn":
				case "guest1PermissionBtn":
				case "guest1DisableBtn":
				case "guest1ChangeBtn":
					returnVal = PMUserType.Guest1;
					break;

				case "guest2EnableBtn":
				case "guest2PermissionBtn":
				case "guest2DisableBtn":
				case "guest2ChangeBtn":
					returnVal = PMUserType.Guest2;
					break;
			}

			return returnVal;
		}

		/// <summary>
		/// Returns the stored hash for the slot, or null for None.
		/// </summary>
		private byte[] GetPasswordOnUserType(PMUserType userType)
		{
			byte[] password = null;
			switch (userType)
			{
				case PMUserType.SystemEngineer:
					password = _pmAccessControlManager.SystemEngineer.Password;
					break;
				case PMUserType.FohEngineer:
					password = _pmAccessControlManager.FoHEngineer.Password;
					break;
				case PMUserType.Guest1:
					password = _pmAccessControlManager.Guest1.Password;
					break;
				case PMUserType.Guest2:
					password = _pmAccessControlManager.Guest2.Password;
					break;
			}
			return password;
		}

		private PMUserType GetUserType(ExecutedRoutedEventArgs e)
		{
			// Only a Button as OriginalSource carries a usable name; any other source yields None.
			if (e.OriginalSource is System.Windows.Controls.Button button)
			{
				var name = button.Name;
				var userType = GetUserType(name);

				return userType;
			}
			return PMUserType.None;
		}

		/// <summary>
		/// The five properties have no backing fields and compute from manager state, so each must
		/// be re-announced after a change; the strings must match the property names exactly.
		/// </summary>
		private void RefreshBindingProperties()
		{
			NotifyPropertyChanged("IsSystemEngineerExists");
			NotifyPropertyChanged("IsFoHEngineerExists");
			NotifyPropertyChanged("IsGuest1Exists");
			NotifyPropertyChanged("IsGuest2Exists");
			NotifyPropertyChanged("AccessControlStatus");
		}

		private void NotifyPropertyChanged(string data)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(data));
			}
		}

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		private void OkBtnClick(object sender, RoutedEventArgs e)
		{
			// The workspace is marked dirty only if something changed here; the window closes
			// either way.
			if (_isAccessControlDirty)
			{
				Caretaker.Instance.SetIsDirtyManually(ManualSetDirtyReason.WsUserSettingChanged);
			}
			
			Close();
		}

	}
}
