/*
 * Represents an AVB talker stream from a non-HiQnet device, described by a device name, a stream
 * name, a stream ID with type and input names. The constructor and Set build the slot map the same
 * way: each entry equals its position, so slot i carries input i. Set first passes the removed
 * channel indices to ClearRouteForRemovedSignals. After updating its fields, it marks the virtual
 * devices of single-PO listeners dirty in the signal following engine. ToXml and FromXml
 * round-trip these fields plus the listener map. FromXml calls Set before it reads the map.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using System.Xml.Linq;
using System;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    public partial class AVBTalkerStreamFactory
    {
        /// <summary>
        /// NonHiQNet Transmit stream class. contains name, id, map, listeners
        /// Publicizes property changed
        /// </summary>
        private class NonHiQNetAVBTalkerStream : AVBTalkerStreamBase, INonHiQNetAVBTalkerStream
        {
            // xml keys
            private const string NON_HIQNET_TX_STREAM_ROOT_XML = "NonHiQnetTxStream";
            /// <summary>
            /// These element names must match between ToXml and FromXml, or previously written XML
            /// will no longer be read.
            /// </summary>
            private const string NON_HIQNET_TX_STREAM_ID = "NonHiQNetTxStreamID";
            private const string NON_HIQNET_TX_STREAM_NAME = "NonHiQNetTxStreamName";
            private const string NON_HIQNET_TX_DEVICE_NAME = "NonHiQNetTxDeviceName";
            private const string NON_HIQNET_TX_LISTENERS_MAP = "NonHiQNetTxListenerMap";
            private const string NON_HIQNET_TX_INPUTS_COUNT = "NonHiQNetTxInputsCount";
            private const string NON_HIQNET_TX_INPUT = "NonHiQNetTxInput";
            #region Members
            /// <summary>
            /// TalkerStreamsManager instance
            /// </summary>
            INonHiQNetAVBTalkerStreamManager _tpsManager;

            /// <summary>
            /// The device (domain) name.
            /// </summary>
            private string _deviceName = string.Empty;
            #endregion Members

            #region Constructor
            /// <summary>
            /// inputs must not be null, because Clone is called on it directly.
            /// </summary>
            public NonHiQNetAVBTalkerStream(string deviceName, string streamName, string streamIDWithType, string[] inputs)
            {
                DeviceName = deviceName; //calls deviceName set, which never publicizes

                StreamName = streamName;
                StreamMode = AvbStreamMode.Unknown;
                StreamIDWithType = streamIDWithType;
                // Clone gives a shallow copy, so later changes to the caller's array do not reach
                // this stream.
                Inputs = inputs.Clone() as string[];
                // Builds an identity slot map. For example, inputs {"L","R"} give the slot map
                // {0,1}.
                ushort[] slotMap = new ushort[Inputs.Count()];
                for (ushort i = 0; i < Inputs.Count(); i++)
                {
                    slotMap[i] = i;
                }
                SlotMap = slotMap.Clone() as ushort[];

                _tpsManager = NonHiQNetAVBTalkerStreamManager.Instance;
                // Starts with no listeners; entries come from the base class map operations or
                // from DeserializeListenerMap.
                ListenerNodeKeyObjectKeyMap = new Dictionary<IVenueElementKey, List<IVenueElementKey>>();
            }
            #endregion Constructor

            public override string Tx
            {
                // A null or empty device name shows as "Third-party".
                get { return string.IsNullOrEmpty(DeviceName) ? "Third-party" : DeviceName; }
            }

            /// <summary>
            /// The domain name.
            /// </summary>
            public string DeviceName
            {
                get { return _deviceName; }
                set { _deviceName = value; } //do not publicize set because publicizing is done in Set
            }

            #region IHiQNetAVBStream
            public void Set(string deviceName, string streamName, string streamIdWithType, string[] inputs, List<int> removedChannelIndices = null)
            {
                // This must run before StreamIDWithType is overwritten, so it works on the stream
                // ID the removed channels belonged to.
                EthernetAVUtilities.ClearRouteForRemovedSignals(StreamIDWithType, removedChannelIndices);
                DeviceName = deviceName; //avoid publicizing

                StreamName = streamName;
                StreamIDWithType = streamIdWithType;
                Inputs = inputs;
                // The slot map is rebuilt so its length always follows the new input count.
                ushort[] slotMap = new ushort[Inputs.Count()];
                for (ushort i = 0; i < Inputs.Count(); i++)
                {
                    slotMap[i] = i;
                }
                SlotMap = slotMap.Clone() as ushort[];

                // Runs last, so listeners see the updated name and inputs.
                UpdateListenerSignalName();
            }
            #endregion IHiQNetAVBStream

            #region IXMLSerializable
            /// <summary>
            /// Serialize this class
            /// Map Node, VenueElement, List of VenueElements
            /// -- Required if Node != txNode || VenueElement != talkerPO || Count)
            /// </summary>
            public override XElement ToXml()
            {
                XElement root = new XElement(NON_HIQNET_TX_STREAM_ROOT_XML);

                root.Add(new XElement(NON_HIQNET_TX_STREAM_ID, StreamIDWithType));
                root.Add(new XElement(NON_HIQNET_TX_STREAM_NAME, StreamName));
                root.Add(new XElement(NON_HIQNET_TX_DEVICE_NAME, DeviceName));
                // The count is written before the input elements so that FromXml knows how many to
                // read back.
                root.Add(new XElement(NON_HIQNET_TX_INPUTS_COUNT, NumberOfInputs.ToString()));
                foreach (string val in Inputs)
                {
                    root.Add(new XElement(NON_HIQNET_TX_INPUT, val.ToString()));
                }
                // The listener map is appended after the stream fields.
                SerializeListenerMap(root);
                return root;
            }

            /// <summary>
            /// Deserialize the given XElement. xml Element should define a ToXML method
            /// Map Node, VenueElement, List of VenueElements
            /// -- Required if Node != txNode || VenueElement != talkerPO || Count)
            /// </summary>
            public override void FromXml(XElement dictionaryElement)
            {
                // Any other root name or a null element is ignored, and the stream keeps its
                // current state.
                if (dictionaryElement != null && dictionaryElement.Name == NON_HIQNET_TX_STREAM_ROOT_XML)
                {
                    int numInputs = 0;
                    // Element returns null when a child is missing, so a missing ID, name, device
                    // name or count element throws here.
                    string streamIDWithType = dictionaryElement.Element(NON_HIQNET_TX_STREAM_ID).Value.ToString();
                    string streamName = dictionaryElement.Element(NON_HIQNET_TX_STREAM_NAME).Value.ToString();
                    string deviceName = dictionaryElement.Element(NON_HIQNET_TX_DEVICE_NAME).Value.ToString();
                    // If the count does not parse, numInputs stays 0 and no inputs are read.
                    int.TryParse(dictionaryElement.Element(NON_HIQNET_TX_INPUTS_COUNT).Value.ToString(), out numInputs);
                    string[] inputs = new string[numInputs];
                    // Input elements are taken in document order. If there are fewer than the
                    // count, the indexing below throws.
                    IList<XElement> inputElements = dictionaryElement.Descendants(NON_HIQNET_TX_INPUT).ToList();
                    for (int index = 0; index < numInputs; index++)
                    {
                        inputs[index] = inputElements[index].Value.ToString();
                    }
                    // Going through Set also rebuilds the slot map and refreshes listener signals.
                    Set(deviceName, streamName, streamIDWithType, inputs, null);
                    //Map at very last
                    DeserializeListenerMap(dictionaryElement);
                }
            }
            #endregion IXMLSerializable

            /// <summary>
            /// Update pulse/hold signal names for all the listeners
            /// </summary>
            private void UpdateListenerSignalName()
            {
                // Only listeners mapped to exactly one PO key are handled; entries with zero or
                // several keys are skipped.
                foreach (var entry in ListenerNodeKeyObjectKeyMap)
                {
                    if (entry.Value.Count == 1)
                    {
                        IVenueElementKey listenerNodeKey = entry.Key;
                        IVenueElementKey listenerPOKey = entry.Value[0];
                        Node listenerNode = NodeCollectionManager.Instance.GetNodeByKey(listenerNodeKey) as Node;
                        if (null != listenerNode && null != listenerNode.EthernetAVB)
                        {
                            IAVBInput listenerPO = EthernetAVUtilities.GetAvbInputPO(listenerNode, listenerPOKey);
                            // Only an input PO that feeds at least one output has its parent
                            // virtual device marked dirty.
                            if (null != listenerPO && listenerPO.Outputs.Count > 0)
                            {
                                IoC.Get<ISignalFollowingEngine>().SetDirty(listenerPO.ParentVirtualDevice);
                            }
                        }
                    }
                }
            }
        }
    }
}
