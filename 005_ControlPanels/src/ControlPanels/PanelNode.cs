using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// A device shown on a master panel, known by its venue key.
    /// </summary>
    public class PanelNode
    {
        public PanelNode(IVenueElementKey key)
        {
            Key = key;
        }

        public IVenueElementKey Key { get; private set; }
    }
}
