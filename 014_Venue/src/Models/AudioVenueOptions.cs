/*
 * Holds the audio venue's AVB settings: the stream routing mechanism, the stream ID prefix scheme,
 * the prefix string, and a flag for whether the options were already shown on first drop. ToXml
 * writes these as attributes of one element, and FromXml reads them back by the same attribute
 * names. Clone copies the settings into a new instance, and Declone copies them back from another
 * instance through the shared Copy helper.
 */
using System;
using TELTANEX.VALRIBEX.Storage.AVB;
using System.Xml;
using Foundation;
using Utilities;

namespace Venue.Models
{
    public class AudioVenueOptions : IAudioVenueOptions
    {
        /// <summary>
        /// The starting prefix comes from the same six-byte conversion that RevertToDefault uses,
        /// so a new instance and a reverted one hold the same prefix.
        /// </summary>
        string _prefix = EthernetAVUtilities.ConvertMacAddressInBytesToString(new byte[6]);
        private bool _avbOptionsShownOnFirstDrop;
        private const string AUDIO_VENUE_OPTIONS_TAG = "AudioVenueOptions";
        private const string AVB_ROUTING_MECHANISM_TAG = "AVBRoutingMechanism";
        private const string AVB_PREFIX_SCHEME = "AVBPrefixScheme";
        private const string AVB_PREFIX = "AVBPrefix";
        private const string AVB_VENUE_OPTIONS_SHOWN = "AVBOptionsShown";
        private const string DANTE_ROUTING_MECHANISM_TAG = "DanteRoutingMechanism";
        private AvbStreamMode _avbRoutingMechanism;
        private StreamIDPrefixScheme _selectedPrefixScheme;

        public AvbStreamMode AVBRoutingMechanism
        {
            get { return _avbRoutingMechanism; }
            set
            {
                _avbRoutingMechanism = value;
            }
        }

        public StreamIDPrefixScheme SelectedPrefixScheme
        {
            get { return _selectedPrefixScheme; }
            set
            {
                _selectedPrefixScheme = value;
            }
        }

        public string Prefix
        {
            get { return _prefix; }
            set
            {
                _prefix = value;
            }
        }

        public bool AVBVenueOptionsShownOnFirstDrop
        {
            get { return _avbOptionsShownOnFirstDrop; }
            set { _avbOptionsShownOnFirstDrop = value; }
        }

        /// <summary>
        /// Sets the fields directly, so it behaves the same as calling each setter, because the
        /// setters only store the value.
        /// </summary>
        public void RevertToDefault()
        {
            AVBRoutingMechanism = AvbStreamMode.StreamReservation;
            SelectedPrefixScheme = StreamIDPrefixScheme.ProductSpecific;
            _prefix = EthernetAVUtilities.ConvertMacAddressInBytesToString(new byte[6]);
            this._avbOptionsShownOnFirstDrop = false;
        }

        /// <summary>
        /// Writes one self-contained element with four attributes. FromXml looks for this element
        /// name and these attribute names, so renaming any of them breaks loading of files saved
        /// earlier.
        /// </summary>
        public void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement(AUDIO_VENUE_OPTIONS_TAG);
            w.WriteAttributeString(AVB_ROUTING_MECHANISM_TAG, AVBRoutingMechanism.ToString());
            w.WriteAttributeString(AVB_PREFIX_SCHEME, SelectedPrefixScheme.ToString());
            w.WriteAttributeString(AVB_PREFIX, this.Prefix);
            w.WriteAttributeString(AVB_VENUE_OPTIONS_SHOWN, AVBVenueOptionsShownOnFirstDrop.ToString());
            w.WriteEndElement();
        }

        public void FromXml(XmlTextReader r)
        {
            // When the venue file header's loading version is below 15.0, nothing is read and
            // every field keeps its current value.
            if (VenueFileHeader.loadingVersion < 15.0F)
            {
                return;
            }

            // If the reader is not on this element, it moves forward one node and checks again. If
            // that node also has another name, no field changes.
            if (r.Name != AUDIO_VENUE_OPTIONS_TAG)
            {
                r.Read();
            }
            
            if(r.Name == AUDIO_VENUE_OPTIONS_TAG)
            {
                // TryParse writes its out field even when it fails, so a missing or unparsable
                // attribute leaves the enum field at its type's default value rather than its
                // previous value.
                Enum.TryParse(r.GetAttribute(AVB_ROUTING_MECHANISM_TAG), out _avbRoutingMechanism);
                Enum.TryParse(r.GetAttribute(AVB_PREFIX_SCHEME), out _selectedPrefixScheme);
                // GetAttribute returns null for a missing attribute, so the prefix becomes null in
                // that case.
                this._prefix = r.GetAttribute(AVB_PREFIX);
                bool.TryParse(r.GetAttribute(AVB_VENUE_OPTIONS_SHOWN), out _avbOptionsShownOnFirstDrop);
            }
        }

        public object Clone()
        {
            AudioVenueOptions audioVenueOptions = new AudioVenueOptions();
            audioVenueOptions.Copy(this);
            return audioVenueOptions;
        }

        /// <summary>
        /// An object that does not implement IAudioVenueOptions is ignored, and the current
        /// settings stay as they are.
        /// </summary>
        public void Declone(object clonedObject)
        {
            IAudioVenueOptions audioVenueOptions = clonedObject as IAudioVenueOptions;

            if (audioVenueOptions != null)
            {
                Copy(audioVenueOptions);
            }
        }

        /// <summary>
        /// Copies all four settings through the public setters. Clone and Declone both rely on
        /// this, so a new setting must be added here to survive a clone round trip.
        /// </summary>
        private void Copy(IAudioVenueOptions audioVenueOptions)
        {
            this.AVBRoutingMechanism = audioVenueOptions.AVBRoutingMechanism;
            this.SelectedPrefixScheme = audioVenueOptions.SelectedPrefixScheme;
            this.Prefix = audioVenueOptions.Prefix;
            this.AVBVenueOptionsShownOnFirstDrop = audioVenueOptions.AVBVenueOptionsShownOnFirstDrop;
        }
    }
}
