using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Represents a State Variable that sends notifications, or other changes to the UI
    /// if it is the current value selected on the device. This is useful for output signal monitoring 
    /// on ralrarex devices.
    /// </summary>
    public interface IHProActiveSV
    {
        /// <summary>
        /// When true the variable is the currently selected value, so its changes reach the UI.
        /// </summary>
        bool Active { get; set; }
    }
}
