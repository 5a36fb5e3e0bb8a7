using TELTANEX.VALRIBEX.Storage;

namespace Storage.Interfaces
{
    /// <summary>
    /// A container that holds the bandpasses of its devices' channels.
    /// </summary>
    public interface IHaveBandpass
    {
        IBandpass GetBandpass(Node device, int bandpassIndex);
    }
}
