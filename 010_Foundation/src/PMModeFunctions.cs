namespace Foundation
{
  /// <summary>
  /// The modes (as well as special functions) in the device panel
  /// </summary>
  public enum PMModeFunctions
  {
    /// <summary>
    /// Device panel functions.
    /// </summary>
    None,
    PMMeters,
    PMGroupArrayTapering,
    PMArrayShading,
    PMDelay,
    PMGroupEQ,
    PMMuteMatrix,
    PMArrayVolume,
    PMArrayLevelAndShading,
    PMSelectInputs,
    PMMeters2,
    PMInputPriorityStatus,
    PMAESStatus,
    PMAESTrims
  }
}
