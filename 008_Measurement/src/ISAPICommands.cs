/*
 * Declares the request messages of the measurement protocol as interfaces over ISAPIMsg, the type
 * ISAPIConnectionManager.SendSmaartRequest accepts with a command ID. Properties named Input are
 * settable request values. Get-only Output properties can only be filled by the implementing
 * class. The IMeasData family describes what a reply carries, split into live and average
 * branches, each with status and data levels.
 */
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
    // The request messages of the measurement protocol, as their reply handlers read them.
    public interface ISAPICmdEcho : ISAPIMsg
    {
        string InputMsg { get; set; }
        string OutputMsg { get; set; }
    }

    public interface ISAPICmdAvgSet : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupType { get; set; }
        string MeasName { get; set; }
        SAPI_AVERAGE AverageVal { get; set; }
    }

    public interface ISAPICmdDelayFind : ISAPIMsg
    {
        string MeasNameInput { get; set; }
        /// <summary>
        /// Get-only, unlike DelayInOut in ISAPICmdDelaySet.
        /// </summary>
        float DelayOutput { get; }
    }

    public interface ISAPICmdDelaySet : ISAPIMsg
    {
        string MeasNameInput { get; set; }
        float DelayInOut { get; set; }
    }

    public interface ISAPICmdGeneratorSetLevel : ISAPIMsg
    {
        float InputGain { get; set; }
        float OutputGain { get; }
    }

    /// <summary>
    /// Start and Stop declare no members; the message type alone tells them apart.
    /// </summary>
    public interface ISAPICmdGeneratorStart : ISAPIMsg
    {
    }

    public interface ISAPICmdGeneratorStop : ISAPIMsg
    {
    }

    public interface ISAPICmdGroupGetNames : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupTypeInput { get; set; }
        /// <summary>
        /// Get-only: callers can fill or read the list but not replace it.
        /// </summary>
        List<string> GroupNamesOutput { get; }
    }

    public interface ISAPICmdGroupGetCurrent : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupTypeInput { get; set; }
        string CurrentGroupNameOutput { get; }
    }

    public interface ISAPICmdGroupSetCurrent : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupTypeInput { get; set; }
        string CurrentGroupNameInOut { get; set; }
    }

    public interface ISAPICmdGroupGetStatus : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupTypeInput { get; set; }
        string GroupNameInput { get; set; }
        List<string> Channels { get; }
        List<string> RunningChannels { get; }
    }

    public interface ISAPICmdMeasStart : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupTypeInput { get; set; }
        string MeasNameInput { get; set; }
        string MeasNameOutput { get; }
    }

    public interface ISAPICmdMeasStop : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupTypeInput { get; set; }
        string MeasNameInput { get; set; }
        string MeasNameOutput { get; }
    }

    public interface ISAPICmdMeasGetStatus : ISAPIMsg
    {
        SAPI_GROUP_TYPE GroupTypeInput { get; set; }
        string GroupNameInput { get; set; }
        string MeasNameInput { get; set; }
        /// <summary>
        /// Typed as the IMeasData base; which derived interface the object implements tells the
        /// caller what it can read.
        /// </summary>
        IMeasData MeaStatusOutput { get; }
    }

    public interface ISAPICmdMeasGetData : ISAPIMsg
    {
        bool IsAvgOutput { get; set; }
        IMeasData MeaDataOutput { get; }
        /// <summary>
        /// Settable, unlike MeaDataOutput above.
        /// </summary>
        List<IDataBlockStructure> OutputBlocks { get; set; }
    }

    public interface ISAPICmdTraceCapture : ISAPIMsg
    {
        SAPI_GROUP_TYPE ParamTypeInput { get; set; }
        string MeasNameInput { get; set; }
        string CapTraceNameInput { get; set; }
    }

    // The measurement status and data a reply carries.
    public interface IMeasData
    {
        string GroupName { get; set; }
        string ChannelName { get; set; }
        SAPI_MEAS_TYPE MeasType { get; set; }
        /// <summary>
        /// Takes the reply text already split into lines; the bool is the only outcome it reports.
        /// </summary>
        bool ParseData(string[] lines);
    }

    /// <summary>
    /// Adds FFT, averaging and sample rate to the base fields.
    /// </summary>
    public interface ILiveMeasStatus : IMeasData
    {
        SAPI_FFT FFT { get; set; }
        SAPI_AVERAGE Avg { get; set; }
        int SampleRate { get; set; }
    }

    public interface ILiveSpecMeasStatus : ILiveMeasStatus
    {
    }

    public interface ILiveSpecMeasData : ILiveSpecMeasStatus
    {
    }

    /// <summary>
    /// Adds a delay and its tracking flag on top of the live fields.
    /// </summary>
    public interface ILiveXferMeasStatus : ILiveMeasStatus
    {
        float Delay { get; set; }
        bool DelayTrackState { get; set; }
    }

    public interface ILiveXferMeasData : ILiveXferMeasStatus
    {
    }

    /// <summary>
    /// The average branch adds no members; its interfaces differ only by type.
    /// </summary>
    public interface IAvgMeasStatus : IMeasData
    {
    }

    public interface IAvgSpecMeasStatus : IAvgMeasStatus
    {
    }

    public interface IAvgSpecMeasData : IAvgSpecMeasStatus
    {
    }

    public interface IAvgXferMeasStatus : IAvgMeasStatus
    {
    }

    public interface IAvgXferMeasData : IAvgXferMeasStatus
    {
    }

    /// <summary>
    /// Neither of these two interfaces declares members.
    /// </summary>
    public interface IGetXferMeasData
    {
    }

    public interface IMeasurementSettingsViewModel
    {
    }
}
