/*
 * Declares a busy flag, a separate sync-set busy flag, and a method that takes a busy value.
 */
using Utilities;

namespace Foundation.Interfaces
{
    public interface IConfigurableNode
    {
        bool SyncSetBusy { get; set; }
        bool Busy { get; set; }
        void InvokeBusy(bool busy);
    }
}
