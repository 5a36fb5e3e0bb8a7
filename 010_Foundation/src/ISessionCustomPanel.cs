/*
 * Holds one user's custom panel settings: a startup panel name and two Hashtables of allowed and
 * modifiable panels, with get and set pairs keyed by form ID. Hashtable is untyped, so its keys
 * and values are plain objects.
 */
using System.Collections;

namespace Foundation
{
    public interface ISessionCustomPanel
    {
        string StartupPanel { get; set; }
        Hashtable AllowedCustomPanels { get; set; }
        Hashtable ModifiableCustomPanels { get; set; }

        void SetCustomPanelAccess(string formId, bool access);
        bool GetCustomPanelAccess(string formId);
        bool IsCustomPanelStartup(string formId);
        void SetCustomPanelModify(string formId, bool access);
        bool GetCustomPanelModify(string formId);
        string UserName { get; set; }
    }
}
