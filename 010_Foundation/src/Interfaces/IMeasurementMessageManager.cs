/*
 * Manager for measurement groups and channels. It connects and disconnects communication, creates,
 * adds, updates and removes groups and channels, and keeps read-only active Spec and Xfer groups.
 * It requests groups, group and channel status and signal generator status, and it handles delay,
 * averaging and trace capture. ConnectAndStartCommunication, the group add, remove and update
 * methods, and the group-level request methods return a bool. The signal generator, delay,
 * averaging and capture methods, and the channel status requests, return nothing.
 */
using System.Collections.Generic;
using System.Windows;

namespace Foundation.Interfaces
{
    public interface IMeasurementMessageManager
    {
        /// <summary>
        /// MsrmtTimeoutInterval is a plain int, and this interface states no unit for it.
        /// </summary>
        int MsrmtTimeoutInterval { get; set; }
        IEnumerable<IMeasurementGroup> MsrmtGroups { get; }
        /// <summary>
        /// ActiveSpecGroup and ActiveXferGroup have no setters here, while UpdateActiveSpecGroup
        /// and UpdateActiveXferGroup take a group name and return a bool.
        /// </summary>
        IMeasurementGroup ActiveSpecGroup { get; }
        IMeasurementGroup ActiveXferGroup { get; }
        SAPI_BAND SpecBand { get; set; }
        SAPI_GROUP_TYPE SelectedMeasurementType { get;}
        SAPI_DATA_TYPE TransferDataInput { get; }
        bool IsLiveMsrmtOff { get; set; }
        SAPI_AVERAGE Averaging { get; }

        /// <summary>
        /// CreateMeasurementGroup and CreateMeasurementParam take only a name and return the
        /// object. AddMeasurementGroup and AddMeasurementChannel are separate methods that take
        /// such objects.
        /// </summary>
        IMeasurementGroup CreateMeasurementGroup(string name);
        IMeasurementParam CreateMeasurementParam(string name);
        bool AddMeasurementGroup(IMeasurementGroup newGroup);
        bool AddMeasurementChannel(string groupName, IMeasurementParam newParam);
        bool RemoveMeasurementChannel(string groupName, IMeasurementParam toBeRemovedParam);
        /// <summary>
        /// SetRunningMeasurementChannel identifies the channel by group name and channel name
        /// strings rather than by an IMeasurementParam.
        /// </summary>
        bool SetRunningMeasurementChannel(string groupName, string channelName, bool isPlaying);
        bool UpdateActiveSpecGroup(string name);
        bool UpdateActiveXferGroup(string name);
        bool UpdateMeasuremntChannel(IMeasurementParam toBeUpdatedParam);
        bool ClealAllGroups();
        bool ConnectAndStartCommunication();
        /// <summary>
        /// Omitting the argument passes false for isExitingMsrmtMode.
        /// </summary>
        void DisconnectSmaart(bool isExitingMsrmtMode = false);
        void RequestMeasurementGroups();
        bool RequestSpecGroup();
        bool RequestXferFunGroup();
        bool RequestAllGroupStatus();
        /// <summary>
        /// Group-level requests address a group by SAPI_GROUP_TYPE and name, whereas the channel
        /// status requests below take the group and channel objects.
        /// </summary>
        bool RequestGroupStatus(SAPI_GROUP_TYPE groupType, string groupName);
        bool RequestActiveGroup(SAPI_GROUP_TYPE groupType);
        bool SetActiveMeasGroup(SAPI_GROUP_TYPE groupType, string groupName);
        void RequestXferChannelStatus(IMeasurementGroup group, IMeasurementParam channel);
        void RequestSpecChannelStatus(IMeasurementGroup group, IMeasurementParam channel);
        void RequestSignalGeneratorStatus();
        void StartSignalGenerator();
        void StopSignalGenerator();
        void ChangeSignalGeneratorLevel(float newValue);
        /// <summary>
        /// FindDelay and SetDelay identify the measurement by a name string, and SetDelay also
        /// takes the delay as a float.
        /// </summary>
        void FindDelay(string measName);
        void SetDelay(string measName, float delayToSet);
        /// <summary>
        /// SendAverageVal targets one named channel in a given group, while SetAverageVal takes
        /// only a group type.
        /// </summary>
        void SendAverageVal(IMeasurementGroup groupInfo, string selectedChannelname, SAPI_AVERAGE newAverage);
        void CaptureTrace(IMeasurementParamViewModel selectedChannel, string traceName);
        bool RemoveGroupChannels(string groupName);
        /// <summary>
        /// C# requires the out group to be assigned before return, and it comes back together with
        /// a bool result.
        /// </summary>
        bool FindGroupByName(string groupName, out IMeasurementGroup group);
        void SetAverageVal(SAPI_GROUP_TYPE groupType, SAPI_AVERAGE newValue);
        void GetSmaartDefualtData();
        void ShowConnectionFailedDialog();
    }
}
