using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    /// <summary>
    /// Helpers for the AVB streams of the venue's devices.
    ///
    /// A stream ID with type is the stream's EUI-64, eight hex pairs joined by ':', optionally led by
    /// its identification style (an AvbStreamMode name, in any case) and ':', e.g.
    /// "Direct:00:1C:AB:12:34:56:00:01"; without the style the mode is Unknown. A talker's
    /// configuration string is "stream= {ID with type}@{slot},{slot}… inputs={input},{input}…".
    /// </summary>
    public static class EthernetAVUtilities
    {
        private const string STREAM_TAG = "stream=";
        private const string INPUTS_TAG = " inputs=";
        private const char SLOT_MAP_TAG = '@';

        #region Stream ID decoding

        /// <summary>
        /// The raw 64-bit stream ID; 0 for an empty or malformed ID, which means "no stream".
        /// </summary>
        public static ulong DecodeStreamIDFromString(string streamIDWithType)
        {
            ulong streamID;
            AvbStreamMode mode;
            return TryParseStreamIDWithType(streamIDWithType, out streamID, out mode) ? streamID : 0;
        }

        /// <summary>
        /// True when the text is a stream ID with type: eight hex pairs, led by a known style if any.
        /// </summary>
        public static bool ValidateStreamIDMode(string streamIDWithType)
        {
            ulong streamID;
            AvbStreamMode mode;
            return TryParseStreamIDWithType(streamIDWithType, out streamID, out mode);
        }

        /// <summary>
        /// The stream ID with type of a configuration string. Throws FormatException when the
        /// string has no "stream=".
        /// </summary>
        public static string DecodeStreamIDWithTypeFromString(string configuration)
        {
            int start = configuration.IndexOf(STREAM_TAG, StringComparison.Ordinal);
            if (start < 0)
            {
                throw new FormatException("No stream in \"" + configuration + "\"");
            }
            string rest = configuration.Substring(start + STREAM_TAG.Length);
            int end = rest.IndexOf(SLOT_MAP_TAG);
            if (end < 0)
            {
                end = rest.IndexOf(INPUTS_TAG, StringComparison.Ordinal);
            }
            return (end < 0 ? rest : rest.Substring(0, end)).Trim();
        }

        /// <summary>
        /// The identification style of a configuration string's stream ID; Unknown when it names
        /// none. Throws FormatException for a malformed stream ID.
        /// </summary>
        public static AvbStreamMode DecodeStreamIdentificationStyle(string configuration)
        {
            string streamIDWithType = DecodeStreamIDWithTypeFromString(configuration);
            ulong streamID;
            AvbStreamMode mode;
            if (!TryParseStreamIDWithType(streamIDWithType, out streamID, out mode))
            {
                throw new FormatException("Bad stream ID \"" + streamIDWithType + "\"");
            }
            return mode;
        }

        /// <summary>
        /// The slots between '@' and " inputs="; none when there is no '@'. Throws FormatException
        /// for a slot that is not a number.
        /// </summary>
        public static ushort[] DecodeSlotMapFromString(string configuration)
        {
            int start = configuration.IndexOf(SLOT_MAP_TAG);
            if (start < 0)
            {
                return new ushort[] { };
            }
            string slots = configuration.Substring(start + 1);
            int end = slots.IndexOf(INPUTS_TAG, StringComparison.Ordinal);
            if (end >= 0)
            {
                slots = slots.Substring(0, end);
            }
            return slots.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => ushort.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// The inputs after " inputs="; none when it is missing.
        /// </summary>
        public static string[] DecodeInputMapString(string configuration)
        {
            int start = configuration.IndexOf(INPUTS_TAG, StringComparison.Ordinal);
            if (start < 0)
            {
                return new string[] { };
            }
            return configuration.Substring(start + INPUTS_TAG.Length).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool TryParseStreamIDWithType(string text, out ulong streamID, out AvbStreamMode mode)
        {
            streamID = 0;
            mode = AvbStreamMode.Unknown;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            List<string> parts = text.Trim().Split(':').ToList();
            if (parts.Count == 9)
            {
                if (!parts[0].All(char.IsLetter) || !Enum.TryParse(parts[0], true, out mode))
                {
                    return false;
                }
                parts.RemoveAt(0);
            }
            if (parts.Count != 8)
            {
                return false;
            }
            foreach (string part in parts)
            {
                byte value;
                if (part.Length != 2 || !byte.TryParse(part, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    mode = AvbStreamMode.Unknown;
                    streamID = 0;
                    return false;
                }
                streamID = (streamID << 8) | value;
            }
            return true;
        }

        #endregion Stream ID decoding

        /// <summary>
        /// The prefix form of a MAC address, e.g. "00:1C:AB:12:34:56".
        /// </summary>
        public static string ConvertMacAddressInBytesToString(byte[] macAddress)
        {
            return MacAddress.FormatMacAddress(macAddress, ':');
        }

        #region Talkers and listeners

        /// <summary>
        /// The configured talker streams of the HiQnet devices (of the given AVB interfaces, or of
        /// every device when none are given), by stream ID with type; the first talker of an ID is
        /// kept.
        /// </summary>
        public static Dictionary<string, IHiQNetAVBTalkerStream> GetAllConfiguredHiQNetTalkers(IEnumerable<IEthernetAVB> avbNodes = null)
        {
            var talkers = new Dictionary<string, IHiQNetAVBTalkerStream>();
            foreach (IEthernetAVB avb in avbNodes ?? NodeCollectionManager.Instance.AvbNodeList)
            {
                foreach (IHiQNetAVBTalkerStream talker in avb.TalkerStreams.OfType<IHiQNetAVBTalkerStream>())
                {
                    if (talker.IsConfigured && !talkers.ContainsKey(talker.StreamIDWithType))
                    {
                        talkers.Add(talker.StreamIDWithType, talker);
                    }
                }
            }
            return talkers;
        }

        /// <summary>
        /// True when a talker stream other than excludedTalker, of a HiQnet device or a third-party
        /// one, already has the stream ID (its style aside). A malformed ID is never taken.
        /// </summary>
        public static bool CheckIfStreamIDIsAlreadyTaken(string streamIDWithType, IAVBTalkerStream excludedTalker = null)
        {
            ulong streamID = DecodeStreamIDFromString(streamIDWithType);
            return streamID != 0 && AllTalkers().Any(t => t != excludedTalker && DecodeStreamIDFromString(t.StreamIDWithType) == streamID);
        }

        /// <summary>
        /// Has every configured listener stream (of the given AVB interfaces, or of every device)
        /// follow the talker of its stream ID among talkerStreams, or among all talkers when
        /// talkerStreams is null. Listeners that carry the media clock are left alone.
        /// </summary>
        public static void UpdateListenerDevices(IEnumerable<IAVBTalkerStream> talkerStreams, IEnumerable<IEthernetAVB> avbNodes = null)
        {
            List<IAVBTalkerStream> talkers = (talkerStreams ?? AllTalkers()).ToList();
            foreach (IEthernetAVB avb in avbNodes ?? NodeCollectionManager.Instance.AvbNodeList)
            {
                if (avb is ICrownEthernetAVB)
                {
                    continue;
                }
                foreach (IAVBListenerStream listener in avb.ConfiguredListenerStreams)
                {
                    IAVBTalkerStream talker = talkers.FirstOrDefault(t => t.StreamIDWithType == listener.StreamIDWithType);
                    if (talker != null)
                    {
                        listener.ResubscribeToTalkerPropertyChange(talker);
                    }
                }
            }
        }

        /// <summary>
        /// Has the configured listener streams of the devices in the talker's listener map (those of
        /// the given AVB interfaces only, when given) follow the talker.
        /// </summary>
        public static void UpdateMappedListenerStreams(IAVBTalkerStream talkerStream, IEnumerable<IEthernetAVB> avbNodes = null)
        {
            var talker = talkerStream as AVBTalkerStreamBase;
            if (talker == null)
            {
                return;
            }
            foreach (IVenueElementKey listenerNodeKey in talker.ListenerNodeKeyObjectKeyMap.Keys.ToList())
            {
                var listenerNode = NodeCollectionManager.Instance.GetNodeByKey(listenerNodeKey) as Node;
                if (listenerNode == null || listenerNode.EthernetAVB == null || (avbNodes != null && !avbNodes.Contains(listenerNode.EthernetAVB)))
                {
                    continue;
                }
                foreach (IAVBListenerStream listener in listenerNode.EthernetAVB.ConfiguredListenerStreams.Where(l => l.StreamIDWithType == talker.StreamIDWithType))
                {
                    listener.ResubscribeToTalkerPropertyChange(talker);
                }
            }
        }

        /// <summary>
        /// Unmaps, on every listener stream of the stream ID, the slots of the channels a talker
        /// dropped. Nothing is done without dropped channels.
        /// </summary>
        public static void ClearRouteForRemovedSignals(string streamIDWithType, List<int> removedChannelIndices)
        {
            if (string.IsNullOrEmpty(streamIDWithType) || removedChannelIndices == null || removedChannelIndices.Count == 0)
            {
                return;
            }
            foreach (IEthernetAVB avb in NodeCollectionManager.Instance.AvbNodeList)
            {
                foreach (IAVBListenerStream listener in avb.ListenerStreams.Where(l => l.StreamIDWithType == streamIDWithType))
                {
                    removedChannelIndices.ForEach(listener.ClearRoute);
                }
            }
        }

        /// <summary>
        /// The media-clock AVB interfaces, other than the talker's own, with a listener stream of the
        /// stream ID that is not in Auto mode.
        /// </summary>
        public static List<ICrownEthernetAVB> GetCrownAVBManualModeListeners(string streamIDWithType, IVenueElementKey talkerNodeKey)
        {
            return NodeCollectionManager.Instance.AvbNodeList.OfType<ICrownEthernetAVB>()
                .Where(avb => !Equals(avb.NodeKey, talkerNodeKey) &&
                              avb.ListenerStreams.Any(l => l.StreamIDWithType == streamIDWithType && l.StreamMode != AvbStreamMode.Auto))
                .ToList();
        }

        /// <summary>
        /// The AVB input object of the key on the node's audio surface; null when there is none.
        /// </summary>
        public static IAVBInput GetAvbInputPO(Node listenerNode, IVenueElementKey poKey)
        {
            var wirableNode = listenerNode as IWirableNode;
            IWirableVirtualDevice audio = wirableNode == null ? null : wirableNode.GetVirtualDevice(WireSurfaceType.Audio);
            return audio == null ? null : audio.WirableObjects.OfType<IAVBInput>().FirstOrDefault(o => Equals(o.Key, poKey));
        }

        private static IEnumerable<IAVBTalkerStream> AllTalkers()
        {
            return GetAllConfiguredHiQNetTalkers().Values.Cast<IAVBTalkerStream>()
                .Concat(NonHiQNetAVBTalkerStreamManager.Instance.NonHiQNetTalkerStreams);
        }

        #endregion Talkers and listeners

        #region Devices

        /// <summary>
        /// True for the AVB BLU link devices and for every product whose device information says
        /// it has AVB.
        /// </summary>
        public static bool IsAVBCompatibleDevice(ushort classID)
        {
            if (RALRAREXNodeIDHelpers.IsAVBCompatible(classID))
            {
                return true;
            }
            ProductInfoCollection products = NodeCollectionManager.Instance == null ? null : NodeCollectionManager.Instance.Products;
            IProductInfo product = products == null ? null : products.GetProdInfoFromClassName(products.GetClassNameFromClassID(classID));
            return product != null && product.HasAvb;
        }

        /// <summary>
        /// Opens the venue options on the audio page the first time an AVB device goes into the
        /// venue; later drops show nothing.
        /// </summary>
        public static void ShowAVBVenueOptions()
        {
            var options = IoC.Get<global::Venue.IAudioVenueOptions>();
            if (options.AVBVenueOptionsShownOnFirstDrop)
            {
                return;
            }
            options.AVBVenueOptionsShownOnFirstDrop = true;
            IoC.Get<IApplicationMenuViewModel>().ShowVenuePrefsWizard(VenueOptionsPage.AudioOptions);
        }

        #endregion Devices
    }
}
