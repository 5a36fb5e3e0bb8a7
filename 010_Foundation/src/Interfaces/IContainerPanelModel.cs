/*
 * Declares a container panel's form ID, its settable associated panels, its list of active panel
 * assignments, and a read-only sorting flag.
 */
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IContainerPanelModel
    {
        IAssociatePanels AssociatePanels { get; set; }
        List<IPanelAssignmentModel> ActivePanels { get; }
        FormId ContainerPanelId { get; set; }
        bool IsSorting { get; }
    }
}
