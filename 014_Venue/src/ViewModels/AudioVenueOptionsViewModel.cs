/*
 * Edits AVB stream settings for a venue through a dialog page. The constructor clones the given
 * audio venue options, and every setter writes only to that clone until SaveVenuePreferences
 * copies it back onto the original with Declone. The constructor also takes a snapshot of the
 * online discovered nodes as a map from display label to MAC address string, and this map backs
 * the device drop-down. Changing the prefix scheme resets the prefix and the device selection, and
 * for the Random scheme it then generates a prefix. Every prefix change, whether typed, taken from
 * a device or generated, passes through UpdatePrefix, which validates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.AVB;
using Utilities;

namespace Venue.ViewModels
{
    /// <summary>
    ///     View model class for audio venue options dialog.
    /// </summary>
    public class AudioVenueOptionsViewModel : ViewAware, IVenueOptionsPage, IAudioVenueOptionsViewModel, IVenuePreferences
    {
        #region private member variables

        /// <summary>
        /// Matches six pairs of uppercase hex digits, each of the first five optionally followed by
        /// ':' or '-'. So "00:1B:21:3A:4F:5C", "00-1B-21-3A-4F-5C", "001B213A4F5C" and mixed
        /// separators all match.
        /// </summary>
        private const string MAC_ADDRESS_REGEX = "^([0-9A-F]{2}[:-]?){5}([0-9A-F]{2})$";

        /// <summary>
        /// Used only as the target of Declone on save, so edits made before SaveVenuePreferences
        /// leave it unchanged.
        /// </summary>
        private readonly IAudioVenueOptions _audioVenueOptionsOriginal;
        private readonly IAudioVenueOptions _audioVenueOptionsClone;
        /// <summary>
        /// Keys are "NodeAddress - Name" labels and values are MAC strings. It is filled once in
        /// the constructor, then cleared and set to null by Dispose.
        /// </summary>
        private Dictionary<string, string> _discoveredNodeMACAddressMap;

        private string _selectedDiscoveredDevice;

        #endregion
        #region constructor

        /// <summary>
        ///     public constructor
        /// </summary>
        /// <param name="audioVenueOptions">
        ///     The venue options structure for which this dialog manages preferences for.
        ///     Expects a non null value.
        /// </param>
        public AudioVenueOptionsViewModel(IAudioVenueOptions audioVenueOptions)
        {
            GuardClause.Confirm("AudioVenueOptionsViewModel", audioVenueOptions);

            _audioVenueOptionsOriginal = audioVenueOptions;

            _audioVenueOptionsClone = _audioVenueOptionsOriginal.Clone() as IAudioVenueOptions;

            var onlineAvbNodes = TELTANEX.VALRIBEX.Storage.NodeCollectionManager.Instance.DiscoveryManager.OnlineNodeList;

            _discoveredNodeMACAddressMap = new Dictionary<string, string>();
            // Only nodes with a nonzero ClassID are listed; Add throws if two nodes produce the
            // same label.
            foreach (var node in onlineAvbNodes)
            {
                if (node.ClassID != 0)
                {
                    _discoveredNodeMACAddressMap.Add(
                        string.Format("{0} - {1}", node.NodeAddress, node.Name),
                        EthernetAVUtilities.ConvertMacAddressInBytesToString((node.NetInfo as ITCPNetInfo).MacAddr));
                }
            }

            // Select the device in the drop down menu whose MAC address matches the current prefix.
            var matchedKey =
                _discoveredNodeMACAddressMap.Keys.FirstOrDefault(
                    x => (_discoveredNodeMACAddressMap[x] == _audioVenueOptionsClone.Prefix));

            // FirstOrDefault gives null when no device's MAC equals the stored prefix, and then
            // nothing is selected. On a match, the setter assigns that same MAC back to Prefix, so
            // UpdatePrefix sees no change and keeps the stored prefix.
            if (!string.IsNullOrWhiteSpace(matchedKey))
            {
                SelectedDiscoveredDevice = matchedKey;
            }
        }

        #endregion
        #region interface implementation: VenuePreferences

        /// <summary>
        ///     Save the audio venue options so that changes are applied
        /// </summary>
        public void SaveVenuePreferences()
        {
            // Copies the clone's values into the original; until this runs, nothing done in the
            // dialog reaches the caller's options object.
            _audioVenueOptionsOriginal.Declone(_audioVenueOptionsClone);
        }
        #endregion
        #region property

        /// <summary>
        ///     Provide Routing Mechanism options
        /// </summary>
        public AvbStreamMode AVBRoutingMechanism
        {
            get { return _audioVenueOptionsClone.AVBRoutingMechanism; }

            set
            {
                if (_audioVenueOptionsClone.AVBRoutingMechanism != value)
                {
                    _audioVenueOptionsClone.AVBRoutingMechanism = value;
                    NotifyOfPropertyChange(() => AVBRoutingMechanism);
                }
            }
        }

        public bool CanChangeStreamMode
        {
            // Constant true, so this view model never disables stream mode changes.
            get { return true; }
        }

        public StreamIDPrefixScheme SelectedPrefixScheme
        {
            get { return _audioVenueOptionsClone.SelectedPrefixScheme; }
            set
            {
                if (_audioVenueOptionsClone.SelectedPrefixScheme != value)
                {
                    _audioVenueOptionsClone.SelectedPrefixScheme = value;
                    NotifyOfPropertyChange(() => SelectedPrefixScheme);
                    // Both Can* properties are computed from the scheme, so their bindings must be
                    // refreshed along with it.
                    NotifyOfPropertyChange(() => CanShowDiscoveredDevices);
                    NotifyOfPropertyChange(() => CanAllowPrefixModification);

                    // The order matters. The prefix is reset, then clearing the device selection
                    // resets it again through UseDeviceMACAddressForPrefix, and only after that
                    // does the Random scheme overwrite it. For UseDevice and Manual, the reset
                    // value stays until the user picks a device or types a prefix.
                    SetPrefixToDefault();
                    SelectedDiscoveredDevice = null;

                    if (_audioVenueOptionsClone.SelectedPrefixScheme == StreamIDPrefixScheme.Random)
                    {
                        UseRandomPrefix();
                    }

                }
            }
        }

        public bool CanAllowPrefixModification
        {
            get { return _audioVenueOptionsClone.SelectedPrefixScheme == StreamIDPrefixScheme.Manual; }
        }

        public string Prefix
        {
            get { return _audioVenueOptionsClone.Prefix; }
            set
            {
                UpdatePrefix(value);
            }
        }

        public void UpdatePrefix(string value)
        {
            if (_audioVenueOptionsClone.Prefix != value)
            {
                // Uppercasing lets lowercase hex pass the uppercase-only pattern.
                var prefix = value.ToUpperInvariant();
                if (Regex.IsMatch(prefix, MAC_ADDRESS_REGEX))
                {
                    // Example: "00-1b-21-3a-4f-5c" becomes "001B213A4F5C", and the pairs "00",
                    // "1B", "21", "3A", "4F", "5C" are each converted by General.ToInt32 into one
                    // of the six bytes.
                    prefix = prefix.Replace(":", string.Empty).Replace("-", string.Empty);
                    byte[] macAddress = new byte[6];
                    for (int i = 0; i < macAddress.Length; i++)
                    {
                        string byteString = prefix.Substring(i * 2, 2);
                        int value8bit = General.ToInt32(byteString, true, true);
                        macAddress[i] = (byte)value8bit;
                    }
                    // Ensure the prefix stays below 80:00:00:00:00:00
                    if ((macAddress[0] & 0x80) == 0)
                    {
                        _audioVenueOptionsClone.Prefix = EthernetAVUtilities.ConvertMacAddressInBytesToString(macAddress);
                        NotifyOfPropertyChange(() => Prefix);
                        return;
                    }
                }

                // Reached when the text fails the pattern or its first byte has bit 0x80 set, e.g.
                // "80:00:00:00:00:00". The stored prefix is left unchanged and no change is
                // notified.
                var alert = new Dialog<Answer>(DialogType.NOTIFICATION, TeltaNexStrings.APP_NAME
                    , "Please enter a valid 12 digit hexadecimal number less than 7F:FF:FF:FF:FF:FF", Answer.Ok);
            }
        }

        public bool CanShowDiscoveredDevices
        {
            get
            {
                // Enables the discovered-device list only for the UseDevice scheme.
                return _audioVenueOptionsClone.SelectedPrefixScheme == StreamIDPrefixScheme.UseDevice;
            }
        }

        public Dictionary<string, string> DiscoveredDevicesMap
        {
            get { return _discoveredNodeMACAddressMap; }
        }

        public string SelectedDiscoveredDevice
        {
            get
            {
                return _selectedDiscoveredDevice;
            }
            set
            {
                // There is no equality check, so every assignment, even of the same value,
                // notifies and recomputes the prefix.
                _selectedDiscoveredDevice = value;
                NotifyOfPropertyChange(() => SelectedDiscoveredDevice);
                UseDeviceMACAddressForPrefix();
            }
        }
        #endregion
        #region private support methods

        private void UseDeviceMACAddressForPrefix()
        {
            // A null or blank selection, as set on a scheme change, resets the prefix. Otherwise
            // the device's MAC goes through Prefix so UpdatePrefix validates it; a label missing
            // from the map makes the indexer throw.
            if (!string.IsNullOrWhiteSpace(_selectedDiscoveredDevice))
            {
                string prefixString = _discoveredNodeMACAddressMap[_selectedDiscoveredDevice];
                Prefix = prefixString;
            }
            else
            {
                SetPrefixToDefault();
            }
        }

        private void UseRandomPrefix()
        {
            var macAddress = new byte[6];
            Random rand = new Random();
            rand.NextBytes(macAddress);
            // Ensure the prefix stays below 80:00:00:00:00:00
            macAddress[0] = (byte)(macAddress[0] & 0x7f);
            Prefix = EthernetAVUtilities.ConvertMacAddressInBytesToString(macAddress);
        }

        private void SetPrefixToDefault()
        {
            // A newly allocated array's first byte has bit 0x80 clear, so this value passes the
            // range check in UpdatePrefix.
            var macAddress = new byte[6];
            Prefix = EthernetAVUtilities.ConvertMacAddressInBytesToString(macAddress);
        }

        #endregion
        #region IDisposable interface members

        /// <summary>
        ///     IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            // After this, DiscoveredDevicesMap returns null.
            _discoveredNodeMACAddressMap.Clear();
            _discoveredNodeMACAddressMap = null;
        }
        #endregion
    }
}
