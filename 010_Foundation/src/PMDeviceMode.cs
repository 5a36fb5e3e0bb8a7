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
    PMOrientation
  }
}
