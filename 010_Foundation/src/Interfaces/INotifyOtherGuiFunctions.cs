/*
 * Raises a plain EventHandler event to notify other GUI functions.
 */
using System;

namespace Foundation.Interfaces
{
    public interface INotifyOtherGuiFunctions
    {
        event EventHandler NotifyOthersGuiFunctions;
    }
}
