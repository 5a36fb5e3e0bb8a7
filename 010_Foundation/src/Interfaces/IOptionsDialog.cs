/*
 * An options dialog with a current page and a general settings check; each page can enable or
 * disable its controls.
 */
namespace Foundation.Interfaces
{
    public interface IOptionsDialog
    {
        IOptionsPage CurrentPage { get; set; }
        void DoGeneralSettingsCheck();
    }

    public interface IOptionsPage
    {
        bool IsControlsEnabled { get; set; }
    }

}
