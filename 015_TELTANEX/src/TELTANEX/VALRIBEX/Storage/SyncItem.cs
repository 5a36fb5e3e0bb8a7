using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// One synchronisation request: which device, what to synchronise and why.
    /// </summary>
    public class SyncItem
    {
        public SyncItem(ushort address, SyncRequestType request, SyncReasonType reason, FileLoadReasonSubtype fileLoadReason)
        {
            Address = address;
            Request = request;
            Reason = reason;
            FileLoadReason = fileLoadReason;
        }

        public ushort Address { get; private set; }
        public SyncRequestType Request { get; private set; }
        public SyncReasonType Reason { get; private set; }
        public FileLoadReasonSubtype FileLoadReason { get; private set; }
    }
}
