using System;
using System.Collections.Generic;
using Foundation.Constructs;

namespace Foundation.Interfaces
{
    public interface ISupportPanelsModel
    {
        List<String> MasterPanelIds { get; }
        void AddMasterPanel(IMasterControlPanelType panelType);
    }
}
