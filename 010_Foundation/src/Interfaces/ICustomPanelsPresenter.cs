/*
 * Declares presenter actions on custom panels: activating one by FormId, creating a shortcut for
 * panel IDs in a venue file, exporting by name, importing from a file name or stream, and removing
 * by FormId or by name.
 */
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
    public interface ICustomPanelsPresenter
    {
        void ActivatePanel(FormId panelId);
        void CreatePanelShortCut(List<string> panelIds, string venueFileName);
        bool ExportPanels(string str, List<string> PanelNames);
        void ImportPanel(string openFileName);
        bool ImportPanels( System.IO.Stream stream);
        void RemovePanels(List<FormId> selectedPanels);
        void RemovePanels(List<string> panelNames);
    }
}
