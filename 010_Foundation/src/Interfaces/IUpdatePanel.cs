/*
 * Single-call interface: UpdatePanels takes no arguments and returns nothing.
 */
namespace Foundation.Interfaces
{
    public interface IUpdatePanel
    {
        void UpdatePanels();
    }
}
