namespace Foundation
{
  /// <summary>
  /// The state of the test signal between the source and device
  /// </summary>
  public enum PMMsrmtConnectionStatus
  {
    /// <summary>
    /// Test signal state.
    /// </summary>
    On,
    Off,
    Closed,
    Connected = On,
    Disconnected = Off,
  }
}
