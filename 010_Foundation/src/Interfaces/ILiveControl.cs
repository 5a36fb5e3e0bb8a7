/*
 * Exposes a single settable LiveControl flag.
 */
namespace Foundation.Interfaces
{
    public interface ILiveControl
    {
        bool LiveControl { get; set; }
    }
}
