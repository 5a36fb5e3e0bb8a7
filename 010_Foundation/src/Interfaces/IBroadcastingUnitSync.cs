/*
 * Shares a Value with listening syncs. BroadcastTo links a listener; the converter is optional
 * when both sides use the same type and required when it maps MyType to another type.
 * StopBroadcastingTo ends that link.
 */
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public interface IBroadcastingUnitSync<MyType> : INotifyPropertyChanged
    {
        void BroadcastTo(IListeningUnitSync<MyType> listeningSync, SyncConverter<MyType, MyType> converter = null);
        void BroadcastTo<OtherType>(IListeningUnitSync<OtherType> listeningSync, SyncConverter<MyType, OtherType> converter);
        MyType Value { get; }
        void StopBroadcastingTo<OtherType>(IListeningUnitSync<OtherType> otherSync);
    }
}
