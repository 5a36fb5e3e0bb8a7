/*
 * Maps master panel names to FormId values and back, lists all names and form IDs, returns a panel
 * adapter for a FormId, and inherits the panel notification events.
 */
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IMasterPanelNamesAndIDs : IMasterPanelNotification
    {
        FormId GetMasterPanelFormId(string text);
        string GetPanelName(FormId formId);
        List<string> GetMasterPanelNames();
        List<FormId> FormIds { get; }
        IMasterPanelAdapter GetPanelAdapter(FormId formId);
    }
}
