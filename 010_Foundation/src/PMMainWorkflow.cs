namespace Foundation
{
  /// <summary>
  /// The main operation modes of performance manager
  /// </summary>
  public enum PMMainWorkflow
  {
    /// <summary>
    /// Top-level modes.
    /// </summary>
    PMPreShow,
    PMRunShow,
    PMMeasurementShow,
    Measurement,
    Tuning,
    RunShow,
    LoadingFile,
    SavingFile,
    WhiteNoiseAlign,
    Test,
    Show_Definition,
    Show,
    Tune,
    Configuring,
    PMEQTuningArrayTapering,
    GroupingStep,
    RootMode,
    OperateShow,
    Instrumentation,
    RunMode,
    WorkspaceLoading,
  }
}
