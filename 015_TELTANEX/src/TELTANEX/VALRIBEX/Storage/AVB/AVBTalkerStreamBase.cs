/*
 * Holds the shared state of an AVB talker stream: its stream ID, name, mode, slot map and inputs.
 * It also keeps a map from listener node keys to lists of listener object keys. Setters raise
 * StreamChangesEventArgs with the old and new values. AddToTalkerMap fills the map and asks the
 * matching configured listener stream on that node to resubscribe to this talker, and the
 * RemoveFromTalkerMap overloads empty it. Derived classes call SerializeListenerMap and
 * DeserializeListenerMap from their own ToXml and FromXml. A singleton manager keeps non-HiQnet
 * talker streams without duplicate stream IDs and saves them as an XML string inside an attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    /// <summary>
    /// Derived classes supply Tx, ToXml and FromXml. The listener map and the change notifications
    /// are handled here.
    /// </summary>
    internal abstract class AVBTalkerStreamBase : IAVBTalkerStream
    {
        #region Fields
        /// <summary>
        /// Set by Dispose, so a second call returns at once.
        /// </summary>
        protected bool _disposed;
        #region AVBTalkerStream Fields
        protected AvbStreamMode _streamMode = AvbStreamMode.MultiCast;
        protected string _streamIDWithType = string.Empty;
        protected string _streamName = string.Empty;
        /// <summary>
        /// The arrays start empty rather than null, so Clone, Count and NumberOfInputs work before
        /// anything is assigned.
        /// </summary>
        protected ushort[] _slotMap = new ushort[] { };
        #endregion AVBTalkerStream Fields
        protected string[] _inputs = new string[] { };
        #endregion Fields

        #region Constructor
        public AVBTalkerStreamBase()
        {
            ListenerNodeKeyObjectKeyMap = new Dictionary<IVenueElementKey, List<IVenueElementKey>>();
        }
        #endregion Constructor

        #region Properties

        #region IAVBTalkerStream Properties
        /// <summary>
        /// The event is raised under the name "StreamId", not the property name, so subscribers
        /// must match on that string.
        /// </summary>
        public string StreamIDWithType
        {
            get { return _streamIDWithType; }
            set
            {
                if (_streamIDWithType != value)
                {
                    var oldValue = _streamIDWithType;
                    _streamIDWithType = value;
                    NotifyPropertyChanged("StreamId", oldValue, _streamIDWithType);
                }
            }
        }
        /// <summary>
        /// The event is raised under the name "Name" and only when the value actually changes.
        /// </summary>
        public virtual string StreamName
        {
            get { return _streamName; }
            set
            {
                if (_streamName != value)
                {
                    var oldValue = _streamName;
                    _streamName = value;
                    NotifyPropertyChanged("Name", oldValue, _streamName);
                }
            }
        }

        public virtual AvbStreamMode StreamMode
        {
            get { return _streamMode; }
            set
            {
                if (_streamMode != value)
                {
                    var oldValue = _streamMode;
                    _streamMode = value;
                    NotifyPropertyChanged("StreamMode", oldValue, _streamMode);
                }
            }
        }


        /// <summary>
        /// Decoded from StreamIDWithType on every read. A zero result makes AddToTalkerMap and
        /// DeserializeListenerMap do nothing, so the ID must be set before the map is filled.
        /// </summary>
        public ulong RawStreamID
        {
            get
            {
                return EthernetAVUtilities.DecodeStreamIDFromString(StreamIDWithType);
            }
        }

        /// <summary>
        /// The getter returns a copy, so editing the returned array leaves the stream unchanged.
        /// The setter stores its own copy and always raises SlotMap, even for equal contents.
        /// Assigning null throws on Clone.
        /// </summary>
        public ushort[] SlotMap
        {
            get { return (ushort[]) _slotMap.Clone(); }
            set
            {
                var val = _slotMap;
                _slotMap = (ushort[]) value.Clone();
                NotifyPropertyChanged("SlotMap", val, _slotMap);
            }
        }
        #endregion IAVBTalkerStream Properties

        /// <summary>
        /// Unlike SlotMap, the getter hands out the internal array itself, while the setter stores
        /// a copy. The setter always raises Inputs.
        /// </summary>
        public string[] Inputs
        {
            get { return _inputs; }
            set
            {
                var val = _inputs;
                _inputs = (string[]) value.Clone();
                NotifyPropertyChanged("Inputs", val, _inputs);
            }
        }


        // N:N BASED MAP
        public Dictionary<IVenueElementKey, List<IVenueElementKey>> ListenerNodeKeyObjectKeyMap { get; set; }

        /// <summary>
        /// Builds one line per listener object as "address : nodeName : objectName", or a single
        /// "address : nodeName" line when a node's list is empty. Null keys are skipped and the
        /// trailing newline is trimmed. For example, a node at address 5 named Amp with objects A
        /// and B gives two lines: "5 : Amp : A" and "5 : Amp : B".
        /// </summary>
        public string Rx
        {
            get
            {
                var listenerNodesList = new StringBuilder();
                foreach (var listenerNodeKey in ListenerNodeKeyObjectKeyMap)
                {
                    if (listenerNodeKey.Key != null)
                    {
                        var nodeViewModel = NodeCollectionManager.Instance.GetNodeByKey(listenerNodeKey.Key) as Node;
                        if (nodeViewModel == null)
                        {
                            // Stops the whole listing at the first key that does not resolve to a
                            // Node, discarding any lines already built.
                            return "SOMETHING HAS GONE WRONG";
                        }

                        var addressString =
                            string.Format(nodeViewModel.Address + " : " + nodeViewModel.Name);

                        TelnetLog.Assert(listenerNodeKey.Value != null);

                        // An empty list marks a node-level entry that has no object keys.
                        if (listenerNodeKey.Value.Count > 0) // AVDECC SA
                        {
                            foreach (var venueElementKey in listenerNodeKey.Value)
                            {
                                var objectViewModel = HQObjectManager.FindObjectByKey(venueElementKey);

                                listenerNodesList.Append(addressString + " : " + objectViewModel.Name + Environment.NewLine);
                            }
                        }
                        else
                        {
                            listenerNodesList.Append(addressString + Environment.NewLine);

                        }
                    }
                }
                return listenerNodesList.ToString().TrimEnd();
            }
        }

        #region Read-Only 
        public int NumberOfInputs
        {
            get { return _inputs.Count(); }
        }

        /// <summary>
        /// Both services are looked up through ServiceLocator on every access rather than cached.
        /// </summary>
        protected static IHiQnetObjectCollectionManager HQObjectManager
        {
            get { return ServiceLocator.Instance.GetService<IHiQnetObjectCollectionManager>(); }
        }

        protected static IVenueElementKeyFactory KeyFactory
        {
            get { return ServiceLocator.Instance.GetService<IVenueElementKeyFactory>(); }
        }
        #endregion Read-Only
        #endregion Properties

        /// <summary>
        /// Element names shared by SerializeListenerMap and DeserializeListenerMap, so the two must
        /// stay in step.
        /// </summary>
        private const string LISTENER_MAP_COUNT_XML = "ListenerStreamMapCount";
        private const string LISTENER_MAP_DICT_XML = "ListenerMapDict";
        private const string LISTENER_OBJ_COUNT_XML = "ListenerObjectCount";
        private const string LISTENER_OBJ_ROOT_XML = "ListenerObject";
        #region Overridable Functions
        public abstract string Tx { get; }
        public abstract XElement ToXml();
        public abstract void FromXml(XElement r);
        /// <summary>
        /// Writes the fields directly, so no PropertyChanged is raised. Stream mode and the
        /// listener map are left as they are.
        /// </summary>
        public virtual void Clear()
        {
            _streamName = string.Empty;
            _slotMap = new ushort[] {};
            _inputs = new string[] { };
            _streamIDWithType = string.Empty;
        }

        #region ListenerMap manipulation functions

        /// <summary>
        /// Appends objectKey to the node's list, ignoring a key that is already there, or creates a
        /// new one-item list for an unknown node. The node's listener stream is resubscribed only
        /// when a key is actually added.
        /// </summary>
        public void AddToTalkerMap(IVenueElementKey listenerNodeKey, IVenueElementKey objectKey)
        {
            if (RawStreamID == 0) return;

            if (ListenerNodeKeyObjectKeyMap.ContainsKey(listenerNodeKey))
            {
                if (!ListenerNodeKeyObjectKeyMap[listenerNodeKey].Contains(objectKey))
                {
                    ListenerNodeKeyObjectKeyMap[listenerNodeKey].Add(objectKey);
                    SubscribeToTalkerChanges(listenerNodeKey);
                }
            }
            else
            {
                ListenerNodeKeyObjectKeyMap.Add(listenerNodeKey, new List<IVenueElementKey> { objectKey });
                SubscribeToTalkerChanges(listenerNodeKey);

            }
        }

        //Used to de-serialize list only
        public void AddToTalkerMap(IVenueElementKey listenerNodeKey, List<IVenueElementKey> objectKeys)
        {
            if (RawStreamID == 0) return;

            // Each key goes through the single-key overload, so duplicates are dropped. With an
            // empty list, the caller's list instance itself is stored, and only if the node is not
            // already in the map.
            if (objectKeys.Count > 0) // AVDECC S/A
            {
                foreach (var objKey in objectKeys)
                {
                    AddToTalkerMap(listenerNodeKey, objKey);
                }
            }
            else // Non-AVDECC S/R
            {
                if (!ListenerNodeKeyObjectKeyMap.ContainsKey(listenerNodeKey))
                {
                    ListenerNodeKeyObjectKeyMap.Add(listenerNodeKey, objectKeys);
                    SubscribeToTalkerChanges(listenerNodeKey);
                }
            }
        }

        /// <summary>
        /// Removes a single object key and drops the node once its list becomes empty. It does not
        /// unsubscribe the listener. Node entries stored with an empty list are never matched here,
        /// because Contains fails.
        /// </summary>
        public virtual void RemoveFromTalkerMap(IVenueElementKey listenerNodeKey, IVenueElementKey objectKey)
        {
            if (ListenerNodeKeyObjectKeyMap.ContainsKey(listenerNodeKey) && ListenerNodeKeyObjectKeyMap[listenerNodeKey].Contains(objectKey))
            {
                ListenerNodeKeyObjectKeyMap[listenerNodeKey].Remove(objectKey);

                if (ListenerNodeKeyObjectKeyMap[listenerNodeKey].Count == 0)
                {
                    ListenerNodeKeyObjectKeyMap.Remove(listenerNodeKey);
                }
            }
        }

        /// <summary>
        /// The node is removed only if it resolves to a Node and none of its listener streams with
        /// this StreamIDWithType still has an output other than "0". The listener is unsubscribed
        /// before the entry is removed. A key that does not resolve leaves its entry in place.
        /// </summary>
        public virtual void RemoveFromTalkerMap(IVenueElementKey listenerNodeKey)
        {
            // Check if Node is subscribed to TalkerMap
            if (listenerNodeKey != null && ListenerNodeKeyObjectKeyMap.ContainsKey(listenerNodeKey))
            {
                var listenerNode = NodeCollectionManager.Instance.GetNodeByKey(listenerNodeKey) as Node;

                if (listenerNode != null)
                {
                    // Check if there are other streams that are subscribing to same listener node of the Talker
                    var otherStreamsThatMapToListener =
                        listenerNode.EthernetAVB.ListenerStreams.Any(
                            x => x.StreamIDWithType == StreamIDWithType &&
                                 x.Outputs.Any(y => y != "0"));

                    // There are no other streams mapping node, remove it from the ListenerMap
                    if (!otherStreamsThatMapToListener)
                    {
                        UnsubscribeToTalkerChanges(listenerNodeKey);
                        ListenerNodeKeyObjectKeyMap.Remove(listenerNodeKey);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the single-node rule to each key in turn.
        /// </summary>
        protected void RemoveFromTalkerMap(List<IVenueElementKey> listnerNodeKeys)
        {
            foreach (var listenerNodeKey in listnerNodeKeys)
            {
                RemoveFromTalkerMap(listenerNodeKey);
            }
        }
        #endregion ListenerMap manipulation functions

        #endregion Overridable Functions

        #region IDisposable Functions
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Dropping all PropertyChanged subscribers means later setter calls notify no one. The
        /// listener map is not touched.
        /// </summary>
        public virtual void Dispose()
        {
            if (_disposed) return;

            PropertyChanged = null;
            _disposed = true;
        }
        #endregion IDisposable Functions

        #region Support Functions
        /// <summary>
        /// Nothing is raised when there are no subscribers.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new StreamChangesEventArgs(propertyName, oldValue, newValue));
            }
        }

        /// <summary>
        /// Writes a count element, then one ListenerMapDict per entry holding the node key's XML,
        /// the object count and one ListenerObject wrapper per object key. When a node's list is
        /// null, its object count element is not written.
        /// </summary>
        protected void SerializeListenerMap(XElement xml)
        {
            // add the number of destination mappings to the stream
            xml.Add(new XElement(LISTENER_MAP_COUNT_XML, ListenerNodeKeyObjectKeyMap.Count));

            foreach (var listenerNodeKeyToObjectKeysMap in ListenerNodeKeyObjectKeyMap)
            {
                var listenerMapItemXML = new XElement(LISTENER_MAP_DICT_XML);
                listenerMapItemXML.Add(listenerNodeKeyToObjectKeysMap.Key.ToXml());
                if (listenerNodeKeyToObjectKeysMap.Value != null)
                {
                    listenerMapItemXML.Add(new XElement(LISTENER_OBJ_COUNT_XML, listenerNodeKeyToObjectKeysMap.Value.Count));
                    if (listenerNodeKeyToObjectKeysMap.Value.Count > 0)
                    {
                        foreach (var objectKey in listenerNodeKeyToObjectKeysMap.Value)
                        {
                            var listenerObjectXML = new XElement(LISTENER_OBJ_ROOT_XML);
                            listenerObjectXML.Add(objectKey.ToXml());
                            listenerMapItemXML.Add(listenerObjectXML);
                        }
                    }
                }
                xml.Add(listenerMapItemXML);
            }
        }

        /// <summary>
        /// Reads the count, then takes the i-th ListenerMapDict descendant. Node keys are read from
        /// its HiQnetDeviceKey element and object keys from HiQnetObjectKey elements. Entries are
        /// added through the list overload of AddToTalkerMap, so listener subscriptions happen
        /// during loading.
        /// </summary>
        protected void DeserializeListenerMap(XElement dictionaryElement)
        {
            int listenerMapCount = 0;
            // TryParse leaves the count at 0 on unreadable text, which skips the whole map.
            int.TryParse(dictionaryElement.Element(LISTENER_MAP_COUNT_XML).Value.ToString(), out listenerMapCount);

            var listenerMapXml = dictionaryElement.Descendants(LISTENER_MAP_DICT_XML).ToList();
            if (listenerMapCount > 0 && RawStreamID != 0)
            {
                for (int i = 0; i < listenerMapCount; i++)
                {
                    IVenueElementKey listenerNodeKey = null;
                    var listenerObjectsCount = 0;
                    listenerNodeKey = KeyFactory.MakeKeyFromXml(listenerMapXml[i].Element("HiQnetDeviceKey"));
                    int.TryParse(listenerMapXml[i].Element(LISTENER_OBJ_COUNT_XML).Value, out listenerObjectsCount);
                    var listenerObjectKeys = new List<IVenueElementKey>();
                    var listenerObjectXml = listenerMapXml[i].Descendants(LISTENER_OBJ_ROOT_XML).ToList();
                    // The stored count, not the number of ListenerObject elements, decides how
                    // many object keys are read.
                    if (listenerObjectsCount > 0)
                    {
                        for (int j = 0; j < listenerObjectsCount; j++)
                        {
                            var listenerObjectKey = KeyFactory.MakeKeyFromXml(listenerObjectXml[j].Element("HiQnetObjectKey"));
                            listenerObjectKeys.Add(listenerObjectKey);
                        }
                    }

                    AddToTalkerMap(listenerNodeKey, listenerObjectKeys);
                }
            }
        }
        
        #region Subscribe | Unsubscribe Listner Maps
        /// <summary>
        /// Only AVB nodes whose EthernetAVB is not ICrownEthernetAVB are handled. The configured
        /// listener stream with the same StreamIDWithType is told to resubscribe to this talker.
        /// </summary>
        private void SubscribeToTalkerChanges(IVenueElementKey listenerNodeKey)
        {
            var listenerNode = NodeCollectionManager.Instance.GetNodeByKey(listenerNodeKey) as Node;
            if (listenerNode != null && listenerNode.HasAvb && !(listenerNode.EthernetAVB is ICrownEthernetAVB))
            {
                var listenerStream = listenerNode.EthernetAVB.ConfiguredListenerStreams.Find(d => d.StreamIDWithType.Equals(StreamIDWithType));
                if (listenerStream != null)
                {
                    listenerStream.ResubscribeToTalkerPropertyChange(this);
                }
            }
        }

        /// <summary>
        /// Unlike subscribing, this has no ICrownEthernetAVB check.
        /// </summary>
        private void UnsubscribeToTalkerChanges(IVenueElementKey listenerNodeKey)
        {
            var listenerNode = NodeCollectionManager.Instance.GetNodeByKey(listenerNodeKey) as Node;
            if (listenerNode != null && listenerNode.HasAvb)
            {
                var listenerStream = listenerNode.EthernetAVB.ConfiguredListenerStreams.Find(d => d.StreamIDWithType.Equals(StreamIDWithType));
                if (listenerStream != null)
                {
                    listenerStream.UnsubscribeFromTalkerPropertyChange(this);
                }
            }
        }
        #endregion
        #endregion Support Functions
    }

    /// <summary>
    /// Lazily created singleton. Its methods work on Instance's list, not on the object they are
    /// called on.
    /// </summary>
    public class NonHiQNetAVBTalkerStreamManager : INonHiQNetAVBTalkerStreamManager
    {
        #region Fields
        private const string NON_HIQNET_AVB_MANAGER_ROOT_XML = "NonHiQNetTalkerManager";
        private const string NON_HIQNET_TX_STREAMS_COUNT = "NonHiQNetTalkerStreamCount";
        private const string NON_HIQNET_TX_STREAMS_ROOT_XML = "NonHiQNetTalkerStreamsRootXML";
        private const string NON_HIQNET_TALKERS_INFO = "NonHiQNetTalkerStreamsInfo";
        private const string NON_HIQNET_TALKER_ROOT_XML = "NonHiQNetTalkerStreamRootXML";
        private const string NON_HIQNET_TALKER_STREAM_INFO = "NonHiQNetTalkerStreamInfo";

        #endregion Fields

        #region Constructor
        public NonHiQNetAVBTalkerStreamManager()
        {
            NonHiQNetTalkerStreams = new List<INonHiQNetAVBTalkerStream>();
        }

        #endregion Constructor

        #region Privates
        private static NonHiQNetAVBTalkerStreamManager _instance;
        #endregion Privates

        #region Properties
        public List<INonHiQNetAVBTalkerStream> NonHiQNetTalkerStreams { get; set; }
        #endregion
        #region Publics

        public static INonHiQNetAVBTalkerStreamManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    CreateInstance();
                }

                return _instance;
            }
        }
        #endregion Publics

        /// <summary>
        /// Replaces any existing instance, which discards the streams it held.
        /// </summary>
        public static void CreateInstance()
        {
            _instance = new NonHiQNetAVBTalkerStreamManager();
        }
        #region Override Function
        /// <summary>
        /// Adds the stream only if neither the same object nor any stream with an equal
        /// StreamIDWithType is already listed. Returns whether it was added.
        /// </summary>
        public bool TryAddToTPSManager(INonHiQNetAVBTalkerStream talkerStream)
        {
            if (!Instance.NonHiQNetTalkerStreams.Contains(talkerStream) &&
                !Instance.NonHiQNetTalkerStreams.Any(d => d.StreamIDWithType.Equals(talkerStream.StreamIDWithType)))
            {
                Instance.NonHiQNetTalkerStreams.Add(talkerStream);
                return true;
            }
            return false;
           
        }
        #endregion Override Function

        #region Xml functions
        /// <summary>
        /// The stream count and the whole streams XML are written as attributes of one element.
        /// Each stream's own XML is nested as text inside its NonHiQNetTalkerStreamInfo element.
        /// </summary>
        public void ToXml(System.Xml.XmlTextWriter w)
        {
            w.WriteStartElement(NON_HIQNET_AVB_MANAGER_ROOT_XML);
            w.WriteAttributeString(NON_HIQNET_TX_STREAMS_COUNT, Instance.NonHiQNetTalkerStreams.Count.ToString());
            XElement talkerStreamInfo = new XElement(NON_HIQNET_TALKERS_INFO);
            foreach (var currTalkerStream in Instance.NonHiQNetTalkerStreams)
            {
                XElement currTalkerStreamInfo = new XElement(NON_HIQNET_TALKER_ROOT_XML);
                currTalkerStreamInfo.Add(new XElement(NON_HIQNET_TALKER_STREAM_INFO, currTalkerStream.ToXml().ToString()));
                talkerStreamInfo.Add(currTalkerStreamInfo);
            }
            w.WriteAttributeString(NON_HIQNET_TX_STREAMS_ROOT_XML, talkerStreamInfo.ToString());
            w.WriteEndElement();
        }

        /// <summary>
        /// If the reader is not on the manager element, it advances one node before checking again.
        /// Accepted streams are then passed to UpdateListenerDevices.
        /// </summary>
        public void FromXml(System.Xml.XmlTextReader r)
        {
            if (r.Name != NON_HIQNET_AVB_MANAGER_ROOT_XML)
            {
                r.Read();
            }
            if (r.Name == NON_HIQNET_AVB_MANAGER_ROOT_XML)
            {
                int tempTalkerStreamCount = 0;
                List<IAVBTalkerStream> newRxStreamsAdded = new List<IAVBTalkerStream>();
                int.TryParse(r.GetAttribute(NON_HIQNET_TX_STREAMS_COUNT).ToString(), out tempTalkerStreamCount);
                XElement talkerStreamsBlobXml = XElement.Parse(r.GetAttribute(NON_HIQNET_TX_STREAMS_ROOT_XML).ToString());
                newRxStreamsAdded = DeserializeTalkerStreams(tempTalkerStreamCount, talkerStreamsBlobXml);
                EthernetAVUtilities.UpdateListenerDevices(newRxStreamsAdded, null);
            }
        }

        /// <summary>
        /// For each of the counted entries, parses the nested XML text, fills a blank factory-made
        /// stream from it, and returns only the streams that TryAddToTPSManager accepted.
        /// </summary>
        private List<IAVBTalkerStream> DeserializeTalkerStreams(int talkerStreamsCount, XElement talkerStreamsXML)
        {
            List<IAVBTalkerStream> tempStreams = new List<IAVBTalkerStream>();
            if (talkerStreamsXML != null && talkerStreamsXML.Name.ToString().Equals(NON_HIQNET_TALKERS_INFO))
            {
                var txMapXml = talkerStreamsXML.Descendants(NON_HIQNET_TALKER_ROOT_XML).ToList();
                for (int i = 0; i < talkerStreamsCount; i++)
                {
                    var currTalkerStreamXML = XElement.Parse(txMapXml[i].Element(NON_HIQNET_TALKER_STREAM_INFO).Value.ToString());
                    INonHiQNetAVBTalkerStream currTalkerStream = AVBTalkerStreamFactory.Create(string.Empty, string.Empty, string.Empty, new string[] { });
                    currTalkerStream.FromXml(currTalkerStreamXML);
                    if (TryAddToTPSManager(currTalkerStream))
                    {
                        tempStreams.Add(currTalkerStream);
                    }
                }
            }
            return tempStreams;

        }

        #endregion Xml functions

        #region Reset
        /// <summary>
        /// Clears this object's own list, not the one behind Instance.
        /// </summary>
        public void RevertToDefault()
        {
            NonHiQNetTalkerStreams.Clear();
        }
        #endregion Reset
    }

    /// <summary>
    /// Carries the old and new values along with the property name, so handlers can cast the args
    /// and read both.
    /// </summary>
    public class StreamChangesEventArgs : PropertyChangedEventArgs
    {
        private object _oldValue;
        private object _newValue;

        public StreamChangesEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public object OldValue { get { return _oldValue; } }

        public object NewValue { get { return _newValue; } }
    }
}
