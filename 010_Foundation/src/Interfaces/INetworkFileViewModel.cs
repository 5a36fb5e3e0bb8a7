/*
 * Holds, as a settable value, which network file operation a view model performs.
 */
using Foundation.Interfaces;

namespace Foundation.Interfaces
{
    public interface INetworkFileViewModel
    {
        NetworkFileOperation TypeOfOperation { get; set; }
    }
}
