using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A processing object of a listener device that receives an AVB stream; its outputs carry the
    /// stream's signals into the device's wiring.
    /// </summary>
    public interface IAVBInput : IWirableObject
    {
    }
}
