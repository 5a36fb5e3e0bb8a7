namespace Foundation
{
  /// <summary class="PlotTypes">
  /// The possible types of plots that Performance Manager allows the user to draw
  /// on the graph panel
  /// </summary>
  public enum PLOT_TYPE
  {
    /// <summary>
    /// Plot kinds.
    /// </summary>
    RTA,
    Spectrograph,
    Phase,
    Magnitude
  }
}
