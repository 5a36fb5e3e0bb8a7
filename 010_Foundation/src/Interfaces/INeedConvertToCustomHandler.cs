/*
 * Exposes a settable convert-to-custom handler so it can be injected.
 */
using Foundation.Interfaces;
namespace Foundation.Interfaces
{
    public interface INeedConvertToCustomHandler
    {
        IConvertToCustomHandler ConvertToCustomHandler { get; set; }
    }
}
