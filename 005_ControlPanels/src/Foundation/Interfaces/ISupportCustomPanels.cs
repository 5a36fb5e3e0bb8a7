using System.Collections.Generic;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Controls;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Adds support for custom control panel functionality.
    /// </summary>
    public interface ISupportCustomPanels
    {
        /// <summary>
        /// Gets a value indicating whether currently processing edit command.
        /// </summary>
        bool ProcessingEditCommand { get; }

        /// <summary>
        /// Load a designer
        /// </summary>
        /// <param name="panel">Control panel to load.</param>
        /// <param name="activate">Activate on open.</param>
        ControlPanelForm LoadPanelInDesigner(CustomControlPanel panel, bool activate);

        /// <summary>
        /// Closes the designer.
        /// </summary>
        /// <param name="formId"></param>
        void CloseDesigner(FormId formId);

        /// <summary>
        /// Selects a tabbed pane view the main UI.
        /// </summary>
        /// <param name="viewToSelect">The view to select.</param>
        void SelectTabbedPane(object viewToSelect);

        /// <summary>
        /// Panel renamed.
        /// </summary>
        /// <param name="panelId">Panel id.</param>
        /// <param name="newName">New name.</param>
        void PanelRenamed(FormId panelId, string newName);

        /// <summary>
        /// Used to create a custom panel desktop shortcut.
        /// </summary>
        /// <param name="panelNames">Names of the panels.</param>
        void CreateCustomPanelShortcut(List<string> panelNames);
    }
}
