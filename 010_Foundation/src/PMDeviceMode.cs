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
    LowFrequencyMapping,
    FurtherExplore,
    EditMode,
    DesignRoot,
    Design,
    ClearToTest,
    Normal,
    Setup,
    Execute,
    Test,
    LPF,
    Bandpass = PMBandpass,
    Bandpasses = PMBandpass,
    BandpassControl = PMBandpass,
    Devices = PMDevice,
    Orientation = PMOrientation,
    OrientationControl = PMOrientation,
  }
}
