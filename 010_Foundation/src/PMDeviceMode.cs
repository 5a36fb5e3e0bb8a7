namespace Foundation
{
  /// <summary>
  /// The main operating modes supported by the PM AreaDeviceCollection
  /// at the device level
  /// </summary>
  public enum PMDeviceMode
  {
    /// <summary>
    /// Device-level modes.
    /// </summary>
    PMBandpass,
    PMDevice,
    PMOrientation,
    Matching,
    Orientation,
    LowFrequencyMapping,
    FurtherExplore,
    EditMode,
    Bandpass,
    DesignRoot,
    Design,
    ClearToTest,
    Normal,
    Setup,
    Execute,
    Test,
    BandpassControl,
    OrientationControl,
    LPF,
    Bandpasses,
    Devices,
  }
}
