using System;
using System.Collections;
using Foundation;

namespace AccessControl
{
    /// <summary>
    /// A user's rights on custom panels: the panels the user may open and those the user may
    /// modify, each a table of form ID to granted, and the panel shown at startup.
    /// A panel the user may modify may also be opened.
    /// </summary>
    [Serializable]
    public class SessionCustomPanel : ISessionCustomPanel
    {
        public string StartupPanel { get; set; }
        public Hashtable AllowedCustomPanels { get; set; } = new Hashtable();
        public Hashtable ModifiableCustomPanels { get; set; } = new Hashtable();
        public string UserName { get; set; }

        public void SetCustomPanelAccess(string formId, bool access)
        {
            AllowedCustomPanels[formId] = access;
        }

        public bool GetCustomPanelAccess(string formId)
        {
            return IsGranted(AllowedCustomPanels, formId) || IsGranted(ModifiableCustomPanels, formId);
        }

        public bool IsCustomPanelStartup(string formId)
        {
            return StartupPanel == formId;
        }

        public void SetCustomPanelModify(string formId, bool access)
        {
            ModifiableCustomPanels[formId] = access;
        }

        public bool GetCustomPanelModify(string formId)
        {
            return IsGranted(ModifiableCustomPanels, formId);
        }

        private static bool IsGranted(Hashtable panels, string formId)
        {
            return formId != null && panels != null && panels[formId] is bool granted && granted;
        }
    }
}
