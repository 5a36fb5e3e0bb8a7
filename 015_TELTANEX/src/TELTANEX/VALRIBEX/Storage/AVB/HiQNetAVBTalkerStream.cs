using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Foundation;
using Foundation.Interfaces;

using TELTANEX.VALRIBEX.Storage.Interfaces;

using System;
using System.Text;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    public partial class AVBTalkerStreamFactory
    {
        /// <summary>
        /// Talker stream class. handles properties like change : private setter
        /// Publicizes property changed
        /// </summary>
        private class HiQNetAVBTalkerStream : AVBTalkerStreamBase, IHiQNetAVBTalkerStream
        {
            #region Members
            /// <summary>
            /// unique ID for Node as Guid.
            /// </summary>
            private IVenueElementKey _talkerNodeKey;

            /// <summary>
            /// The TalkerPO (only used for name)
            /// </summary>
            private IVenueElementKey _talkerPOKey;
            /// <summary>
            /// The Talker PresentationOffset StateVariable which is writable
            /// </summary>
            private StateVariable _presentationOffsetSV;

            /// <summary>
            /// Backs the stream name; the name shown is whatever value this state variable holds.
            /// </summary>
            private StateVariable _streamNameSV;
            #endregion
            #region Members for IHiQNetAVBTalkerStream

            /// <summary>
            /// Talker StreamConfigurationString stateVariable
            /// </summary>
            protected StateVariable _streamConfigurationSV;

            /// <summary>
            /// This specifies whether this stream is configured or not. This determines if the states of this object must be saved
            /// </summary>
            protected bool _isConfigured;
            #endregion Members for IHiQNetAVBTalkerStream

            #region Constructor
            /// <summary>
            /// The null checks only log; construction carries on even when an argument is null.
            /// </summary>
            public HiQNetAVBTalkerStream(StateVariable streamConfiguration, StateVariable state, StateVariable presentationOffset, StateVariable streamNameSV)
            {
                TelnetLog.Assert(null != streamConfiguration, "Talker Stream Configuration SV is null");
                TelnetLog.Assert(null != state, "Talker State SV is null");
                TelnetLog.Assert(null != presentationOffset, "Talker Presentation Offset SV is null");
                TelnetLog.Assert(null != streamNameSV, "Talker Stream Name SV is null");

                // Initialize must run before the configuration is assigned, because that
                // assignment reads the string into Inputs and SlotMap and would otherwise be
                // overwritten.
                Initialize();

                // Assigning this property also subscribes to changes and reads the current
                // configuration string.
                StreamConfigurationSV = streamConfiguration; //assign; calls ReadFromStreamConfigSV()
                // The state wrapper is created once here and disposed in Dispose.
                State = new AvbStreamStateBase(state);
                _presentationOffsetSV = presentationOffset;
                _streamNameSV = streamNameSV;
            }
            #endregion Constructor
            #region Properties
            #region IHiQNetAVBTalkerStream
            /// <summary>
            /// Readonly version of the configured bit
            /// </summary>
            public bool IsConfigured
            {
                get
                {
                    if (_disposed)
                    {
                        throw new System.ObjectDisposedException("AvbStreamBase");
                    }
                    return _isConfigured;
                }
            }

            public override string StreamName
            {
                get
                {
                    // A missing state variable or a null value both read as an empty name.
                    return StreamNameSV != null ? ((string)StreamNameSV.Value) ?? string.Empty : string.Empty;
                }
                set
                {
                    // Nothing is fired when the name is unchanged or there is no state variable.
                    if (StreamNameSV != null && (string)StreamNameSV.Value != value)
                    {
                        string currentName = (string)StreamNameSV.Value;
                        StreamNameSV.Value = value;
                        StreamNameSV.FireChangeNotification(this, eSvChangeType.Programmatic); //will cause PublicizePropertyOnStateVariableValueChanged()
                        // The old name is captured before the write so the notification can report
                        // both the old and the new value.
                        NotifyPropertyChanged("Name", currentName, (string)StreamNameSV.Value);
                    }
                }
            }

            /// <summary>
            /// The AvbTalkerStream stream list in the NodeMap
            /// </summary>
            public StateVariable StreamNameSV
            {
                get { return _streamNameSV; }
                set { _streamNameSV = value; }
            }

            /// <summary>
            /// The TalkerStreamConfiguration SV.
            /// </summary>
            public StateVariable StreamConfigurationSV
            {
                get
                {
                    if (_disposed)
                    {
                        throw new System.ObjectDisposedException("AvbStreamBase");
                    }
                    return _streamConfigurationSV;
                }
                protected set
                {
                    if (_disposed)
                    {
                        throw new System.ObjectDisposedException("AvbStreamBase");
                    }
                    // The handler is removed from the previous state variable so that variable
                    // stops driving this stream.
                    if (null != _streamConfigurationSV)
                    {
                        _streamConfigurationSV.SvChanged -= new SvChangeHandler(StreamConfigurationSv_Changed);
                    }

                    _streamConfigurationSV = value;
                    if (null != _streamConfigurationSV)
                    {
                        _streamConfigurationSV.SvChanged += new SvChangeHandler(StreamConfigurationSv_Changed);
                        // When a null variable is assigned, the configuration is not read and the
                        // current state stays as it is.
                        ReadFromStreamConfigSV(_streamConfigurationSV.Value as string);
                    }
                }
            }

            /// <summary>
            /// The Talker's stream state object. This is initialized only once.
            /// </summary>
            public IAvbStreamState State
            {
                get;
                protected set;
            }

            public string StreamFullName
            {
                get
                {
                    // Assumes the talker node can be resolved and implements both
                    // IAddressableDevice and INameable; otherwise the casts fail.
                    TelnetLog.Assert(null != _talkerNodeKey, "Talker Node key is null");
                    INode talkerNode = NodeCollectionManager.Instance.GetNodeByKey(_talkerNodeKey);
                    return ((IAddressableDevice)talkerNode).Address + " : " + ((INameable)talkerNode).Name + " : " + StreamName;
                }
            }

            public override string Tx
            {
                get
                {
                    // The node is dereferenced without a null check, so TalkerNodeKey has to
                    // resolve to a Node.
                    Node node = NodeCollectionManager.Instance.GetNodeByKey(TalkerNodeKey) as Node;
                    string txName = string.Format(node.Address + " : " + node.Name);
                    ISoundwebAVB AVBDevice = node.EthernetAVB as ISoundwebAVB;
                    if (AVBDevice != null)
                    {
                        // The output PO name is added only for devices that implement
                        // ISoundwebAVB.
                        string poName = AVBDevice.GetAVBOutputPOName(StreamIDWithType);
                        return (string.Format(txName + " : " + poName));
                    }
                    return txName;
                }
            }
            #endregion IHiQNetAVBTalkerStream
            #endregion Properties

            #region IHiQNetAVBTalkerStream
            /// <summary>
            /// unique ID for Talker as Guid.
            /// </summary>
            public IVenueElementKey TalkerNodeKey
            {
                get { return _talkerNodeKey; }
                set
                {
                    // Change notification goes out only when the key actually changes.
                    if (_talkerNodeKey != value)
                    {
                        IVenueElementKey currentTalkerNodeKey = _talkerNodeKey;
                        _talkerNodeKey = value;
                        NotifyPropertyChanged("TalkerNodeID", currentTalkerNodeKey, _talkerNodeKey);
                    }
                }
            }

            /// <summary>
            /// The talker PO which may be null (TDM)
            /// </summary>
            public IVenueElementKey TalkerPOKey
            {
                get { return _talkerPOKey; }
                set
                {
                    if (_talkerPOKey != value)
                    {
                        _talkerPOKey = value;
                    }
                }
            }

            /// <summary>
            /// The Talker PresentationOffset StateVariable which is writable
            /// </summary>
            public StateVariable PresentationOffsetSV
            {
                get { return _presentationOffsetSV; }
                set { _presentationOffsetSV = value; }
            }

            /// <summary>
            /// Set the properties of the ATS
            /// Writes the configuration string to the SV only if different
            /// </summary>
            public void Set(ushort[] slotMap, string[] channels, AvbStreamMode streamMode, string streamIdWithType, string streamName, IVenueElementKey talkerNodeKey)
            {
                if (_disposed)
                {
                    throw new System.ObjectDisposedException("AvbTalkerStream0");
                }
                StreamIDWithType = streamIdWithType;
                // A null slot map is treated as empty, so a null here yields an empty
                // configuration string.
                if (slotMap == null)
                {
                    slotMap = new ushort[] { };
                }
                if (null != channels)
                {
                    // A null channels argument leaves the current inputs in place.
                    Inputs = channels.ToArray(); //copy
                }
                SlotMap = slotMap;
                StreamMode = streamMode;
                StreamName = streamName;
                TalkerNodeKey = talkerNodeKey;

                // The string is built from the fields assigned above, so those assignments have to
                // come first.
                string stConfigSV = WriteToStringConfigSV();
                if ((string)StreamConfigurationSV.Value != stConfigSV)
                {
                    _streamConfigurationSV.Value = stConfigSV;

                    // The handler is detached while firing so this stream does not read back its
                    // own write. Other subscribers are still notified.
                    _streamConfigurationSV.SvChanged -= new SvChangeHandler(StreamConfigurationSv_Changed);
                    _streamConfigurationSV.FireChangeNotification(this, eSvChangeType.Programmatic);
                    _streamConfigurationSV.SvChanged += new SvChangeHandler(StreamConfigurationSv_Changed);
                }
                //IsConfigured
                if (!IsConfigured && !string.IsNullOrWhiteSpace(StreamIDWithType) && 0 != RawStreamID && (1 <= Inputs.Count()) && (1 <= SlotMap.Count()))
                {
                    _isConfigured = true;
                }
                // The notification is sent every time, whether or not the flag changed.
                NotifyPropertyChanged("IsConfigured", 0, 0);
            }
            #region Spool
            /// <summary>
            /// Set/state stuff to unintialized
            /// </summary>
            public override void Clear()
            {
                if (_disposed)
                {
                    throw new System.ObjectDisposedException("AvbTalkerStream0");
                }
                Initialize();
                // Writing the value directly sends no change notification.
                StreamConfigurationSV.Value = string.Empty;
            }
            /// <summary>
            /// From IXMLSerializable: Serialize this class
            /// Map Node, VenueElement, List of VenueElements -- Required if Node != txNode || VenueElement != talkerPO || Count)
            /// </summary>
            public override XElement ToXml()
            {
                // Only the listener map is saved; the configuration comes from the state variable
                // instead.
                XElement root = new XElement("TalkerStream");

                SerializeListenerMap(root);
                return root;
            }
            /// <summary>
            /// From IXMLSerializable: Deserialize the given XElement. xmlElement should define a ToXML method
            /// Map Node, VenueElement, List of VenueElements -- Required if Node != txNode || VenueElement != talkerPO || Count)
            /// </summary>
            public override void FromXml(XElement dictionaryElement)
            {
                if (null != dictionaryElement && dictionaryElement.Name == "TalkerStream")
                {
                    //Map at very last
                    DeserializeListenerMap(dictionaryElement);
                }
            }
            /// <summary>
            /// From IDisposable : Release resources
            /// </summary>
            public override void Dispose()
            {
                if (_disposed)
                {
                    return;
                }
                // Listeners are notified before the handlers are removed and the state is
                // disposed, so they can still query the object.
                NotifyPropertyChanged("Disposed", 0, 0);
                if (null != StreamConfigurationSV)
                {
                    StreamConfigurationSV.SvChanged -= new SvChangeHandler(StreamConfigurationSv_Changed);
                }
                if (null != State)
                {
                    State.Dispose();
                }
                base.Dispose();
                // The flag is set last, because the cleanup above reads properties that throw once
                // it is set.
                _disposed = true;
            }
            #endregion Spool

            #endregion IHiQNetAVBTalkerStream
            #region Helper

            /// <summary>
            /// Setup the Talker with empty inputs and slot map.
            /// </summary>
            private void Initialize()
            {
                _isConfigured = false;
                Inputs = new string[] { };
                SlotMap = new ushort[] { };
                // This replaces the listener map, so Clear and a failed parse both drop every
                // listener.
                ListenerNodeKeyObjectKeyMap = new Dictionary<IVenueElementKey, List<IVenueElementKey>>();
            }
            /// <summary>
            /// Serialize the config to string: the StreamIDWithType, the slot values and the inputs.
            /// Returns an empty string when the slot map is empty.
            /// </summary>
            /// <returns></returns>
            private string WriteToStringConfigSV()
            {
                StringBuilder builder = new StringBuilder();
                // Example: with slots 0 and 1 and inputs a and b, the result is "stream= ID@0,1
                // inputs=a,b". Note that the slot values are written rather than the slot indices.
                if (_slotMap.Length > 0)
                {
                    builder.AppendFormat("stream= {0}", StreamIDWithType);
                    builder.AppendFormat("@");
                    for (int i = 0; i < _slotMap.Length; i++)
                    {
                        builder.AppendFormat("{0}", _slotMap[i]);
                        if (i != _slotMap.Length - 1)
                        {
                            builder.AppendFormat(",");
                        }
                    }
                    builder.Append(" inputs=");
                    for (int i = 0; i < _inputs.Length; i++)
                    {
                        builder.AppendFormat("{0}", _inputs[i]);
                        if (i != _inputs.Length - 1)
                        {
                            builder.AppendFormat(",");
                        }
                    }
                }
                return builder.ToString();
            }
            /// <summary>
            /// Deserialize the config string into StreamIDWithType, StreamMode, SlotMap and Inputs,
            /// and set the configured bit (not notified).
            /// </summary>
            /// <param name="streamIdString">string to be deserialized</param>
            private void ReadFromStreamConfigSV(string streamIdString)
            {
                // The flag is reset before parsing, so an empty or unparsable string leaves the
                // stream unconfigured.
                _isConfigured = false; //and not notified
                if (!string.IsNullOrEmpty(streamIdString))
                {
                    try
                    {
                        StreamIDWithType = EthernetAVUtilities.DecodeStreamIDWithTypeFromString(streamIdString);
                        StreamMode = EthernetAVUtilities.DecodeStreamIdentificationStyle(streamIdString);
                        SlotMap = EthernetAVUtilities.DecodeSlotMapFromString(streamIdString);
                        // Inputs are decoded only when there are slots; otherwise the previous
                        // inputs stay.
                        if (0 < _slotMap.Count())
                        {
                            Inputs = EthernetAVUtilities.DecodeInputMapString(streamIdString);
                        }
                        if (!string.IsNullOrWhiteSpace(StreamIDWithType) && 0 != RawStreamID && (1 <= Inputs.Count()) && (1 <= SlotMap.Count()))
                        {
                            _isConfigured = true; //and not notified
                        }
                    }
                    catch
                    {
                        // Any decoding failure resets the stream to empty, including its listener
                        // map.
                        Initialize();
                    }
                }
            }
            /// <summary>
            /// Handles the change in the _streamConfigurationSV value.
            /// </summary>
            private void StreamConfigurationSv_Changed(object Sender, StateVariable sv, eSvChangeType type)
            {
                switch (type)
                {
                    case eSvChangeType.Destroyed:
                        StreamConfigurationSV.SvChanged -= new SvChangeHandler(StreamConfigurationSv_Changed);
                        // Once the variable is destroyed the reference is dropped; later reads of
                        // StreamConfigurationSV then return null, and Set would throw.
                        StreamConfigurationSV = null;
                        break;
                    case eSvChangeType.Programmatic:
                        // Only programmatic changes are handled here; any other change type is
                        // ignored.
                        ReadFromStreamConfigSV(sv.Value as string);
                        ReCheckTalkerMap();
                        break;
                    default:
                        break;
                }
            }
            /// <summary>
            /// Removes listeners that no longer listen to this stream and, unless in auto mode, adds the manual mode listeners.
            /// </summary>
            public void ReCheckTalkerMap()
            {
                List<IVenueElementKey> keys = new List<IVenueElementKey>();

                // first, remove all listeners that no longer have a stream with this ID
                foreach (var entry in ListenerNodeKeyObjectKeyMap)
                {
                    Node listenerNode = NodeCollectionManager.Instance.GetNodeByKey(entry.Key) as Node;

                    // Only listeners whose EthernetAVB is ICrownEthernetAVB are checked; others
                    // are never removed by this pass.
                    if (null != listenerNode && listenerNode.EthernetAVB is ICrownEthernetAVB)
                    {
                        var remainingTargetStreamIDCollection = listenerNode.EthernetAVB.ListenerStreams.Where(x => x.StreamIDWithType == this.StreamIDWithType).ToList();

                        if (!remainingTargetStreamIDCollection.Any())
                        {
                            keys.Add(entry.Key);
                        }
                    }
                }

                // Removal happens after the loop, because removing inside it would modify the
                // dictionary while it is being enumerated.
                RemoveFromTalkerMap(keys);

                if (StreamMode != AvbStreamMode.Auto)
                {
                    // A stream ID of zero means no stream yet, so no manual listeners are added.
                    if (RawStreamID != 0)
                    {
                        var CrownAVBManualModeListeners = EthernetAVUtilities.GetCrownAVBManualModeListeners(StreamIDWithType, TalkerNodeKey);
                        foreach (var entry in CrownAVBManualModeListeners)
                        {
                            // Manual listeners are added with an empty object list.
                            AddToTalkerMap(entry.NodeKey, new List<IVenueElementKey>());
                        }
                    }
                }
            }
            #endregion Helper
        }
    }
}
