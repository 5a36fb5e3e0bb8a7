/*
 * Maps custom panels between names and FormIds and lists all names and IDs. It also gives an
 * adapter per FormId and changes a panel's ID, on top of ICustomPanelNotification's events and
 * renaming.
 */
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
    public interface ICustomPanelNamesAndIDs : ICustomPanelNotification
    {
        FormId GetCustomPanelFormId(string text);
        string GetCustomPanelName(FormId formId);
        string[] GetCustomPanelNames();

        List<FormId> PanelIds { get; }
        ICustomPanelAdapter GetPanelAdapter(FormId formId);
        void ChangePanelId(FormId oldPanelId, FormId newPanelId);
    }
}
