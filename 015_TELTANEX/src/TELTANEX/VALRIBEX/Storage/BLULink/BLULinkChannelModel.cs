using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace TELTANEX.VALRIBEX.Storage.BLULink
{
    /// <summary>
    /// Channel of a link bus. It is in use while a bus slot is assigned, and its routing text is
    /// always rebuilt from the slot rather than read back from the stored field.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BLULinkChannelModel : IBLULinkChannel, INotifyPropertyChanged, IDisposable, IDeclone, ILinqXml
    {
        #region Private members

        private const string Analog = "Empty";
        private const string Assignment = "Unassigned";
        private ushort _channelId;
        private string _name;
        private string _routingState;
        private string _talkerChannelName;
        private ISoundwebLondonNode _talkerNode;
        private IBLULinkBus _bluLinkBus;
        private IBLULinkBusSlot _busSlot;
        private IBLUConnector _bluConnector;

        #endregion Private members

        #region ctor

        /// <summary>
        /// A new channel starts with the "Empty" routing text and the "Unassigned" talker name. It
        /// subscribes to the bus manager's rename event, which stays attached until Dispose.
        /// </summary>
        public BLULinkChannelModel(ushort channelId, IBLUConnector bluConnector)
        {
            _channelId = channelId;
            _routingState = Analog;
            TxChannelName = Assignment;
            _bluConnector = bluConnector;
            var blulinkbusmgr = BLULinkBusManager.Instance;
            blulinkbusmgr.BLuLinkBusNameChanged += OnBLuLinkBusNameChanged;
        }

        /// <summary>
        /// Copies the state of another channel but not its connector, so ParentConnector is null on
        /// a copy. Setting the fields directly raises no events and does not subscribe to the
        /// copied slot's configuration event.
        /// </summary>
        public BLULinkChannelModel(IBLULinkChannel model)
        {
            _channelId = model.Id;
            _routingState = model.RoutingState;
            _bluLinkBus = model.Bus;
            _talkerChannelName = model.TxChannelName;
            _name = model.Name;
            _busSlot = model.BusSlot;
            var blulinkbusmgr = BLULinkBusManager.Instance;
            blulinkbusmgr.BLuLinkBusNameChanged += OnBLuLinkBusNameChanged;
        }

        #endregion ctor

        #region Interface members

        /// <summary>
        /// Gets the range of channels that span the slot bus.  eg [1-4]
        /// </summary>
        public IBLULinkBusSlot BusSlot
        {
            get
            {
                return _busSlot;
            }

            set
            {
                // Only clearing the slot detaches the handler. Replacing one slot with another
                // leaves the old slot subscribed, so set null first when moving a channel.
                if (null == value && _busSlot != null)
                {
                    _busSlot.SlotConfigurationChangedEvent -= OnSlotConfigurationChanged;
                }

                _busSlot = value;
                if (_busSlot != null)
                {
                    //subscribe to devices on this slot to possible changed events
                    _busSlot.SlotConfigurationChangedEvent += OnSlotConfigurationChanged;
                }

                // RoutingState is computed from BusSlot, so any slot change has to tell views and
                // listeners to read it again.
                NotifyPropertyChanged("RoutingState");
                if (RoutingStateChangedEvent != null)
                {
                    RoutingStateChangedEvent(this);
                }
            }
        }

        /// <summary>
        /// Gets the connector.
        /// </summary>
        /// <value>The parent connector.</value>
        public IBLUConnector ParentConnector
        {
            get
            {
                return _bluConnector;
            }
        }

        /// <summary>
        /// Returns the device state.
        /// </summary>
        public State DeviceState
        {
            get
            {
                return State.Ready;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:TELTANEX.VALRIBEX.Storage.BLULink.BLULinkChannelModel"/> is in use.
        /// </summary>
        /// <value><c>true</c> if in use; otherwise, <c>false</c>.</value>
        public bool InUse
        {
            get
            {
                return BusSlot != null;
            }
        }

        /// <summary>
        /// Gets the Id.
        /// </summary>
        public ushort Id
        {
            get
            {
                return _channelId;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the state of the routing.
        /// </summary>
        public string RoutingState
        {
            get
            {
                // Ignores the stored _routingState completely. The setter only raises a
                // notification, so values written by FromXml or Delete never show up here.
                return GetRoutingState();
            }

            set
            {
                _routingState = value;
                NotifyPropertyChanged("RoutingState");
            }
        }

        /// <summary>
        /// gets or sets the talker node
        /// </summary>
        public ISoundwebLondonNode TalkerNode
        {
            get
            {
                return _talkerNode;
            }

            set
            {
                // Equal assignments return early, so listeners are only told about a real change
                // of talker.
                if (_talkerNode == value)
                {
                    return;
                }

                _talkerNode = value;

                if (RoutingStateChangedEvent != null)
                {
                    RoutingStateChangedEvent(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the bus.
        /// </summary>
        public IBLULinkBus Bus
        {
            get
            {
                return _bluLinkBus;
            }

            set
            {
                if (_bluLinkBus == value)
                {
                    return;
                }

                _bluLinkBus = value;
            }
        }

        /// <summary>
        /// Gets or sets the talker channel unique id.
        /// </summary>
        /// <value>The talker channel unique id.</value>
        public ulong TalkerChannelUniqueId { get; set; }

        /// <summary>
        /// Gets or sets the talker channel range.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
        public string TxChannelName
        {
            get
            {
                return _talkerChannelName;
            }

            set
            {
                // Equal names return early. Delete sets an empty string, which still raises the
                // event when a name was set.
                if (_talkerChannelName == value)
                {
                    return;
                }

                _talkerChannelName = value;

                if (RoutingStateChangedEvent != null)
                {
                    RoutingStateChangedEvent(this);
                }
            }
        }

        /// <summary>
        /// Events used to update views
        /// </summary>
        public event RoutingStateChanged RoutingStateChangedEvent;
        #endregion Interface members

        #region Public members

        /// <summary>
        /// Refresh the view model
        /// </summary>
        public void RefreshView()
        {
            // Both notifications are skipped when no view is listening, because
            // NotifyPropertyChanged checks the same thing.
            if (PropertyChanged != null)
            {
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("RoutingState");
            }
        }

#endregion Public members

        #region Private methods

        /// <summary>
        /// handles the updates to the model for when the slot configuration changes
        /// </summary>
        /// <param name="sender">the sender</param>
        private void OnSlotConfigurationChanged(object sender)
        {
            if (BusSlot == null)
            {
                return;
            }

            //check if the slot modified is the one related to this channel and update the routing string
            var modifiedSlot = sender as IBLULinkBusSlot;
            // Every slot raises the same event type, so match on both the slot id and the parent
            // bus id. Slot ids repeat across buses.
            if (modifiedSlot != null && modifiedSlot.SlotId == BusSlot.SlotId && modifiedSlot.ParentBus.Id == BusSlot.ParentBus.Id)
            {
                //make sure we have the modified bus for multitple bus
                Bus = modifiedSlot.ParentBus;
                GetRoutingState();
                NotifyPropertyChanged("RoutingState");
            }
        }

        /// <summary>
        /// Handle when the BLU link bus name changes
        /// </summary>
        /// <param name="bluBus">the blu bus</param>
        private void OnBLuLinkBusNameChanged(IBLULinkBus bluBus)
        {
            //we only need to update this view model if it is on the modified blu bus
            if (Bus != null && Bus.Id == bluBus.Id)
            {
                NotifyPropertyChanged("RoutingState");
            }
        }

        /// <summary>
        /// Builds the routing state text from the bus slot and its talker.
        /// </summary>
        /// <returns>The routing state text</returns>
        private string GetRoutingState()
        {
            string returnString;
            // With no bus, no slot, or no talker list, the text falls back to "Empty".
            if (Bus != null && BusSlot != null && BusSlot.TxDevices != null)
            {
                var sb = new StringBuilder();
                // Builds text such as "[3] : Mic 1" from the slot id and the signal name of the
                // single talker connector.
                sb.Append("[" + BusSlot.SlotId.ToString(CultureInfo.InvariantCulture) + "]");
                sb.Append(" : ");
                if (BusSlot.TxDevices.Count == 0)
                {
                    sb.Append("No Name");
                }
                else if (BusSlot.TxDevices.Count == 1 && BusSlot.TxConnectors.Count == 0)
                {
                    sb.Append("No Name");
                }
                else if (BusSlot.TxConnectors.Count == 1 && BusSlot.TxDevices.Count == 1)
                {
                    // Assumes the single talker connector is an IBLUConnector; any other type
                    // makes cc null here.
                    var cc = BusSlot.TxConnectors[0] as IBLUConnector;
                    string sigName = cc.SignalName;
                    sb.Append(sigName);
                }
                else
                {
                    // Several talkers on one slot, or a count mismatch, is shown as "ERROR".
                    sb.Append("ERROR");
                }

                returnString = sb.ToString();
            }
            else
            {
                returnString = Analog;
            }

            return returnString;
        }

        #endregion Private methods

        public event PropertyChangedEventHandler PropertyChanged;

        #region Protected members

        /// <summary>
        /// Invokes the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">name of changed property</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            // Clear the slot first so its configuration handler is removed before Dispose runs.
            BusSlot = null;
            RoutingState = null;
            TxChannelName = string.Empty;
            Dispose();
        }

        #endregion Protected members

        #region Serialize

        /// <summary>
        /// Declone over members.
        /// </summary>
        /// <param name="clonedobject">The cloned object containing presets</param>
        public void Declone(object clonedobject)
        {
            // Assumes clonedobject is an IBLULinkChannel. The slot is looked up again on this
            // channel's bus by position, where slot id N sits at index N - 1.
            IBLULinkChannel blulinkChannel = clonedobject as IBLULinkChannel;

            Name = blulinkChannel.Name;
            _channelId = blulinkChannel.Id;
            _bluLinkBus = blulinkChannel.Bus;

            if (blulinkChannel.BusSlot != null)
            {
                // Assigns through the property, so the slot configuration handler is attached and
                // views are told to read the routing text again.
                BusSlot = _bluLinkBus.BusSlots[blulinkChannel.BusSlot.SlotId - 1];
            }
        }

        /// <summary>
        /// Persist as xml
        /// </summary>
        /// <returns>An xml element containing the channel data.</returns>
        public XElement ToXml()
        {
            var self = new XElement("ChannelInfo");
            // Both attributes are written on every save; bus and slot elements are added only when
            // the channel is assigned. RoutingState is the computed text.
            self.Add(new XAttribute("Name", Name));
            self.Add(new XAttribute("RoutingState", RoutingState));
            if (_bluLinkBus != null && _busSlot != null)
            {
                self.Add(new XElement("BlueLinkBus", new XAttribute("ID", _bluLinkBus.Id.ToString())));
                self.Add(new XElement("BusSlot", new XAttribute("SlotId", _busSlot.SlotId.ToString())));
            }

            return self;
        }

        /// <summary>
        /// Restores from the xml.
        /// </summary>
        /// <param name="reader">xml element to restore from.</param>
        public void FromXml(XElement reader)
        {
            // Expects reader to be the parent of the ChannelInfo element, not ChannelInfo itself.
            XElement self = reader.Element("ChannelInfo");
            Name = self.Attribute("Name").Value;
            // The stored routing text is not used for display, because the getter recomputes it
            // from the slot.
            RoutingState = self.Attribute("RoutingState").Value;

            var busElement = self.Element("BlueLinkBus");
            if (busElement != null)
            {
                _bluLinkBus = BLULinkBusManager.Instance.GetBusById(ushort.Parse(busElement.Attribute("ID").Value));

                //this is for backward compatibility prior to multiple busses
                if (_bluLinkBus == null)
                {
                    // Files from before multiple buses may carry an id that no longer resolves, so
                    // fall back to the first bus. This needs at least one bus in the list.
                    _bluLinkBus = BLULinkBusManager.Instance.BluLinkBusList[0];
                }

                // Assigned through the property, so restored channels hear slot configuration
                // changes.
                BusSlot = _bluLinkBus.GetBusSlotByID(ushort.Parse(self.Element("BusSlot").Attribute("SlotId").Value));
            }
        }

        #endregion Serialize

        #region IDisposable
        /// <summary>
        /// Dispose the class.
        /// </summary>
        public void Dispose()
        {
            //need to make sure the bus is removed if we are deleting the device
            var blulinkbusmgr = BLULinkBusManager.Instance;
            blulinkbusmgr.BLuLinkBusNameChanged -= OnBLuLinkBusNameChanged;
            // Dropping all routing listeners means later calls to the setters notify nobody.
            RoutingStateChangedEvent = null;
            if (BusSlot != null)
            {
                BusSlot.SlotConfigurationChangedEvent -= OnSlotConfigurationChanged;
            }
        }
        #endregion
    }
}
