/*
 * Walks the wiring graph of processing objects and hands out address ranges by processing-object
 * type. A connection carries only an object key and a connector index, so each traversal resolves
 * keys through a lazily fetched IHiQnetObjectCollectionManager and then indexes the found object's
 * Inputs or Outputs. GetConnectedObjects and GetConnectedPorts can optionally look through
 * pass-through objects, replacing them with what they reach beyond. The address helpers map a type
 * ID to a first and last usable address, placing pass-through device types above the configuration
 * range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Foundation
{
    public static class SoundwebLondonExtensions
    {
        /// <summary>
        /// First address for any type not singled out in GetStartingAddress.
        /// </summary>
        public static readonly uint NON_DEFAULT_CARD_STARTING_ADDRESS = 256;
        public static readonly uint NON_CONFLICT_STARTING_ADDRESS = 65536;
        public const uint MAXIMUM_CONFIG_ADDRESS = 65535;
        public const uint MAXIMUM_OBJECT_ADDRESS = 16777215;

        /// <summary>
        /// Resolved from the IoC container on first use and then cached for the rest of the
        /// process, so IoC must be configured before any traversal here runs.
        /// </summary>
        private static IHiQnetObjectCollectionManager _IOCBackingHiQnetObjectCollectionManager;
        private static IHiQnetObjectCollectionManager HQObjectManager
        {
            get
            {
                if (_IOCBackingHiQnetObjectCollectionManager == null)
                {
                    _IOCBackingHiQnetObjectCollectionManager = IoC.Get<IHiQnetObjectCollectionManager>();
                }

                return _IOCBackingHiQnetObjectCollectionManager;
            }
        }

        public static IList<IWirableObject> GetConnectedObjects(this IWirableObject source, bool getInputs = true, bool passThroughObjects = false)
        {
            var pairs = getInputs ? source.Inputs : source.Outputs;
            // A connection's Direction describes the far connector, so the inputs of source are
            // fed by connections whose far end is Out, and the reverse holds for outputs.
            var direction = getInputs ? ConnectorDirection.Out : ConnectorDirection.In;

            // Keys that resolve to nothing or to a non-wirable object are dropped, wires looping
            // back to source are skipped, and an object reached over several wires appears only
            // once.
            var buddyObjects = pairs
                .SelectMany(d => d.Connections)
                .Where(c => c.Direction == direction)
                .Select(c => HQObjectManager.FindObjectByKey(c.ObjectKey))
                .OfType<IWirableObject>()
                .Where(p => !p.Key.Equals(source.Key)).Distinct().ToList();

            // Each pass-through neighbour is replaced by the objects it connects to; a
            // sub-configuration is also handed source when asked.
            if (passThroughObjects && buddyObjects.Count > 0)
            {
                var preConnected = new List<IWirableObject>();

                foreach (var passThroughObject in buddyObjects.OfType<IPassThroughObject>())
                {
                    var config = passThroughObject as ISubConfiguration;
                    if (config != null)
                    {
                        preConnected.AddRange(config.FindAllConnectedObjects(source, getInputs));
                    }
                    else
                    {
                        preConnected.AddRange(passThroughObject.FindAllConnectedObjects(getInputs));
                    }
                }

                buddyObjects.RemoveAll(obj => obj is IPassThroughObject);
                buddyObjects.AddRange(preConnected);
                // Expansion can lead back to source, so source is filtered out again here, this
                // time by Address, and duplicates reached through several pass-throughs are
                // merged.
                buddyObjects = buddyObjects.Where(p => p.Address != source.Address).Distinct().ToList();
            }

            return buddyObjects;
        }

        /// <summary>
        /// Lists each object wired to the given output port of source, paired with the connector
        /// index on that object; null Outputs or an index at or past the count give an empty list,
        /// and unresolved keys are skipped.
        /// </summary>
        public static List<Tuple<IWirableObject, int>> GetObjectInputPairsConnectedToOutputPort(this IWirableObject source, int output)
        {
            var connectedObjects = new List<Tuple<IWirableObject, int>>();

            if (source.Outputs != null && output < source.Outputs.Count())
            {
                foreach (var connection in source.Outputs[output].Connections)
                {
                    var connectedObject = HQObjectManager.FindObjectByKey(connection.ObjectKey) as IWirableObject;
                    if (connectedObject != null)
                    {
                        connectedObjects.Add(new Tuple<IWirableObject, int>(connectedObject, connection.ConnectorID));
                    }
                }
            }

            return connectedObjects;
        }

        /// <summary>
        /// Turns connections into far-end docks: a pass-through object is asked for the docks
        /// beyond it, while an ordinary object contributes its Inputs or Outputs entry at
        /// ConnectorID, chosen by the connection's Direction. IDs outside that list are skipped
        /// rather than thrown on.
        /// </summary>
        private static List<IWireDock> FindConnectedConnectors(List<IConnection> connections)
        {
            var connectedConnectors = new List<IWireDock>();

            foreach (var connection in connections)
            {
                var connectedObject = HQObjectManager.FindObjectByKey(connection.ObjectKey) as IWirableObject;
                if (connectedObject != null)
                {
                    var connectedPassThroughObject = connectedObject as IPassThroughObject;
                    if (connectedPassThroughObject != null)
                    {
                        // The flag is true when the far connector is an output.
                        connectedConnectors.AddRange(
                            connectedPassThroughObject.FindDocksConnectedToBuddyObject(connection.ConnectorID,
                                connection.Direction == ConnectorDirection.Out));
                    }
                    else if (connection.Direction == ConnectorDirection.In)
                    {
                        if (connection.ConnectorID >= 0 && connection.ConnectorID < connectedObject.Inputs.Count)
                        {
                            connectedConnectors.Add(connectedObject.Inputs[connection.ConnectorID]);
                        }
                    }
                    else if (connection.Direction == ConnectorDirection.Out)
                    {
                        if (connection.ConnectorID >= 0 && connection.ConnectorID < connectedObject.Outputs.Count)
                        {
                            connectedConnectors.Add(connectedObject.Outputs[connection.ConnectorID]);
                        }
                    }
                }
            }

            return connectedConnectors;
        }

        public static IList<IConnector> GetConnectedPorts(this IConnector source, bool getInputs = true, bool passThroughObjects = false)
        {
            // Unlike GetConnectedObjects, the direction is not inverted here: getInputs keeps
            // connections that land on other objects' inputs.
            var direction = getInputs ? ConnectorDirection.In : ConnectorDirection.Out;

            if (passThroughObjects)
            {
                var passThroughObject = source.Parent as IPassThroughObject;
                var receiverObject = source.Parent as IReceiverObject;
                var transmitterObject = source.Parent as ITransmitterObject;
                // A receiver asked where its output leads, or a transmitter asked what feeds its
                // input, skips wire-following and returns the docks reported for its buddy object
                // at this connector's index.
                if (receiverObject != null && getInputs == false && source.Direction == ConnectorDirection.Out ||
                    transmitterObject != null && getInputs && source.Direction == ConnectorDirection.In)
                {
                    return passThroughObject.FindDocksConnectedToBuddyObject(source.ConnectorIndex, getInputs).OfType<IConnector>().ToList();
                }
            }

            var parentDevice = source.Parent.ParentVirtualDevice;
            var connections = source.Connections.Where(c => c.Direction == direction).ToList();

            // Connections are resolved only when the parent object sits in a virtual device that
            // has a wirable-object list; otherwise the result is empty.
            if (parentDevice != null && parentDevice.WirableObjects != null)
            {
                return FindConnectedConnectors(connections).OfType<IConnector>().ToList();
            }

            return new List<IConnector>();
        }

        #region helpers

        /// <summary>
        /// True for the fixed input and output card types listed below; false for a null object.
        /// </summary>
        public static bool IsDefaultIOCard(this IProcessingObject po)
        {
            return po.IsDefaultOutputCard() || po.IsDefaultInputCard();
        }

        public static bool IsDefaultInputCard(this IProcessingObject po)
        {
            return po.IsKnownType(KnownProcessingObjectTypes.AnalogInput) || po.IsKnownType(KnownProcessingObjectTypes.DigitalInput) ||
                po.IsKnownType(KnownProcessingObjectTypes.AECInput) || po.IsKnownType(KnownProcessingObjectTypes.TelephoneInput) || 
                po.IsKnownType(KnownProcessingObjectTypes.VoipCard);
        }

        public static bool IsDefaultOutputCard(this IProcessingObject po)
        {
            return po.IsKnownType(KnownProcessingObjectTypes.AnalogOutput) || po.IsKnownType(KnownProcessingObjectTypes.DigitalOutput);
        }

        /// <summary>
        /// A null object or a null PoType yields false instead of throwing.
        /// </summary>
        public static bool IsKnownType(this IProcessingObject po, KnownProcessingObjectTypes type)
        {
            return po != null && po.PoType != null && po.PoType.ID == (uint)type;
        }

        public static uint GetStartingAddressExt(this IProcessingObjectType type)
        {
            return GetStartingAddress(type.ID);
        }

        public static uint GetMaximumAddressExt(this IProcessingObjectType type)
        {
            return GetMaximumAddress(type.ID);
        }

        /// <summary>
        /// Worked cases: AnalogInput gives 1, AECInput 17, TelephoneInput 21, a pass-through paired
        /// or VIP device 65536, and any other ID 256.
        /// </summary>
        public static uint GetStartingAddress(uint classID)
        {
            // start at 1 if context free
            if (classID == (uint)KnownProcessingObjectTypes.AnalogInput || classID == (uint)KnownProcessingObjectTypes.AnalogOutput || classID == (uint)KnownProcessingObjectTypes.DigitalInput ||
                classID == (uint)KnownProcessingObjectTypes.DigitalOutput || classID == (uint)KnownProcessingObjectTypes.VoIP || classID == (uint)KnownProcessingObjectTypes.PassThroughTransmitter)
            {
                return 1;
            }

            if (classID == (uint)KnownProcessingObjectTypes.AECInput)
            {
                return 17;
            }

            if (classID == (uint)KnownProcessingObjectTypes.TelephoneInput)
            {
                return 21;
            }

            if (classID == (uint)KnownProcessingObjectTypes.PassThroughPairedDevice || classID == (uint)KnownProcessingObjectTypes.PassThroughVipDevice)
            {
                // 65536 is one past MAXIMUM_CONFIG_ADDRESS, so these devices never share addresses
                // with the configuration range.
                return NON_CONFLICT_STARTING_ADDRESS;
            }

            return NON_DEFAULT_CARD_STARTING_ADDRESS;
        }

        /// <summary>
        /// Pairs with GetStartingAddress: pass-through device types run from 65536 to 16777215,
        /// while an unlisted type runs from 256 to 65535.
        /// </summary>
        public static uint GetMaximumAddress(uint classID)
        {
            if (classID == (uint)KnownProcessingObjectTypes.PassThroughPairedDevice || classID == (uint)KnownProcessingObjectTypes.PassThroughVipDevice)
            {
                return MAXIMUM_OBJECT_ADDRESS;
            }

            // maximum config address is used for most processors and included mult-object drivers.
            return MAXIMUM_CONFIG_ADDRESS;
        }

        #endregion
    }
}
