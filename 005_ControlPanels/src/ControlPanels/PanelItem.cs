using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// A panel that can be associated with a room or rack: its name, kind, whether it is chosen,
    /// and the form id of its window once it has one.
    /// </summary>
    public class PanelItem : IPanelAssignmentModel
    {
        /// <param name="owner">Not kept; every caller passes null.</param>
        public PanelItem(string name, object owner, PanelType panelType, bool isSelected, FormId panelFormId)
        {
            Name = name;
            PanelType = panelType;
            IsSelected = isSelected;
            PanelFormId = panelFormId;
        }

        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public PanelType PanelType { get; private set; }

        public FormId PanelFormId { get; set; }
    }
}
