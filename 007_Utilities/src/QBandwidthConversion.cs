namespace Utilities
{
    public delegate void QBandwidthConvertHandler(object sender);

    /// <summary>
    /// Whether filter widths are shown as bandwidth instead of Q (a preference), and the handlers
    /// that redraw when it changes; the options page calls them after changing it.
    /// </summary>
    public static class QBandwidthConversion
    {
        public static bool ConvertQtoBandwidth;

        public static QBandwidthConvertHandler QBandwidthCovertEvent;
    }
}
