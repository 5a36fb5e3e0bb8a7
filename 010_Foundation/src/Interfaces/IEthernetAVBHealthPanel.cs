namespace Foundation.Interfaces
{
    /// <summary>
    /// The window that shows the health of the venue's Ethernet AVB and BLU link connections.
    /// </summary>
    public interface IEthernetAVBHealthPanel : IWindowViewModel
    {
    }
}
