/*
 * Measurement sub-modes numbered 0 to 12, followed by aliases that map onto None (0), MsrmtSpecRTA
 * (1), MsrmtXferMagnitude (2) and MsrmtXferDelay (3).
 */
namespace Foundation
{
  /// <summary>
  /// Main measurement show operation modes
  /// </summary>
  public enum PMMeasurementShow
  {
    None,
    MsrmtSpecRTA,
    MsrmtXferMagnitude,
    MsrmtXferDelay,
    RealTimeIlogarithmicSWR,
    RTADelay,
    AUTO_FRQRESP,
    AUTO_FO,
    AUTO_SPLINE,
    PurgeFilter,
    TransferCurve,
    EQCurveLoopDone,
    PMIsolatingDevices,
    RootMode = None,
    Measurement = None,
    Spectrum = MsrmtSpecRTA,
    RTA = MsrmtSpecRTA,
    Control_Panel_RTA = MsrmtSpecRTA,
    Xfer = MsrmtXferMagnitude,
    Delay = MsrmtXferDelay,
    /// <summary>
    /// Amplitude sits among the transfer aliases yet equals MsrmtSpecRTA (1); a switch cannot hold
    /// case labels for two names of one value.
    /// </summary>
    Amplitude = MsrmtSpecRTA,
    Control_Panel_Lei = MsrmtXferMagnitude,
    NormalXferMode = MsrmtXferMagnitude,
    Response = MsrmtXferMagnitude,
    Trf_Fun_Graph_and_Control_Panel = MsrmtXferDelay,
    ReverseXfer = MsrmtXferDelay,
    Overlay = MsrmtXferDelay,
  }
}
