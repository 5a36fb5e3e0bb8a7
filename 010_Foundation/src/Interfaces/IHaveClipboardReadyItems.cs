/*
 * Exposes a non-generic sequence of items ready to be placed on the clipboard.
 */
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IHaveClipboardReadyItems
    {
        System.Collections.IEnumerable ClipboardReadyItems { get; }
    }
}
