/*
 * Lists the master panel IDs as strings and adds a master panel of a given type.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ISupportPanelsModel
    {
        List<String> MasterPanelIds { get; }
        void AddMasterPanel(IMasterControlPanelType panelType);
    }
}
