namespace Foundation
{
  /// <summary>
  /// Main measurement show operation modes
  /// </summary>
  public enum PMMeasurementShow
  {
    /// <summary>
    /// None means no measurement.
    /// </summary>
    None,
    MsrmtSpecRTA,
    MsrmtXferMagnitude,
    MsrmtXferDelay,
    RealTimeIlogarithmicSWR,
    RTADelay,
    Control_Panel_Lei,
    Trf_Fun_Graph_and_Control_Panel,
    NormalXferMode,
    ReverseXfer,
    AUTO_FRQRESP,
    AUTO_FO,
    AUTO_SPLINE,
    PurgeFilter,
    TransferCurve,
    EQCurveLoopDone,
    PMIsolatingDevices,
    Response,
    Amplitude,
    Overlay,
    RootMode = None,
    Measurement = None,
    Spectrum = MsrmtSpecRTA,
    RTA = MsrmtSpecRTA,
    Control_Panel_RTA = MsrmtSpecRTA,
    Xfer = MsrmtXferMagnitude,
    Delay = MsrmtXferDelay,
  }
}
