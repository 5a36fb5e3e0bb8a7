/*
 * Declares a custom control panel's preset collection, a settable name, a Soundweb flag, and
 * setting up default parameters from a wirable object.
 */
namespace Foundation.Interfaces
{
    public interface ICustomControlPanel 
    {
        IPresetCollection PanelPresetCollection { get; }

        string PanelNameWithUpdate { get; set; }

        void SetupDefaultParameters(IWirableObject wirableObject);
        bool IsSoundwebPanel { get; set; }
    }
}
