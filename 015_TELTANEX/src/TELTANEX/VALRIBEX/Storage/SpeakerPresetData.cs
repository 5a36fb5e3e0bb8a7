/*
 * Holds one band's preset choice for one amplifier model: the file path, its model, the channel
 * and the state-variable values taken from the file, each setter raising a change notification.
 */
using System;
using System.Collections.Generic;

using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class SpeakerPresetData : NotificationBase, ISpeakerPresetData
    {
        private string _file = string.Empty;
        private string _presetModel = string.Empty;
        private int _channel = 1;
        /// <summary>
        /// The list is exposed by reference and filled in place, as GetPresetSVs and FromXml do.
        /// </summary>
        private readonly List<IPresetSVData> _svData = new List<IPresetSVData>();

        public string File
        {
            get
            {
                return _file;
            }
            set
            {
                _file = value;
                this.OnPropertyChanged(o => o.File);
            }
        }

        public string PresetModel
        {
            get { return _presetModel; }
            set
            {
                // Only the two model constants or an empty value are stored, and any other value
                // is ignored without error. Setting the current value raises no notification, and
                // a null value throws at value.Equals.
                if (value.Equals(GenericSpeakerBand.ITECH_FOUR_CHANNEL_MODEL_NAME) ||
                    value.Equals(GenericSpeakerBand.ITECH_HD_MODEL_NAME) ||
                    String.IsNullOrEmpty(value))
                {
                    if (!value.Equals(_presetModel))
                    {
                        _presetModel = value;
                        this.OnPropertyChanged(o => o.PresetModel);
                    }
                }
            }
        }

        public int Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
                this.OnPropertyChanged(o => o.Channel);
            }
        }

        public List<IPresetSVData> SVData
        {
            get { return _svData; }
        }

    }
}
