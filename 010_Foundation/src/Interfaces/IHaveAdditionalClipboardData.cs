/*
 * Clipboard-ready item source that also supplies extra XML for the clipboard.
 */
using System.Xml.Linq;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IHaveAdditionalClipboardData : IHaveClipboardReadyItems
    {
        XElement AdditionalClipboardData { get; }
    }
}
