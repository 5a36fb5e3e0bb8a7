/*
 * Holds one user's account data: name, MD5-hashed password, one permission flag per GUI function,
 * custom panel access, per-node role indexes, and email and auto-logoff settings. Each constructor
 * sets the user name before CreateSessionCustomPanel, which copies that name into a new panel
 * object, and the UserName setter keeps the two in step afterwards. GUI function flags live in an
 * array indexed by (int)GuiFunctionIndexes, and changing one through SetGuiFunction raises
 * GuiFunctionAccessChanged. Roles are kept per node address in two maps: Authenticate copies a
 * node's current role into the authenticated map, and ReaddressRole moves both entries to a new
 * address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace AccessControl
{
    [Serializable]
    public class SessionUser : ISessionUser
    {
        #region Constructors
        /// <summary>
        /// Parameterless construction yields a guest user whose password is built from an empty
        /// string.
        /// </summary>
        public SessionUser(): this(GUEST_USER_NAME, string.Empty)
        {}
        #endregion

        #region Private members

        //list of deviceroles, indexed by the nodeId to which the device role applies
        private Dictionary<ushort, RoleIndex> _roles = new Dictionary<ushort, RoleIndex>();

        //list of authenticated deviceroles, indexed by the nodeId to which the device role applies
        private Dictionary<ushort, RoleIndex> _authenticatedRoles = new Dictionary<ushort, RoleIndex>();

        //key user information, for security and simpler coding and readable code
        private string        _userName;                    //user name
        private IMD5HashPassword _userPassword;            //hashed password
        private bool[]        _userGuiFunctions;            //a list of gui functions this user is allowed to execute (mapped to ACSDLL constants)
        private bool          _isStartupPanelHome;          //indicates whether the user is using his own startup
        private ISessionCustomPanel _sessionCustomPanel;    //cust panel info for the user

        private String _emailID;                            // Email to which priority notifications will be sent

        private FrequencyData _emailFrequencyData;           // Email Frequency

        private IEventFilterUserStore _userEventFilterStore;     

        private bool _isLoggedIn = false;        
        #endregion

        #region Properties (API to the user information)
        //username
        public string UserName
        {
            get => _userName;
            // Also writes the name into the custom panel object, which every constructor creates,
            // so the setter relies on that panel being present.
            set { _userName = value; _sessionCustomPanel.UserName = _userName; }
        }

        //password
        //CPM plugins require access to the raw stored password (which has been hashed and then base 64 encoded)
        //so this in the interface does not return a string anymore  
        public IMD5HashPassword UserPassword => _userPassword;

        //startup panel
        public string StartupPanel
        {
            get => CustomPanel.StartupPanel;
            set
            {
                // A null or empty value is stored as NONE_FORMID, so the panel never holds an
                // empty startup id.
                if (value != null && value.Length > 0)
                    CustomPanel.StartupPanel = value;
                else
                    CustomPanel.StartupPanel = NONE_FORMID;
            }
        }

        //can open the given customPanels
        public Hashtable AllowedCustomPanels => CustomPanel.AllowedCustomPanels;

        //can modify the list of customPanels
        public Hashtable ModifiableCustomPanels => CustomPanel.ModifiableCustomPanels;

        public ISessionCustomPanel CustomPanel => _sessionCustomPanel;

        //IsStartupPanelHome
        public bool IsStartUpPanelHome { get => _isStartupPanelHome; set => _isStartupPanelHome = value; }

        //function access permissions

        public event GuiFunctionAccessChangedEventHandler GuiFunctionAccessChanged;

        #region GuiManager constructors

        public string EmailID { get => _emailID; set => _emailID = value; }

        public FrequencyData EmailFrequencyData { get => _emailFrequencyData; set => _emailFrequencyData = value; }

        public IEventFilterUserStore UserEventFilterStore { get => _userEventFilterStore; set => _userEventFilterStore = value; }

        public bool IsDefaultUser { get; set; } = false;

        public bool IsLoggedIn { get => _isLoggedIn; set => _isLoggedIn = value; }

        public bool AutoLogOffOnWindowsLock { get; set; }

        public bool AutoLogOffOnRemoteDesktopStopped { get; set; }
        public AutoLogOffTimeOutTime AutoLogOffTimeOutTime { get; set; }

        /// <summary>
        /// constructor(s) are only required for GuiManager in shared
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        public SessionUser(string name, string password)
        {
            _userName = name;
            _userPassword = new MD5HashPassword(password);
            _userPassword.SetPassword(password);
            // Every GUI function starts enabled for users built this way.
            InitGuiFunctions();
            // Must follow the _userName assignment, because the new panel copies _userName.
            CreateSessionCustomPanel(NONE_FORMID);
            _emailID = string.Empty;
            _emailFrequencyData = new FrequencyData();
            _userEventFilterStore = new EventFilterUserStore();
            IsLoggedIn = false;
            AutoLogOffOnWindowsLock = false;
            AutoLogOffOnRemoteDesktopStopped = false;
            AutoLogOffTimeOutTime = AutoLogOffTimeOutTime.Never;
        }

        /// <summary>
        /// Copy ctor
        /// </summary>
        public SessionUser(ISessionUser inUser)
        {
            // Several fields are read through an as-cast to SessionUser, so inUser is expected to
            // be a SessionUser; any other ISessionUser makes that cast null.
            _userName = inUser.UserName;

            // Built from the stored hash, so the password is not hashed a second time.
            _userPassword = new MD5HashPassword(inUser.UserPassword.PasswordHash);
            _isStartupPanelHome = (inUser as SessionUser)._isStartupPanelHome;
            IsDefaultUser = (inUser as SessionUser).IsDefaultUser;

            CreateSessionCustomPanel(inUser.CustomPanel.StartupPanel);
            foreach (System.Collections.DictionaryEntry item in inUser.CustomPanel.ModifiableCustomPanels)
            {
                _sessionCustomPanel.ModifiableCustomPanels.Add(item.Key, item.Value);
            }
            foreach (System.Collections.DictionaryEntry item in inUser.CustomPanel.AllowedCustomPanels)
            {
                _sessionCustomPanel.AllowedCustomPanels.Add(item.Key, item.Value);
            }
            // The loop length comes from GuiFunctionNames, so the source's flag array must be at
            // least that long.
            _userGuiFunctions = new bool[AccessControlInfo.GuiFunctionNames.Length];

            for (int i = 0; i < AccessControlInfo.GuiFunctionNames.Length; i++)
            {
                _userGuiFunctions[i] = (inUser as SessionUser)._userGuiFunctions[i];
            }
            // The role maps go into new dictionaries, so adding or removing nodes on one user does
            // not change the other's maps.
            _roles = new Dictionary<ushort, RoleIndex>((inUser as SessionUser)._roles);
            _authenticatedRoles = new Dictionary<ushort, RoleIndex>((inUser as SessionUser)._authenticatedRoles);
            _emailID = inUser.EmailID;
            _emailFrequencyData = inUser.EmailFrequencyData == null ? new FrequencyData() : inUser.EmailFrequencyData.Clone();
            _userEventFilterStore = inUser.UserEventFilterStore == null ? new EventFilterUserStore() : new EventFilterUserStore(inUser.UserEventFilterStore);
            // A copy always starts logged out, whatever the source's state.
            IsLoggedIn = false;
            AutoLogOffOnWindowsLock = inUser.AutoLogOffOnWindowsLock;
            AutoLogOffOnRemoteDesktopStopped = inUser.AutoLogOffOnRemoteDesktopStopped;
            AutoLogOffTimeOutTime = inUser.AutoLogOffTimeOutTime;
        }

        /// <summary>
        /// Builds a user from stored account info; roles are applied through SetRoleIndex, so
        /// Invalid roles are not added for new nodes, and email settings and event filters start
        /// fresh instead of coming from inUser.
        /// </summary>
        public SessionUser(AccessControlUserInfo inUser)
        {
            _userName = inUser.userName;
            _userPassword = new MD5HashPassword(inUser.passwordHash);
            _isStartupPanelHome = inUser.IsStartupPanelHome;
            IsDefaultUser = inUser.IsDefaultUser;
            CreateSessionCustomPanel(inUser.customPanelStartup);
            CopyHashTable(inUser.CustomPanelAllowedList, _sessionCustomPanel.AllowedCustomPanels);
            CopyHashTable(inUser.CustomPanelModifyList, _sessionCustomPanel.ModifiableCustomPanels);

            _userGuiFunctions = new bool[AccessControlInfo.GuiFunctionNames.Length];
            // Copies up to the shorter of the stored and current flag arrays; for example, 10
            // stored flags against 12 function names copy indexes 0 to 9, and the next loop sets
            // 10 and 11 to their defaults.
            for (int i = 0; i < inUser.guiFunctions.Length && i < _userGuiFunctions.Length; i++)
            {
                _userGuiFunctions[i] = inUser.guiFunctions[i];
            }
            // Runs only when fewer flags were stored than there are function names; the defaults
            // depend on IsAdmin, so UserName must already be set.
            for (int i = inUser.guiFunctions.Length; i < AccessControlInfo.GuiFunctionNames.Length; i++)
            {
                SetGuiFunctionToDefault((GuiFunctionIndexes)i);
            }

            //local/global mapping of roles
            foreach (RoleNodeInfo item in inUser.deviceRoles)
                SetRoleIndex(item.node, item.role);
            _emailID = string.Empty;
            _emailFrequencyData = new FrequencyData();
            _userEventFilterStore = new EventFilterUserStore();
            IsLoggedIn = false;
            AutoLogOffOnWindowsLock = inUser.AutoLogOffOnWindowsLock;
            AutoLogOffOnRemoteDesktopStopped = inUser.AutoLogOffOnRemoteDesktopStopped;
            AutoLogOffTimeOutTime = inUser.AutoLogOffTimeOutTime;
        }

        public void SetGuiFunctionToDefault(GuiFunctionIndexes guiFunction)
        {
            var isAdmin = this.IsAdmin();
            // Without a UserModifyableAttribute on the enum value, the default is simply whether
            // the user is Admin; with one, the attribute's admin or non-admin default applies.
            var attr = General.GetEnumAttribute<UserModifyableAttribute>(guiFunction);
            this.SetGuiFunction(guiFunction, attr == null ? isAdmin : (isAdmin ? attr.DefaultValueForAdmin : attr.DefaultValueForNonAdmin));
        }
        #endregion

        #region SetItemAccess
        /// <summary>
        /// enables a user function for this user (used by GUIs only)
        /// </summary>
        public void SetGuiFunction(GuiFunctionIndexes allowedFunction, bool value)
        {
            // An index outside the flag array is passed to ExceptionTracker.Send and leaves the
            // flags unchanged; the event fires only when the stored value actually changes.
            try
            {
                bool previousValue = _userGuiFunctions[(int)allowedFunction];
                _userGuiFunctions[(int)allowedFunction] = value;
                if (previousValue != value)
                {
                    GuiFunctionAccessChanged?.Invoke(this, new GuiFunctionAccessChangeMessage(allowedFunction, this));
                }
            }
            catch (IndexOutOfRangeException ex)
            {
                ExceptionTracker.Send(ex);
            }
        }

        /// <summary>
        /// checks wether a user can do a given function (additional security check on top of CPM)
        /// </summary>
        public bool CanUserDoGuiFunction(GuiFunctionIndexes allowedFunction)
        {
            bool ret = false;

            // False when the flags are missing or the index is out of range, so unknown functions
            // count as not allowed.
            if (_userGuiFunctions != null)
            {
                try
                {
                    ret = _userGuiFunctions[(int)allowedFunction];
                }
                catch (IndexOutOfRangeException ex)
                {
                    ExceptionTracker.Send(ex);
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets the ability to open a given panel
        /// </summary>
        public void SetCustomPanelAccess(string formId, bool access)
        {
            CustomPanel.SetCustomPanelAccess(formId, access);
        }

        /// <summary>
        /// returns true if this panel is readable (or is a modifiable panel)
        /// </summary>
        public bool GetCustomPanelAccess(string formId)
        {
            // The guest and Admin names get access to every panel, bypassing the panel's own
            // lists.
            if (UserName == GUEST_USER_NAME || UserName == ADMIN_USER_NAME)
            {
                return true;
            }

            return CustomPanel.GetCustomPanelAccess(formId);
        }

        //this checks if the given custom panel is the startup panel
        public bool IsCustomPanelStartup(string formId)
        {
            return CustomPanel.IsCustomPanelStartup(formId);
        }

        //this sets whether the given custom panel is modifiable
        public void SetCustomPanelModify(string formId, bool access)
        {
            CustomPanel.SetCustomPanelModify(formId, access);
        }

        public bool GetCustomPanelModify(string formId)
        {
            return CustomPanel.GetCustomPanelModify(formId);
        }

        public static void CopyHashTable(Hashtable inHash, Hashtable outHash)
        {
            // A null or empty source leaves outHash unchanged; Hashtable.Add throws
            // ArgumentException if a key already exists in outHash.
            if (inHash != null && inHash.Count > 0)
            {
                foreach (System.Collections.DictionaryEntry item in inHash)
                {
                    outHash.Add(item.Key, item.Value);
                }
            }
        }

        public bool IsAdmin()
        {
            // Decided by name alone, using case-sensitive ordinal comparison against
            // ADMIN_USER_NAME.
            return UserName == ADMIN_USER_NAME;
        }

        //This function is used to delete the password

        public void ClearPassword()
        {
            // The existing hash object is kept and only its PasswordHash is replaced.
            _userPassword.PasswordHash = MD5HashPassword.EmptyPassword;
        }
        #endregion

        #region Role Methods
        public RoleIndex GetRoleIndex(ushort nodeId)
        {
            // Nodes without an entry report RoleIndex.Invalid.
            if (_roles.ContainsKey(nodeId))
            {
                return _roles[nodeId];
            }
            else
                return RoleIndex.Invalid;
        }

        /// <summary>
        /// Returns true only when the map changes. Invalid is never added for a new node but can
        /// overwrite an existing entry: setting node 5 to Invalid with no entry returns false,
        /// while doing so after node 5 held another role stores Invalid and returns true.
        /// </summary>
        public bool SetRoleIndex(ushort nodeId, RoleIndex roleIndex)
        {
            if (_roles.ContainsKey(nodeId))
            {
                if (_roles[nodeId] == roleIndex)
                {
                    return false;
                }
                else
                    _roles[nodeId] = roleIndex;
            }
            else
            {
                if (roleIndex == RoleIndex.Invalid)
                {
                    return false;
                }
                else
                    _roles.Add(nodeId, roleIndex);
            }
            return true;
        }
        public RoleIndex GetAuthenticatedRoleIndex(ushort nodeId)
        {
            if (_authenticatedRoles.ContainsKey(nodeId))
            {
                return _authenticatedRoles[nodeId];
            }
            else
                return RoleIndex.Invalid;
        }

        /// <summary>
        /// Follows the same rules as SetRoleIndex, applied to the authenticated map.
        /// </summary>
        public bool SetAuthenticatedRoleIndex(ushort nodeId, RoleIndex roleIndex)
        {
            if (_authenticatedRoles.ContainsKey(nodeId))
            {
                if (_authenticatedRoles[nodeId] == roleIndex)
                {
                    return false;
                }
                else
                    _authenticatedRoles[nodeId] = roleIndex;
            }
            else
            {
                if (roleIndex == RoleIndex.Invalid)
                {
                    return false;
                }
                else
                    _authenticatedRoles.Add(nodeId, roleIndex);
            }
            return true;
        }

        public void Authenticate(ushort nodeAddress)
        {
            // Copies the node's current role; a node without a role adds nothing, but in that case
            // an existing authenticated entry is overwritten with Invalid.
            SetAuthenticatedRoleIndex(nodeAddress, GetRoleIndex(nodeAddress));
        }

        /// <summary>
        /// Each old entry is removed before the new address is written, so a role already at the
        /// new address is overwritten, and nothing moves when the old address has no entry.
        /// </summary>
        public void ReaddressRole(ushort nodeAddressOld, ushort nodeAddressNew)
        {
            // remove authenitcated role at old address AND set new address authenticated role associated with old role
            if (_roles.ContainsKey(nodeAddressOld))
            {
                RoleIndex tempIndex = _roles[nodeAddressOld];
                _roles.Remove(nodeAddressOld);
                SetRoleIndex(nodeAddressNew, tempIndex);
            }
            if (_authenticatedRoles.ContainsKey(nodeAddressOld))
            {
                RoleIndex tempIndex = _authenticatedRoles[nodeAddressOld];
                _authenticatedRoles.Remove(nodeAddressOld);
                SetAuthenticatedRoleIndex(nodeAddressNew, tempIndex);
            }
        }

        public void ClearRoles()
        {
            _authenticatedRoles.Clear();
            _roles.Clear();
        }
        #endregion


        #region privates

        /// <summary>
        /// Initializes the GUI functions.  This sets the most basic functions that anyone can do to true - eg: log in
        /// </summary>
        private void InitGuiFunctions()
        {
            // Sized from GuiFunctionNames so each GuiFunctionIndexes value maps to one slot.
            _userGuiFunctions = new bool[AccessControlInfo.GuiFunctionNames.Length];
            for (int i = 0; i < _userGuiFunctions.Length; i++)
            {
                _userGuiFunctions[i] = true;    //we default to being abled
            }

        }
        #endregion

        /// <summary>
        /// Replaces any existing panel with one holding empty allowed and modifiable tables; the
        /// name is read from _userName at call time.
        /// </summary>
        void CreateSessionCustomPanel(string startupPanel)
        {
            _sessionCustomPanel = new SessionCustomPanel()
            {
                ModifiableCustomPanels = new Hashtable(),
                AllowedCustomPanels = new Hashtable(),
                StartupPanel = startupPanel,
                UserName = _userName
            };
        }

        /// <summary>
        /// IsAdmin and GetCustomPanelAccess compare against these names; NONE_FORMID marks the
        /// absence of a startup panel.
        /// </summary>
        public static string ADMIN_USER_NAME = "Admin";
        public static string GUEST_USER_NAME = "guest";
        public static string NONE_FORMID = "None";
        #endregion
    
    }
}
