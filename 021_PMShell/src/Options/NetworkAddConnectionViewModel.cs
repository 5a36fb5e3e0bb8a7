/*
 * Lets the user pick a local network adapter to add to the stored Ethernet connection list. When
 * attached to its view, it lists the adapters that are not already stored and then calls
 * ShowDialog on the view. AddConnection updates Prefs.EthernetInfo, either replacing every entry
 * with the all-adapters entry or adding one adapter and dropping any all-adapters entry, then
 * publishes an AddConnectionEvent carrying this instance and closes. Cancel closes without changes
 * or an event.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using System;
using System.Linq;
using System.Collections;
using System.Windows;
using Foundation.Events;

namespace PMShell.Options
{
    public class NetworkAddConnectionViewModel : Screen, IAddNetworkConnection
    {
        #region Constructors and Destructors
        public NetworkAddConnectionViewModel(IPMSupportOptions prefsContainer, IEventAggregator events)
        {
            // A null for either dependency throws ArgumentNullException without naming the
            // parameter.
            if (prefsContainer == null || events == null)
            {
                throw new ArgumentNullException();
            }

            _prefsContainer = prefsContainer;
            _events = events;

        }
        #endregion // Constructors and Destructors

        #region Methods

        /// <summary>
        /// Only a NetworkAddConnectionView gets the adapter list and the dialog; any other view is
        /// attached without either. The list is built before ShowDialog so it is filled when the
        /// dialog appears.
        /// </summary>
        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            NetworkAddConnectionView netAddView = view as NetworkAddConnectionView;
            if (netAddView != null)
            {
                Initialize();
                netAddView.ShowDialog();
            }
        }
        #endregion // Methods

        #region Bindable Properties
        /// <summary>
        /// Initialize writes this backing field directly, so no change notification is raised for
        /// it there.
        /// </summary>
        private Visibility _selectNICText = Visibility.Collapsed;
        public Visibility SelectNICText
        {
            get { return _selectNICText; }
            set
            {
                _selectNICText = value;
                NotifyOfPropertyChange(() => SelectNICText);
            }
        }

        private BindableCollection<NICItem> _ethernetInterface = new BindableCollection<NICItem>();
        public BindableCollection<NICItem> EthernetInterface
        {
            get { return _ethernetInterface; }
            set
            {
                if (_ethernetInterface == value) return;
                _ethernetInterface = value;
                NotifyOfPropertyChange(() => EthernetInterface);
            }
        }

        private NICItem _selectedEthernetInterface;
        public NICItem SelectedEthernetInterface
        {
            get { return _selectedEthernetInterface; }
            set
            {
                if (_selectedEthernetInterface == value) return;
                _selectedEthernetInterface = value;
                NotifyOfPropertyChange(() => SelectedEthernetInterface);
            }
        }

        /// <summary>
        /// Initialize sets this to -1 so nothing starts selected; AddConnection treats -1 as no
        /// choice.
        /// </summary>
        private int _ethernetInterfaceIndex = 0;
        public int EthernetInterfaceIndex
        {
            get { return _ethernetInterfaceIndex; }
            set
            {
                if (_ethernetInterfaceIndex == value) return;
                _ethernetInterfaceIndex = value;
                NotifyOfPropertyChange(() => EthernetInterfaceIndex);
            }
        }

        #endregion // Bindable Properties

        #region Button Methods

        /// <summary>
        /// When nothing is selected, or the selection's text is already stored, preferences stay
        /// unchanged but the event is still published and the dialog closed.
        /// </summary>
        public void AddConnection()
        {
            if (EthernetInterfaceIndex != -1)
            {
                if (_prefsContainer.Prefs.EthernetInfo.Contains(SelectedEthernetInterface.ToString()) == false)
                {
                    // Choosing all adapters clears every stored entry and leaves only that one.
                    if (SelectedEthernetInterface.Equals(NICItem.AllAdapters) == true)
                    {
                        _prefsContainer.Prefs.EthernetInfo.Clear();
                        _prefsContainer.Prefs.EthernetInfo.Add(NICItem.AllAdapters.ToString());
                    }
                    else
                    {
                        // Both spellings are removed so an all-adapters entry is never left beside
                        // a specific adapter; for example a stored all-adapters entry plus a
                        // chosen adapter leaves only that adapter.
                        _prefsContainer.Prefs.EthernetInfo.Remove("All Adapters");
                        _prefsContainer.Prefs.EthernetInfo.Remove(NICItem.AllAdapters.ToString());

                        _prefsContainer.Prefs.EthernetInfo.Add(SelectedEthernetInterface.ToString());
                    }
                }
            }

            _events.Publish(new Foundation.Events.AddConnectionEvent() { Connection = this }, null);
            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }
        #endregion // Button Methods

        #region Helper Methods

        /// <summary>
        /// Compares only the text before the first tab in each string; a string with no tab is
        /// compared whole, so "A\tB" and "A" count as the same.
        /// </summary>
        private bool IsSameIP(string ipAddrLeft, string ipAddrRight)
        {
            string[] left = ipAddrLeft.Split('\t');
            string[] right = ipAddrRight.Split('\t');
            return left[0].Equals(right[0]);
        }

        private void Initialize()
        {
            // Computed from the stored entries before the adapter list is rebuilt.
            _selectNICText = (IsNICListEmpty() || IsAllAdaptersSpecified()) ? Visibility.Visible : Visibility.Collapsed;
            EthernetInterface.Clear();

            ArrayList netInfoIntDatum = Router.GetNetworkInterfaceData();
            // Refers to the same ArrayList, so the inner loop walks the same adapters as the outer
            // one.
            ArrayList curNetIntDatum = netInfoIntDatum;
            foreach (NetworkInfoInterfaceData netIntDatum in netInfoIntDatum)
            {
                bool addNic = true;

                TCPIPNetworkInfo tcpIpNetInfo;
                tcpIpNetInfo = netIntDatum.NetInfo as TCPIPNetworkInfo;
                TelnetLog.Assert(tcpIpNetInfo != null);

                if (tcpIpNetInfo != null)
                {
                    // An adapter is left out if any stored entry has its IP, or if a stored
                    // entry's IP belongs to some adapter whose first six MAC bytes equal this
                    // adapter's. For example, if adapter B's IP is stored and adapter A has B's
                    // MAC bytes, A is hidden too.
                    foreach (string item in _prefsContainer.Prefs.EthernetInfo)
                    {
                        if (IsSameIP(item, tcpIpNetInfo.IPAddr.ToString()))
                        {
                            addNic = false;
                            break;
                        }
                        foreach (NetworkInfoInterfaceData curIntDatum in curNetIntDatum)
                        {
                            TCPIPNetworkInfo curtcpItem;
                            curtcpItem = curIntDatum.NetInfo as TCPIPNetworkInfo;
                            TelnetLog.Assert(curtcpItem != null);
                            if (curtcpItem != null)
                            {
                                if (IsSameIP(item, curtcpItem.IPAddr.ToString()))
                                {
                                    bool isSameItem = true;
                                    for (int index = 0; index < 6; ++index)
                                    {
                                        if (curtcpItem.MacAddr[index] != tcpIpNetInfo.MacAddr[index])
                                        {
                                            isSameItem = false;
                                            break;
                                        }
                                    }

                                    if (isSameItem)
                                    {
                                        addNic = false;
                                        break;
                                    }
                                }
                            }
                        }
                        // Once the adapter is excluded, the remaining stored entries need no
                        // checking.
                        if (!addNic)
                        {
                            break;
                        }
                    }

                    if (addNic)
                    {
                        TCPIPNetworkInfo netInfo = netIntDatum.NetInfo as TCPIPNetworkInfo;
                        TelnetLog.Assert(netInfo != null);

                        if (netInfo != null)
                        {
                            // IsDHCP holds display text, "DHCP" or "Static", and the MAC is
                            // formatted with '-' separators.
                            EthernetInterface.Add(new NICItem() { IPAddr = tcpIpNetInfo.IPAddr.ToString(), MACAddr = MacAddress.FormatMacAddress(tcpIpNetInfo.MacAddr, '-'), IsDHCP = ((netInfo != null) && netInfo.UseDHCP) ? "DHCP" : "Static", Name = netIntDatum.Name, Description = netIntDatum.Description });
                        }
                    }
                }
            }

            EthernetInterfaceIndex = -1;
        }

        private bool IsAllAdaptersSpecified()
        {
            // Only the first stored entry is checked, and by substring, so an entry that merely
            // contains "All Adapters" also counts.
            return _prefsContainer.Prefs.EthernetInfo.Count > 0 && _prefsContainer.Prefs.EthernetInfo[0].Contains("All Adapters");
        }

        private bool IsNICListEmpty()
        {
            return _prefsContainer.Prefs.EthernetInfo.Count == 0;
        }

        #endregion // Helper Methods

        #region Private Data

        private readonly IPMSupportOptions _prefsContainer;

        IEventAggregator _events;
        #endregion // Private Data
    }
}
