using System;
using System.Net;

namespace Foundation.Events
{
    public class PMSmaartAppDiscovered
    {
        /// <summary>
        /// Gets end point of PA LIVE application
        /// </summary>
        public System.Net.IPEndPoint SmaartAPI { get; set; }
    }

    public class PMMsrmtConnectionStatusMsg
    {
        /// <summary>
        /// Gets or sets a flag denoting whether or not the Smaart API Service for PA LIVE is connected
        /// </summary>
        public bool IsConnected { get; set; }
    }

    /// <summary>
    /// Raised when PA LIVE app closes abruptly
    /// </summary>
    public class MsrmtConnectionAbruptlyClosed
    {
        public String Message { get; set; }

    }

    /// <summary>
    /// Raised when measurement settings changed in PM engine and we need to update corresponding the PA LIVE application
    /// </summary>
    public class PMMeasurementSettingsChanged
    {
    }

    public class MeasurementGroupAdded
    {
        /// <summary>
        /// The measurement group that was added.
        /// </summary>
        public Interfaces.IMeasurementGroup MsrmtGroup { get; set; }
    }

    /// <summary>
    /// The MeasurementAllGroupsAdded event 
    /// </summary>
    public class MeasurementAllGroupsAdded
    {
        /// <summary>
        /// All group names of one group type, sent together in a single message.
        /// </summary>
        public SAPI_GROUP_TYPE GroupType { get; set; }
        public System.Collections.Generic.List<string> GroupNames { get; set; }
    }

    public class MeasurementGroupRemoved
    {
        public Interfaces.IMeasurementGroup MsrmtGroup { get; set; }
    }

    public class MeasurementChannelAdded
    {
        public Interfaces.IMeasurementGroup MsrmtGroup { get; set; }
        public Interfaces.IMeasurementParam MsrmtChannel { get; set; }
    }

    public class MeasurementChannelRemoved
    {
        public Interfaces.IMeasurementGroup MsrmtGroup { get; set; }
        public Interfaces.IMeasurementParam MsrmtChannel { get; set; }
    }

    /// <summary>
    /// Wraps one message received from the measurement application.
    /// </summary>
    public class MsrmtMsgReceived  //msg from PALIVE
    {
        public Interfaces.ISAPIMsg Message { get; set; }
    }

    /// <summary>
    /// True when the active group switched to the spectrum group, false for the reference group.
    /// </summary>
    public class MsrmtActiveGroupChanged  //PA LIVE ACTIVE GROUP CHANGED TO REF OR SPEC
    {
        public bool IsSpec { get; set; }
    }

    public class MsrmtGroupsCleared
    {

    }

    /// <summary>
    /// Identifies the channel whose delay tracking changed by group name, channel name and group
    /// type.
    /// </summary>
    public class DelayTrackStateChanged
    {
        public string GroupName { get; set; }
        public string ChannelName { get; set; }
        public SAPI_GROUP_TYPE GroupType { get; set; }
    }

    /// <summary>
    /// Reports whether measurement on one channel of a group type is now playing or stopped.
    /// </summary>
    public class MsrmtRunningStatusChangedEvent
    {
        public String ChannelName { get; set; }
        public SAPI_GROUP_TYPE GroupType { get; set; }
        public Boolean IsPlaying { get; set; }
    }

    public class StartMeasMsgReply
    {
        public string MeasName { get; set; }
    }

    public class StopMeasMsgReply
    {
        public string MeasName { get; set; }
    }

    public class ClearMsrmtGraph
    {
        public string MeasName { get; set; }
        public SAPI_GROUP_TYPE GroupType { get; set; }
    }

    public class UpdateMsrmtDisplayGraph
    {

    }

    public class MeasurementAveragingChanged
    {
        public SAPI_GROUP_TYPE GroupType { get; set; }
        public SAPI_AVERAGE AvgValue { get; set; }
    }

    /// <summary>
    /// Delay found for a channel; carried as a single-precision value.
    /// </summary>
    public class MeasurementFindDelayReply
    {
        public String ChannelName { get; set; }
        public Single DelayOutput { get; set; }
    }

    /// <summary>
    /// Delay that was set for a channel, as confirmed in the reply.
    /// </summary>
    public class MeasurementSetDelayReply
    {
        public String ChannelName { get; set; }
        public Single DelayOutput { get; set; }
    }

    /// <summary>
    /// Delay for a channel that arrived over the network rather than from a local request.
    /// </summary>
    public class MsrmtSetDelayFromNetwork
    {
        public String ChannelName { get; set; }
        public Single DelayOutput { get; set; }
    }

    /// <summary>
    /// When true, the control panel is being reset because measurement mode is being left.
    /// </summary>
    public class ResetMsrmtControlPanel
    {
        public Boolean IsExitingMsrmtMode { get; set; }
    }

    public class MsrmtCohSettingsChanged
    {

    }

    public class MsrmtChannelsPopulated
    {

    }

    public class SystemOptionsChangedEvent
    {
        
    }

    /// <summary>
    /// Groups the store, recall, changed and current preset state variables with the full preset
    /// list in one payload.
    /// </summary>
    public class PresetSvsEventArgs
    {
        public Interfaces.IDeviceStateVariable storeSv, recallSv, changedSv, currentPrsetSv;

        public System.Collections.Generic.List<Interfaces.IDeviceStateVariable> presetList;
    }
    public class RequestPresetSvsEventArgs
    {
    }

    public class CustomCircuitChangedEvent
    {
    }

    public class VenueModelLoadedEvent
    {
        public VenueModelLoadedEvent()
        {
        }
    }

    /// <summary>
    /// The PMAmplifyEvent indicates that the user is actively changing the gain of the amplifier
    /// </summary>
    public class PMAmplifyEvent
    {
        public AmplificationState State { get; set; }
    }


    /// <summary>
    /// The CollectionNameChangedEvent event indicates that the name of the collection has changed
    /// </summary>
    public class CollectionNameChangedEvent
    {
        public string OldName { get; set; }
        public string NewName { get; set; }
    }

    /// <summary>
    /// Bandpass is untyped, so receivers must cast it to the type they expect.
    /// </summary>
    public class PMBandpassSelectionChangeEvent
    {
        public object Bandpass { get; set; }
    }

    public class PMMeterTypeChangeEvent
    {
        public PMMeterType NewType { get; set; }
    }

    public class PMMeterKindChangeEvent
    {
        public PMMeterKind NewKind { get; set; }
    }

    /// <summary>
    /// Reports that a matched container item in the venue explorer was expanded or collapsed.
    /// </summary>
    public class PMMatchedContainerItemExpansionEvent
    {
        public Interfaces.IVenueExplorerItem ContainerItem { get; set; }
        public bool IsExpanded { get; set; }
    }

    public class PMGenericSpeakersLoaded
    {

    }

    public class PMArrayConfigDialogChanged
    {
        public bool IsChanged { get; set; }
    }

    public class PMOpenForControlSyncCompleteEvent
    {
    }

    public class PMRearFiringChangedEvent
    {
    }

    /// <summary>
    /// Carries the node that finished syncing and is now online.
    /// </summary>
    public class PMNodeSyncCompletedEvent
    {
        public Interfaces.INode OnlineNode { get; set; }
    }

    public class PMEnableBandpassMultiSelect
    {
        public bool enable;
    }
}
