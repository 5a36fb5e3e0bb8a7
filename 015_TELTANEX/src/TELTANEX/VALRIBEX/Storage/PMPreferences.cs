namespace TELTANEX.VALRIBEX.Storage
{
    using System.Windows.Forms;

    using Foundation;
    using Foundation.Interfaces;
    using Networking;

    /// <summary>
    /// User preferences specific to PM, layered on the shared Preferences base. Each property is a
    /// plain field-backed value unless its own comment says otherwise.
    /// </summary>
    public class PMPreferences : Preferences, IPMPreferences
    {
        #region Constants and Fields

        private const string REGISTRY_KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Windows";

        private const string USER_REGISTRY_VALUE = "USERProcessHandleQuota";

        private const string GDI_REGISTRY_VALUE = "GDIProcessHandleQuota";

        /// <summary>
        /// Default DPDA version used until a stored or copied preference overrides it.
        /// </summary>
        private byte _dpdaVersion = 42;

        private bool _showDPDAEducation = true;

        /// <summary>
        /// The default rack is kept as display text. This placeholder is the value when the user
        /// has not picked a rack.
        /// </summary>
        private string _defaultRack = "<Let PM decide>";

        private bool _showContainerNames = true;

        /// <summary>
        /// The booleans below without an initializer start out false.
        /// </summary>
        private bool _specifyHiQnetAddOnAutoAmp;

        private bool _isMeasurementTabEnabled;

        private bool _automaticZoomFitEnabled = true;

        private bool _showDeviceNames;

        private bool _matchDevicesUsesVenueNodeAddresses;

        private bool _openNetworkAdapter;

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the PM preference values of the given IPreferences into the used object.
        /// </summary>
        public override void Copy(IPreferences pref)
        {
            // The cast is taken before base.Copy so that the shared preferences are always copied.
            // The PM-specific values are copied only when the source also implements
            // IPMPreferences; otherwise pmPref is null.
            var pmPref = pref as IPMPreferences;

            base.Copy(pref);

            // A source that is not IPMPreferences is reported through the log, but Copy still
            // returns normally with only the base values copied.
            Foundation.TelnetLog.Assert(pmPref != null, "PMPreferences is null");
            if (pmPref != null)
            {
                this.DPDAVersion = pmPref.DPDAVersion;
                this.ShowDPDAEducation = pmPref.ShowDPDAEducation;
                this.DefaultRack = pmPref.DefaultRack;
                this.MatchDevicesUsesVenueNodeAddresses = pmPref.MatchDevicesUsesVenueNodeAddresses;
                this.AutomaticZoomFitEnabled = pmPref.AutomaticZoomFitEnabled;
                this.SpecifyHiQnetAddOnAutoAmp = pmPref.SpecifyHiQnetAddOnAutoAmp;
                this.ShowDeviceNames = pmPref.ShowDeviceNames;
                this.ShowContainerNames = pmPref.ShowContainerNames;
                this.SpecifyHiQnetAddOnAutoAmp = pmPref.SpecifyHiQnetAddOnAutoAmp;
                this.IsMeasurementTabEnabled = pmPref.IsMeasurementTabEnabled;

                // Whatever the source holds, both hex display flags always end up false after
                // copying from a PM preference object.
                this.DisplayAddressesInHex = false;
                this.DisplayMessageInHex = false;
            }
        }

        #endregion

        #region IUpdateData Interface

        /// <summary>
        /// Backing value for the IUpdateData interface. It is a single byte, so the range is 0 to
        /// 255.
        /// </summary>
        public byte DPDAVersion
        {
            get { return this._dpdaVersion; }
            set { this._dpdaVersion = value; }
        }

        #endregion

        #region IEducation Interface

        public bool ShowDPDAEducation
        {
            get { return this._showDPDAEducation; }
            set { this._showDPDAEducation = value; }
        }

        #endregion

        #region IVenueViewPrefs Interface

        public string DefaultRack
        {
            get { return this._defaultRack; }
            set { this._defaultRack = value; }
        }

        /// <summary>
        /// Determines behavior of how HiQnet 2.x (and above) add on amplifiers are handled for autoamp.
        /// If true - they are referenced by their node and speaker slot id address as is done historically for local cobra devices.
        /// If false - PM just expects the user to have created a container for the amplifier.
        /// </summary>
        public bool SpecifyHiQnetAddOnAutoAmp
        {
            get { return this._specifyHiQnetAddOnAutoAmp; }
            set { this._specifyHiQnetAddOnAutoAmp = value; }
        }

        /// <summary>
        /// Determines if the Measurment Tab will be created for this session.
        /// </summary>
        /// <remarks>Is a persisted _preference_ not VenueV4 - so it's not a part of VenueUpgrades</remarks>
        public bool IsMeasurementTabEnabled
        {
            get { return this._isMeasurementTabEnabled; }
            set { this._isMeasurementTabEnabled = value; }
        }
        
        /// <summary>
        /// Device names have been replaced by container names.
        /// This preference setting window item is permanently disabled and should return false.
        /// </summary>
        public bool ShowDeviceNames
        {
            // The getter always returns false regardless of what was set. The setter still stores
            // the value, so callers reading this property never see a stored true.
            get { return false; }
            set { this._showDeviceNames = value; }
        }

        /// <summary>
        /// Controls whether container names are shown. It is on by default because it takes the
        /// place of device names.
        /// </summary>
        public bool ShowContainerNames
        {
            get { return this._showContainerNames; }
            set { this._showContainerNames = value; }
        }

        /// <summary>
        /// Set to true for PM to select and fit the entire VenueView drawing area to the window when the 
        /// application is lauched.
        /// </summary>
        public bool AutomaticZoomFitEnabled
        {
            get { return this._automaticZoomFitEnabled; }
            set { this._automaticZoomFitEnabled = value; }
        }

        #endregion

        #region IPMMisc Interface
        /// <summary>
        /// Determines how PM will match up a device in the venue with the communication identifier
        /// and nodemap.
        /// If false, PM will only match up devicemap (node 0) if the address matches whatever the DeviceInfo
        /// indicates for the channel of the comm Id.  The comm Id nodemaps will be ignored unless the device map
        /// from the communication identifer doesn't match up with a device in the venue.
        /// If true, PM will attempt to match up by the device map to the venue device IDs (Setting to true can be slow if you have many devices in a venue)
        /// </summary>
        public bool MatchDevicesUsesVenueNodeAddresses
        {
            get { return this._matchDevicesUsesVenueNodeAddresses; }
            set { this._matchDevicesUsesVenueNodeAddresses = value; }
        }
        #endregion

        #region IProductDecisions Interface
        /// <summary>
        /// Product decision flag. Like the other fields, it starts false.
        /// </summary>
        public bool OpenNetworkAdapter
        {
            get { return this._openNetworkAdapter; }
            set { this._openNetworkAdapter = value; }
        }
        #endregion IProductDecisions
    }
}
