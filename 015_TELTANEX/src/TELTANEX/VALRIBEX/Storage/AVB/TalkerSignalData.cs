/*
 * Wraps an AVB signal for list display and selection. DisplayName joins the node's address and
 * name with the signal's full name, or with Channel when there is no signal, looking the node up
 * by NodeKey on each read. The signal constructor subscribes to node address and name changes and
 * raises DisplayName for its own node, and Dispose removes those handlers.
 */
using System;
using System.ComponentModel;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    public class TalkerSignalData : INotifyPropertyChanged, IDisposable
    {
        #region Variables

        private IEthernetAVBSignal _signal;

        #endregion Variables

        #region Constructor
        /// <summary>
        /// Leaves the signal null and subscribes to nothing. NamePrefix, Slot and the ShortName and
        /// Name getters read _signal without a null check.
        /// </summary>
        public TalkerSignalData()
        {
            
        }

        /// <summary>
        /// NodeKey is read from the signal once, here.
        /// </summary>
        public TalkerSignalData(IEthernetAVBSignal signal)
        {
            TelnetLog.Assert(signal != null);
            _signal = signal;
            NodeKey = _signal.NodeKey;
            NodeCollectionManager.Instance.NodeAddressChanged += NodeAddressChanged;
            NodeCollectionManager.Instance.NodeNameChanged += NodeNameChanged;
        }

        /// <summary>
        /// Without this call, NodeCollectionManager.Instance keeps its handlers pointing at this
        /// object.
        /// </summary>
        public void Dispose()
        {
            NodeCollectionManager.Instance.NodeAddressChanged -= NodeAddressChanged;
            NodeCollectionManager.Instance.NodeNameChanged -= NodeNameChanged;
        }

        #endregion

        #region public variables

        public IEthernetAVBSignal Signal
        {
            get { return _signal; }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// For example, address 12, node name Amp and signal full name "In 1" give "12 : Amp : In
        /// 1". A node that cannot be found gives TALKER_SIGNAL_NAME_EMPTY.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var node = NodeCollectionManager.Instance.GetNodeByKey(NodeKey);
                if (node != null)
                {
                    if (_signal != null)
                    {
                        return string.Format("{0} : {1} : {2}", node.Address, node.Name, _signal.FullName);
                    }
                    return string.Format("{0} : {1} : {2}", node.Address, node.Name, Channel);
                }
                return AvbConstants.TALKER_SIGNAL_NAME_EMPTY;
            }
        }

        public IVenueElementKey NodeKey { get; set; }

        #region node properties

        public string DeviceName
        {
            get
            {
                var node = NodeCollectionManager.Instance.GetNodeByKey(NodeKey);
                // Falls back to a fixed string, and DeviceId falls back to 0, when the node cannot
                // be found.
                return node != null ? node.Name : "this is bad";
            }
        }

        public ushort DeviceId
        {
            get
            {
                var node = NodeCollectionManager.Instance.GetNodeByKey(NodeKey);
                return node != null ? node.Address : (ushort)0;
            }
        }

        #endregion

        #region signal properties
        public string NamePrefix
        {
            get
            {
                return _signal.NamePrefix;
            }
        }

        /// <summary>
        /// Null and unchanged values are ignored, and no PropertyChanged is raised here.
        /// </summary>
        public string ShortName
        {
            get { return _signal.Name; }
            set
            {
                TelnetLog.Assert(_signal != null);
                if (_signal != null && _signal.Name != value && value != null)
                {
                    _signal.Name = value;
                }
            }
        }

        public string Name
        {
            get { return _signal.FullName; }
            set
            {
                TelnetLog.Assert(_signal != null);
                if (_signal != null && _signal.FullName != value && value != null)
                {
                    _signal.FullName = value;
                }
            }
        }

        public uint Number { get; private set; }

        public ushort Slot
        {
            get { return _signal.Slot; }
        }

        public string Channel { get; set; }

        #endregion

        public override string ToString()
        {
            return DisplayName;
        }
        #endregion

        /// <summary>
        /// Both handlers ignore other nodes and only raise DisplayName, since that is the only
        /// property here built from node data.
        /// </summary>
        private void NodeAddressChanged(IVenueElementKey nodeKey)
        {
            if (nodeKey.Equals(NodeKey))
            {
                OnPropertyChanged("DisplayName");
            }
        }

        private void NodeNameChanged(IVenueElementKey nodeKey)
        {
            if (nodeKey.Equals(NodeKey))
            {
                OnPropertyChanged("DisplayName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot null it.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
