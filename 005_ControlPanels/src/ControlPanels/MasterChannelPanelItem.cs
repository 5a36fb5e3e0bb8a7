using System.Collections.Generic;
using Foundation;

namespace ControlPanels
{
    /// <summary>
    /// A master panel that shows chosen channels of its devices; its nodes are PanelNodeChannels.
    /// </summary>
    public class MasterChannelPanelItem : MasterControlPanelItem
    {
        public MasterChannelPanelItem(string className, string dllName, string name, List<PanelNode> nodes, PanelGenus panelGenus)
            : base(className, dllName, name, nodes, panelGenus)
        {
        }
    }
}
