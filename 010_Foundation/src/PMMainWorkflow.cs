/*
 * Workflow states numbered 0 to 13. Seven aliases reuse three of them: RootMode is PMPreShow (0),
 * four run-show names are PMRunShow (1), and Measurement and Instrumentation are PMMeasurementShow
 * (2).
 */
namespace Foundation
{
  /// <summary>
  /// The main operation modes of performance manager
  /// </summary>
  public enum PMMainWorkflow
  {
    PMPreShow,
    PMRunShow,
    PMMeasurementShow,
    Tuning,
    LoadingFile,
    SavingFile,
    WhiteNoiseAlign,
    Test,
    Show_Definition,
    Tune,
    Configuring,
    PMEQTuningArrayTapering,
    GroupingStep,
    WorkspaceLoading,
    RootMode = PMPreShow,
    RunShow = PMRunShow,
    OperateShow = PMRunShow,
    Show = PMRunShow,
    RunMode = PMRunShow,
    Measurement = PMMeasurementShow,
    Instrumentation = PMMeasurementShow,
  }
}
