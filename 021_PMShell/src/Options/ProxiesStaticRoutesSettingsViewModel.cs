/*
 * Keeps two editable lists, static routes and proxy connections, in step with the matching lists
 * in the shared preferences object. Every add, remove, auto-populate or import changes the
 * view-bound collection and the preferences list together, then queues NetworkConfigChanged on the
 * idle queue so listeners react after the edit finishes. Most edit actions first call
 * IsEthernetConfigured, which shows a message box and stops the action when no Ethernet interface
 * is chosen. ValidatePage runs the proxy check and then the static route check, and reports the
 * first failure in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using System.Net.NetworkInformation;
using TELTANEX.VALRIBEX.Networking;

namespace PMShell.Options
{
    public class ProxiesStaticRoutesSettingsViewModel : ViewAware, IProxiesStaticRoutesOptionsPage
    {
        /// <summary>
        /// Address given to every new static route or proxy, which the user is expected to edit
        /// afterwards.
        /// </summary>
        private const string DEFAULT_ROUTE_IP = "0.0.0.0";
        private bool _isControlsEnabled;
        private IStaticRouteItem _currentlySelectedStaticRoute;
        private IProxyInfo _currentlySelectedProxyConnection;
        private readonly IPMSupportOptions _prefsContainer;
        private readonly IDiscoveryManager _discoveryManager;
        private IProxyInfoParser _proxyInfoParser;
        /// <summary>
        /// Bound to the view; holds the same items as the preferences proxy list, filled by
        /// Initialize at construction.
        /// </summary>
        private LazyObservableCollection<IProxyInfo> _proxyConnections = new LazyObservableCollection<IProxyInfo>();
        /// <summary>
        /// Bound to the view; holds the same items as the preferences static route list.
        /// </summary>
        private LazyObservableCollection<IStaticRouteItem> _staticRoutes = new LazyObservableCollection<IStaticRouteItem>();

        public ProxiesStaticRoutesSettingsViewModel(IPMSupportOptions prefsContainer, IDiscoveryManager discoveryManager, IProxyInfoParser proxyParser)
        {
            GuardClause.Confirm("ProxiesStaticRoutesSettingsViewModel", new Object[]{ prefsContainer, discoveryManager, proxyParser });
            _prefsContainer = prefsContainer;
            _discoveryManager = discoveryManager;
            _proxyInfoParser = proxyParser;

            // Fills the view lists from the preferences, so the preferences object must already be
            // loaded when this page is built.
            Initialize();
        }

        #region Screen Properties

        public bool IsControlsEnabled
        {
            get { return _isControlsEnabled; }
            set
            {
                // Raises change notification only on a real change.
                if (_isControlsEnabled == value) return;
                _isControlsEnabled = value;
                NotifyOfPropertyChange(() => IsControlsEnabled);
            }
        }

        #endregion

        #region StaticRoute Methods & Properties

        public LazyObservableCollection<IStaticRouteItem> StaticRoutes
        {
            get { return _staticRoutes; }
            set { _staticRoutes = value; }
        }

        public IStaticRouteItem CurrentlySelectedStaticRoute
        {
            get { return _currentlySelectedStaticRoute; }
            set
            {
                _currentlySelectedStaticRoute = value;
                NotifyOfPropertyChange(() => CurrentlySelectedStaticRoute);
                // CanRemoveStaticRoute depends on the selection, so it is re-raised here to
                // refresh the remove button's enabled state under the Caliburn.Micro Can-prefix
                // convention.
                NotifyOfPropertyChange(() => CanRemoveStaticRoute);
            }
        }

        #region Can Add/Remove Press
        public bool CanRemoveStaticRoute { get { return _currentlySelectedStaticRoute != null; } }

        public void AddStaticRoute()
        {
            if (IsEthernetConfigured())
            {
                var newItem = new StaticRouteItem(DEFAULT_ROUTE_IP, true);
                StaticRoutes.Add(newItem);
                // The same instance goes into both lists, so later edits to the route show up in
                // the preferences as well.
                _prefsContainer.Prefs.StaticRoutes.Add(newItem);
                // Selecting the new item lets the user edit its placeholder address straight away.
                CurrentlySelectedStaticRoute = newItem;
                IdleMethodManager.Queue(new IdleMethodManager.IdleMethod(() => _prefsContainer.NetworkConfigChanged(this)));
            }
        }

        public void RemoveStaticRoute()
        {
            if (IsEthernetConfigured())
            {
                // Index is taken before removal so a neighbour can be selected afterwards.
                var index = StaticRoutes.IndexOf(_currentlySelectedStaticRoute);
                _prefsContainer.Prefs.StaticRoutes.Remove(_currentlySelectedStaticRoute);
                StaticRoutes.Remove(_currentlySelectedStaticRoute);

                // Keeps the selection at the same position, or at the new last item when the last
                // was removed; e.g. with three routes, removing index 2 leaves two and selects
                // index 1, while removing index 0 selects the item that moved into index 0. A
                // negative index is clamped to 0. The selection is only reassigned when items
                // remain.
                if (StaticRoutes.Count != 0)
                    CurrentlySelectedStaticRoute = index >= StaticRoutes.Count ? StaticRoutes[index - 1] : StaticRoutes[Math.Max(index, 0)];

                IdleMethodManager.Queue(new IdleMethodManager.IdleMethod(() => _prefsContainer.NetworkConfigChanged(this)));
            }
        }
        #endregion

        #region Populate Buttons
        public void AutoPopulateWithDiscoveredDevices()
        {
            if (IsEthernetConfigured())
            {
                if (StaticRoutes.Count != 0)
                {
                    // Answering No keeps the current routes and only appends discovered addresses
                    // that are not already listed.
                    var popupResponce = WPFMessageBox.Show("Static Routes", "Do you wish to remove the current routes first?", WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);

                    bool removeCancelResult = popupResponce == WPFMessageBoxResult.Yes;

                    if (removeCancelResult)
                    {
                        StaticRoutes.Clear();
                        _prefsContainer.Prefs.StaticRoutes.Clear();
                    }
                }

                var list = _discoveryManager.OnlineNodeList;
                foreach (var detectedNode in list)
                {
                    var tcpInfo = detectedNode.NetInfo as ITCPNetInfo;

                    // A node is taken only if it has TCP network info and a non-zero ClassID, and
                    // its address does not match an existing route's endpoint address. Each added
                    // route goes into StaticRoutes at once, so later nodes are also checked
                    // against it.
                    if (tcpInfo != null && 
                        detectedNode.ClassID != 0 &&
                        !StaticRoutes.Any(x => x.EP.Address.Equals(tcpInfo.IpAddress)))
                    {
                        var newRouteItem = new StaticRouteItem(tcpInfo.IpAddress.ToString(), true);
                        StaticRoutes.Add(newRouteItem);
                        _prefsContainer.Prefs.StaticRoutes.Add(newRouteItem);
                    }
                }

                // One change notification is queued for the whole batch, including when no node
                // was added.
                IdleMethodManager.Queue(new IdleMethodManager.IdleMethod(() => _prefsContainer.NetworkConfigChanged(this)));
            }
        }

        #endregion

        public void PullStaticRoutesFromFileOnDisk()
        {
            // The import runs only with Ethernet configured and after the user answers Yes to the
            // overwrite warning.
            if (!IsEthernetConfigured() ||
                !ConfirmImportFromFileOnDisk())
                return;

            StaticRoutes.Clear();
            _prefsContainer.Prefs.StaticRoutes.Clear();
            // The route list comes from the shared StaticRouteCollection instance, called with a
            // null argument; the same items then fill both lists.
            var items = StaticRouteCollection.GetInstance()
                                             .ReadStaticRoutesFromFileOnDisk(null);
           
            StaticRoutes.AddRange(items);
            _prefsContainer.Prefs.StaticRoutes.AddRange(items);

            IdleMethodManager.Queue(new IdleMethodManager.IdleMethod(() => _prefsContainer.NetworkConfigChanged(this)));
        }

        #endregion

        #region Proxy Methods & Properties

        public LazyObservableCollection<IProxyInfo> ProxyConnections
        {
            get { return _proxyConnections; }
            set { _proxyConnections = value; }
        }

        public IProxyInfo CurrentlySelectedProxyConnection
        {
            get { return _currentlySelectedProxyConnection; }
            set
            {
                _currentlySelectedProxyConnection = value;
                NotifyOfPropertyChange(() => CurrentlySelectedProxyConnection);
                // Re-raises the remove button's guard property whenever the selection changes.
                NotifyOfPropertyChange(() => CanRemoveProxyConnection);
            }
        }

        #region Can Add/Remove Press
        public bool CanRemoveProxyConnection { get { return _currentlySelectedProxyConnection != null; } }

        public void AddProxyConnection()
        {
            if (IsEthernetConfigured())
            {
                var newItem = new ProxyInfo(DEFAULT_ROUTE_IP, true);
                // The proxy list is updated before the view list here, the reverse of the static
                // route add.
                _prefsContainer.Prefs.ProxyInfo.Add(newItem);
                _proxyConnections.Add(newItem);
                CurrentlySelectedProxyConnection = newItem;
                IdleMethodManager.Queue(new IdleMethodManager.IdleMethod(() => _prefsContainer.NetworkConfigChanged(this)));
            }
        }

        /// <summary>
        /// Unlike the other edit actions, this runs without the Ethernet check. The neighbour is
        /// selected by the same index rule as RemoveStaticRoute.
        /// </summary>
        public void RemoveProxyConnection()
        {
            var index = ProxyConnections.IndexOf(CurrentlySelectedProxyConnection);
            _prefsContainer.Prefs.ProxyInfo.Remove(CurrentlySelectedProxyConnection);
            _proxyConnections.Remove(CurrentlySelectedProxyConnection);

            if (_proxyConnections.Count != 0)
            {
                CurrentlySelectedProxyConnection = index >= _proxyConnections.Count ? _proxyConnections[index - 1] : _proxyConnections[Math.Max(index, 0)];
            }

            IdleMethodManager.Queue(new IdleMethodManager.IdleMethod(() => _prefsContainer.NetworkConfigChanged(this)));
        }
        #endregion

        #region Import Button

        public void PullProxiesFromFileOnDisk()
        {
            if (!IsEthernetConfigured() ||
                !ConfirmImportFromFileOnDisk())
                return;
                    
            // The preferences are reloaded from disk first, and the view list is then rebuilt from
            // them, so the view shows whatever the load produced.
            _prefsContainer.LoadProxiesFromDisk();
            ProxyConnections.Clear();
            ProxyConnections.AddRange(_prefsContainer.Prefs.ProxyInfo);

            IdleMethodManager.Queue(new IdleMethodManager.IdleMethod(() => _prefsContainer.NetworkConfigChanged(this)));
        }

        #endregion

        #endregion

        #region IOptionsPage Implementation
        public bool ValidatePage()
        {
            // Short-circuits: when the proxy check fails, the static route check is not run, so at
            // most one error box appears.
            return ValidateProxies() && ValidateStaticRoutes();
        }
        #endregion

        #region Helper Methods

        private void Initialize()
        {
            _staticRoutes.AddRange(_prefsContainer.Prefs.StaticRoutes);
            _proxyConnections.AddRange(_prefsContainer.Prefs.ProxyInfo);
        }

        private bool IsEthernetConfigured()
        {
            // A null Ethernet list counts the same as an empty one. The message then depends on
            // whether Windows reports any network as available, and both cases return false.
            if (_prefsContainer.Prefs.EthernetInfo==null || _prefsContainer.Prefs.EthernetInfo.Count==0)
            {
                if ( ! NetworkInterface.GetIsNetworkAvailable())
                {
                    var result = WPFMessageBox.Show(
                                                TeltaNexStrings.APP_NAME, 
                                                "There are currently no network adapters enabled in Windows", 
                                                WPFMessageBoxButtons.OK,
                                                WPFMessageBoxImage.Information);

                    return false;
                }

                var result1 = WPFMessageBox.Show(
                                            TeltaNexStrings.APP_NAME, 
                                            "There are currently no Ethernet Interfaces specified." + 
                                            Environment.NewLine + 
                                            "Please choose at least one Ethernet Interface from the Network Connectivity Page in the Application Options before adding proxy connections.",
                                            WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects each route's IP string and passes the list to a fresh ProxyInfoParser. Any
        /// non-empty error text it returns fails validation and is shown to the user.
        /// </summary>
        private bool ValidateStaticRoutes()
        {
            string error = String.Empty;
            List<string> strs = new List<string>();
            foreach (IStaticRouteItem sri in _staticRoutes)
            {
                strs.Add(sri.IP);
            }

            ProxyInfoParser pip = new ProxyInfoParser();
            pip.ParseProxyInfo(strs, out error);

            if (!String.IsNullOrEmpty(error))
            {
                var result = WPFMessageBox.Show(
                                            "Duplicate Static Routes",
                                            error,
                                            WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as ValidateStaticRoutes, but over each proxy's address-with-port string.
        /// </summary>
        private bool ValidateProxies()
        {
            string error = String.Empty;
            List<string> strs = new List<string>();
            foreach (IProxyInfo ipcr in _proxyConnections)
            {
                strs.Add(ipcr.IPAddressWithPort);
            }

            ProxyInfoParser pip = new ProxyInfoParser();
            pip.ParseProxyInfo(strs, out error);

            if (!String.IsNullOrEmpty(error))
            {
                var result = WPFMessageBox.Show(
                                            "Duplicate Proxy Connections",
                                            error,
                                            WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);

                return false;
            }

            return true;
        }

        private bool ConfirmImportFromFileOnDisk()
        {
            var popupResponce = WPFMessageBox.Show(
                                        "Import",
                                        "This action will clear the existing entries and fetch the latest data from the file on disk. Do you want to proceed?", 
                                        WPFMessageBoxButtons.YesNo, 
                                        WPFMessageBoxImage.Warning);

            // Only an explicit Yes allows the import; any other result cancels it.
            bool cancelResult = popupResponce == WPFMessageBoxResult.Yes;

            return cancelResult;
        }
        #endregion
    }
}
