/*
 * Declares a settable changed flag alongside a method to notify that the custom panel changed.
 */
namespace Foundation.Interfaces
{
    public interface ICustomPanelChanged
    {
        void NotifyCustomPanelChanged();
        bool PanelChanged { get; set; }
    }
}
