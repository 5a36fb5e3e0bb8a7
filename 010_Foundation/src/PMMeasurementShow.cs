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
    RTA,
    RTADelay,
    Control_Panel_Lei,
    Control_Panel_RTA,
    Trf_Fun_Graph_and_Control_Panel,
    Delay,
    Xfer,
    Spectrum,
    NormalXferMode,
    ReverseXfer,
    AUTO_FRQRESP,
    AUTO_FO,
    AUTO_SPLINE,
    Measurement,
    PurgeFilter,
    TransferCurve,
    EQCurveLoopDone,
    PMIsolatingDevices,
    Response,
    Amplitude,
    Overlay,
    RootMode,
  }
}
