/*
 * Holds a named list of measurement channels for one group type, with magnitude and phase
 * smoothing selections that both start at oneDivThird. Adding, removing, clearing and finding
 * channels all work on the one list, keyed by each channel's DisplayName, and report success as a
 * bool rather than throwing. Dispose disposes every held channel and leaves an empty list, so the
 * group can still be used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
    public class MeasurementGroup : IMeasurementGroup, IDisposable
    {
        #region fields

        private string _name;
        private List<IMeasurementParam> _channels;
        private SAPI_GROUP_TYPE _groupType;
        private SAPI_SMOOTH _selectedPhaseSmooth;
        private SAPI_SMOOTH _selectedMagSmooth;

        #endregion

        #region Constractors

        public MeasurementGroup(string groupName)
        {
            _name = groupName;
            _channels = new List<IMeasurementParam>();
            SelectedMagSmooth = SAPI_SMOOTH.oneDivThird;
            SelectedPhaseSmooth = SAPI_SMOOTH.oneDivThird;
        }

        #endregion

        #region IDisposed

        public void Dispose()
        {
            foreach (IMeasurementParam item in _channels)
            {
                item.Dispose();
            }
            _channels = new List<IMeasurementParam>();
        }

        #endregion

        #region IMeasurementGroup

        public SAPI_GROUP_TYPE GroupType
        {
            get { return _groupType; }
            set { _groupType = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public IEnumerable<IMeasurementParam> Channels
        {
            get { return _channels; }
        }

        public SAPI_SMOOTH SelectedMagSmooth
        {
            get { return _selectedMagSmooth; }
            set { _selectedMagSmooth = value; }
        }

        public SAPI_SMOOTH SelectedPhaseSmooth
        {
            get { return _selectedPhaseSmooth; }
            set { _selectedPhaseSmooth = value; }
        }

        /// <summary>
        /// Rejects null channels, blank names and duplicates. The duplicate test is an exact,
        /// case-sensitive DisplayName match, so "Mic 1" and "mic 1" can both be added.
        /// </summary>
        public bool AddChannel(IMeasurementParam newChannel)
        {
            if (newChannel != null
                && !string.IsNullOrWhiteSpace(newChannel.DisplayName)
                && !_channels.Any(d => d.DisplayName.Equals(newChannel.DisplayName)))
            {
                // The group name and type are copied onto the channel when it is added. Changing
                // the group's Name or GroupType later leaves channels already added unchanged.
                newChannel.GroupName = Name;
                newChannel.GroupType = GroupType;
                _channels.Add(newChannel);
                return true;
            }
            return false;
        }

        public bool RemoveChannelByName(string name)
        {
            IMeasurementParam toBeRemovedParam = FindChannelByName(name);
            if (toBeRemovedParam == null)
            {
                return false;
            }
            return RemoveChannel(toBeRemovedParam);
        }

        /// <summary>
        /// Removes by reference from the list without disposing the channel, so the caller keeps
        /// ownership of the removed object.
        /// </summary>
        public bool RemoveChannel(IMeasurementParam channelToBeRemoved)
        {
            if (channelToBeRemoved != null && _channels.Contains(channelToBeRemoved))
            {
                _channels.Remove(channelToBeRemoved);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when there was nothing to clear, so true means at least one channel was
        /// removed.
        /// </summary>
        public bool ClearAllChannels()
        {
            if (_channels != null && _channels.Count > 0)
            {
                _channels.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the query is trimmed. " Mic 1 " finds a channel named "Mic 1", but a channel stored
        /// with surrounding spaces is not matched by its trimmed name.
        /// </summary>
        public IMeasurementParam FindChannelByName(string name)
        {
            name = name.Trim();
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            IMeasurementParam channel = _channels.FirstOrDefault(d => d.DisplayName == name);
            return channel;
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
