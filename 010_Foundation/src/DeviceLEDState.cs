namespace Foundation
{
    /// <summary>
    /// Whether the venue shows the matched and unmatched LEDs of devices; one instance shared by
    /// every device state mediator and view.
    /// </summary>
    public class DeviceLEDState
    {
        private static readonly DeviceLEDState _instance = new DeviceLEDState();

        public static DeviceLEDState Instance
        {
            get { return _instance; }
        }

        public bool IsShowingMatchedLEDs { get; set; }

        public bool IsShowingUnmatchedLEDs { get; set; }
    }
}
