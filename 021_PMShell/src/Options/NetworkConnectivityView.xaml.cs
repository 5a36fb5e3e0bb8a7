/*
 * Shows the network adapter entries stored in preferences as a bindable list and lets the user add
 * or remove them. On construction it subscribes to AddConnectionEvent and reconciles the stored
 * tab-separated entries with the machine's active IP addresses. When the view loads, it fills the
 * list and clears the selection. New connections arrive through the event and removals act on the
 * selected entry. Both paths end in NetworkSettingsChanged, which rebuilds the list, tells the
 * preferences container and sets ChangedNetworkConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using PMShell;
using EventLog;

namespace PMShell.Options
{
    public class NetworkConnectivityViewModel : ViewAware, IOptionsPage, IHandle<AddConnectionEvent>
    {
        private readonly IPMSupportOptions _prefsContainer;
        private readonly IAddNetworkConnection _addNetworkConnection;
        /// <summary>
        /// PopulateBoxes clears and refills this same instance rather than replacing it, so the
        /// bound view receives the changes as collection notifications.
        /// </summary>
        private BindableCollection<NICItem> _ethernetInterface = new BindableCollection<NICItem>();
        private string _selectedEthernetInterface;
        /// <summary>
        /// -1 means no row is selected; Initialize sets it and RemoveConnection checks for it.
        /// </summary>
        private int _ethernetInterfaceIndex;
        private bool _isControlsEnabled = true;
        private readonly IEventAggregator _events;

        public NetworkConnectivityViewModel(
            IPMSupportOptions prefsContainer, 
            IAddNetworkConnection addNetworkConnection,
            IEventAggregator events)
        {
            if (prefsContainer == null || addNetworkConnection == null || events == null)
            {
                throw new ArgumentNullException();
            }
            _prefsContainer = prefsContainer;
            _addNetworkConnection = addNetworkConnection;
            _events = events;
            // Subscribing in the constructor means Handle can run for AddConnectionEvent even
            // before the view has loaded.
            _events.Subscribe(this);
            // Runs once per instance, before any view exists, so the stored entries are already
            // corrected when PopulateBoxes first reads them.
            FixUpDeadIPAddresses();
        }

        protected override void OnViewLoaded (object view)
        {
            base.OnViewLoaded (view);
            Initialize();
        }

        public BindableCollection<NICItem> EthernetInterface
        {
            get
            {
                return _ethernetInterface;
            }
            set
            {
                if (_ethernetInterface == value) return;

                _ethernetInterface = value;
                NotifyOfPropertyChange(() => EthernetInterface);
            }
        }

        public string SelectedEthernetInterface
        {
            get
            {
                return _selectedEthernetInterface;
            }
            set
            {
                if (_selectedEthernetInterface == value) return;

                _selectedEthernetInterface = value;
                NotifyOfPropertyChange(() => SelectedEthernetInterface);
            }
        }

        public int EthernetInterfaceIndex
        {
            get
            {
                return _ethernetInterfaceIndex;
            }
            set
            {
                if (_ethernetInterfaceIndex == value) return;

                _ethernetInterfaceIndex = value;
                NotifyOfPropertyChange(() => EthernetInterfaceIndex);
            }
        }

        /// <summary>
        /// Only NetworkSettingsChanged sets this, and nothing in this class clears it; the internal
        /// setter lets other code in the assembly reset it.
        /// </summary>
        private bool _changedNetworkConfig = false;

        public bool ChangedNetworkConfig
        {
            get { return _changedNetworkConfig; }
            internal set { _changedNetworkConfig = value; }
        }

        public bool IsControlsEnabled
        {
            get
            {
                return _isControlsEnabled;
            }
            set
            {
                if (_isControlsEnabled == value) return;

                _isControlsEnabled = value;
                NotifyOfPropertyChange(() => IsControlsEnabled);
            }
        }

        public void AddConnection()
        {
            try
            {
                // Finds the view registered for the add-connection model and binds it. The new
                // connection reaches this class later, through Handle, and any failure here is
                // logged as an error instead of thrown.
                var v = ViewLocator.LocateForModel(_addNetworkConnection, null, null);
                ViewModelBinder.Bind(_addNetworkConnection, v, null);
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                Debug.WriteLine(ex.Message);
                TeltaNexLog.Log(0, logType.eError, logCategory.Security, logPriority.medium, DateTime.Now, "NetworkConnectivityOptions", ex.ToString());
            }
        }

        public void RemoveConnection()
        {
            int index = EthernetInterfaceIndex;
            // With no selection nothing is removed, but the change handling below still runs.
            if (index != -1)
            {
                // When the aggregate item is selected, the literal "All Adapters" entry that
                // PopulateBoxes looks for is removed as well as the selected text.
                if (SelectedEthernetInterface.Equals(NICItem.AllAdapters.ToString()))
                {
                    _prefsContainer.Prefs.EthernetInfo.Remove("All Adapters");
                }
                _prefsContainer.Prefs.EthernetInfo.Remove(SelectedEthernetInterface);
            }

            // Runs even when nothing was selected, so the list is rebuilt and ChangedNetworkConfig
            // becomes true in either case.
            NetworkSettingsChanged(this);
        }

        public void NetworkSettingsChanged(object sender)
        {
            // The list is rebuilt before the container is notified, so what is shown already
            // matches the preferences being reported.
            PopulateBoxes();
            _prefsContainer.NetworkConfigChanged(sender);
            ChangedNetworkConfig = true;
        }

        public void Handle(AddConnectionEvent message)
        {
            // The new connection object, not this view model, is passed on as the sender.
            NetworkSettingsChanged(message.Connection);
        }

        private void FixUpDeadIPAddresses()
        {
            List<string> bad = new List<string>();
            List<string> good = new List<string>();
            // Each entry's first tab field is its name. Entries that DiscoveryManager accepts keep
            // their name in good, and failing entries go into bad. Bad entries are deleted only
            // after the loop so the collection is not changed while it is being enumerated.
            foreach (string s in _prefsContainer.Prefs.EthernetInfo)
            {
                string[] fields = s.Split('\t');
                TelnetLog.Assert(fields.Length > 0);

                string name = (fields.Length > 0) ? fields[0] : s;
                // An entry counts as the aggregate when either its first field or its fourth field
                // is exactly "All Adapters".
                if (name.Equals("All Adapters") || ((fields.Length > 3) && fields[3].Equals("All Adapters")))
                {
                    // if this happens it means the database has been corrupted.
                    // we don't want to overwrite it on the server because multiple
                    // clients may be running on it and they may be using different NIC cards.
                    // so remove this entry, it shouldn't have gotten into the database in the 
                    // first place but I want to make sure that the server isn't overwritten.
                    if (!ApplicationState.IsServer)
                    {
                        _prefsContainer.Prefs.EthernetInfo.Remove(s);
                    }
                    // This leaves the whole method, so on the server as well no bad entries are
                    // removed and no active addresses are added on this run. Enumeration also
                    // stops right after the Remove.
                    return;
                }

                // A fresh list is passed on each check and is not read again here.
                List<NICItem> resetList = new List<NICItem>();
                if (DiscoveryManager.IsGoodIPAddress(fields, resetList))
                {
                    good.Add(name);
                }
                else
                {
                    bad.Add(s);
                }
            }

            // remove the previous entries that are no longer there...
            foreach (var s in bad)
            {
                _prefsContainer.Prefs.EthernetInfo.Remove(s);
            }

            // now... get the actual card names
            foreach (IPAddress ipAddr in IQTCP.ActiveIPAddresses)
            {
                // good holds first fields, so a stored entry counts for an active address only
                // when its first field is that address's text.
                if (!good.Any(x => x.Equals(ipAddr.ToString())))
                {
                    // Every TCP/IP interface with this address adds its own entry, so two
                    // interfaces sharing one address would add two entries.
                    foreach (NetworkInfoInterfaceData netInterface in Router.GetNetworkInterfaceData())
                    {
                        TCPIPNetworkInfo netData = netInterface.NetInfo as TCPIPNetworkInfo;

                        if (netData == null)
                            continue;

                        if (!netData.IPAddr.Equals(ipAddr))
                            continue;

                        NICItem item = new NICItem
                        {
                            IPAddr = ipAddr.ToString(),
                            MACAddr = MacAddress.ToString(netData.MacAddr),
                            IsDHCP = (netData.UseDHCP) ? "DHCP" : "Static",
                            Name = netInterface.Name,
                            Description = netInterface.Description
                        };
                        // Stored in NICItem's string form, which PopulateBoxes later turns back
                        // into items through new NICItem(string).
                        _prefsContainer.Prefs.EthernetInfo.Add(item.ToString());
                    }
                }
            }
        }

        private void Initialize()
        {
            try
            {
                PopulateBoxes();
                // Leaves no row selected, so RemoveConnection removes nothing until the user picks
                // an entry.
                EthernetInterfaceIndex = -1;
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                Debug.WriteLine(ex.Message);
                // Failures while filling the list are logged at information level and are not
                // rethrown.
                TeltaNexLog.Log(0, logType.eInfo, logCategory.Security, logPriority.informative, DateTime.Now, "NetworkConnectivityOptions", ex.ToString());
            }
        }

        private void PopulateBoxes()
        {
            EthernetInterface.Clear();

            bool allAdapters = false;
            // Only an entry exactly equal to "All Adapters" counts. In that case the list shows
            // just the aggregate item, and the individual entries stay hidden although they remain
            // in preferences.
            if (_prefsContainer.Prefs.EthernetInfo.Any(s => s == "All Adapters"))
            {
                EthernetInterface.Add(NICItem.AllAdapters);
                allAdapters = true;
            }

            if (!allAdapters)
            {
                _prefsContainer.Prefs.EthernetInfo.ForEach(ethInfo => EthernetInterface.Add(new NICItem(ethInfo)));
            }
        }
    }
}
