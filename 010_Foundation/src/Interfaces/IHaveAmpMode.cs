using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Hook into amp mode changes
    /// </summary>
    public interface IHaveAmpMode 
    {
        /// <summary>
        /// Notifies you of any amp mode changes for this given amp device
        /// </summary>
        event AmpModeChangeEvent AmpModeChangeEventHandler;
    }
}
