
/*
 * Extends a broadcasting sync of MyType with listening. A sync can listen to another broadcaster,
 * optionally through a SyncConverter that maps between value types. It can also listen and
 * broadcast both ways, with one converter for each direction, and it can stop listening to a given
 * broadcaster.
 */
namespace Foundation.Interfaces
{
    public interface IListeningUnitSync<MyType> : IBroadcastingUnitSync<MyType>
    {
        bool CanSetValue(MyType newValue);
        /// <summary>
        /// C# requires every implementation to assign the out flag before returning, so callers can
        /// read it whatever the bool result is.
        /// </summary>
        bool CanSetValue(MyType newValue, out bool isFalseByGlobalCondition);

        void ListenAndBroadcastTo(IListeningUnitSync<MyType> otherSync);
        void ListenAndBroadcastTo<OtherType>(IListeningUnitSync<OtherType> otherSync,
                                         SyncConverter<MyType, OtherType> convertTo,
                                         SyncConverter<OtherType, MyType> convertFrom);

        /// <summary>
        /// Omitting the converter passes null, whereas the generic overload below has no default
        /// and needs a converter between the two types.
        /// </summary>
        void ListenTo(IBroadcastingUnitSync<MyType> otherSync, SyncConverter<MyType, MyType> converter = null);
        void ListenTo<OtherType>(IBroadcastingUnitSync<OtherType> otherSync, SyncConverter<OtherType, MyType> converter);

        void StopListeningTo<OtherType>(IBroadcastingUnitSync<OtherType> otherSync);

        object Tag { get; set; }
        MyType SettableValue { set; get; }
    }
}
