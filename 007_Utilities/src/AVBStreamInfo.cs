/*
 * Holds one AVB stream's description: its channel list, declared channel count, mode, name, typed
 * stream ID, device name and an opaque talker object. A stream can be flagged as third-party
 * (IsTPS) only at construction. That flag makes a blank device name read as "Third-party". The
 * copy constructor builds an independent snapshot: channels are rebuilt as new ChannelInfo
 * objects, while the talker object is shared by reference.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    using Foundation;

    public class AVBStreamInfo : IAVBStreamInfo
    {
        #region Fields

        List<ChannelInfo> _channels;
        ushort _numberOfChannels;
        AvbStreamMode _streamMode;
        string _streamName = string.Empty;
        string _streamIDWithType = string.Empty;
        object _talkerStream;
        string _deviceName = string.Empty;
        bool _isTPS;

        #endregion

        /// <summary>
        /// A third-party stream starts with the "Third-party" device name; any other stream starts
        /// with an empty name and an empty channel list.
        /// </summary>
        public AVBStreamInfo(bool isTPS = false)
        {
            _channels = new List<ChannelInfo>();
            this.IsTPS = isTPS;
            if (this.IsTPS)
            {
                this.DeviceName = "Third-party";
            }
        }

        /// <summary>
        /// Copies the source field by field, and a null source throws. IsTPS is set before the name
        /// so the setter's blank-name rule sees the right flag. A whitespace-only source name skips
        /// the setter, so the copy keeps the empty default.
        /// </summary>
        public AVBStreamInfo(IAVBStreamInfo streamInfo)
        {
            this.NumberOfChannels = streamInfo.NumberOfChannels;
            this.StreamMode = streamInfo.StreamMode;
            this.StreamName = streamInfo.StreamName;
            this.StreamIDWithType = streamInfo.StreamIDWithType;
            this.Channels = this.CloneChannels(streamInfo);
            this.IsTPS = streamInfo.IsTPS;
            if (!string.IsNullOrWhiteSpace(streamInfo.DeviceName))
                  this.DeviceName = streamInfo.DeviceName;
            if (streamInfo.TalkerStream != null)
                  this.TalkerStream = streamInfo.TalkerStream;
        }

        public List<ChannelInfo> Channels
        {
            get { return _channels; }
            set { _channels = value; }
        }
        public ushort NumberOfChannels
        {
            get { return _numberOfChannels; }
            set { _numberOfChannels = value; }
        }
        public AvbStreamMode StreamMode
        {
            get { return _streamMode; }
            set { _streamMode = value; }
        }
        public string StreamName
        {
            get { return _streamName; }
            set { _streamName = value; }
        }
        public string StreamIDWithType
        {
            get { return _streamIDWithType; }
            set { _streamIDWithType = value; }
        }
        /// <summary>
        /// This property is strictly for GUI purposes for the listing view to read only (to avoid throw)
        /// </summary>
        public object TalkerStream
        {
            get { return _talkerStream; }
            set { _talkerStream = value; }
        }
        /// <summary>
        /// This property is strictly for GUI purposes for the listing view to read only (to avoid throw)
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            // Trims the value, so a null value throws. Example: "  Amp 1 " is stored as "Amp 1",
            // while "   " becomes empty, or "Third-party" when IsTPS is true.
            set
            {
                var trimmedValue = value.Trim();
                if (trimmedValue.Equals(string.Empty))
                {
                    _deviceName = trimmedValue;
                    if (this.IsTPS)
                        _deviceName = "Third-party";
                }
                else
                    _deviceName = trimmedValue;
            }
        }

        public bool IsTPS
        {
            get
            {
                return _isTPS;
            }
            private set
            {
                _isTPS = value;
            }
        }
        
        /// <summary>
        /// Builds a new ChannelInfo from each source channel's Name and ChannelIndex, so edits to
        /// the copy's channels do not reach the source's channels.
        /// </summary>
        private List<ChannelInfo> CloneChannels(IAVBStreamInfo streamInfo)
        {
            var channels = new List<ChannelInfo>();
            foreach (var ch in streamInfo.Channels)
            {
                var newCh = new ChannelInfo(ch.Name, ch.ChannelIndex);
                channels.Add(newCh);
            }
            return channels;
        }
    }
}
