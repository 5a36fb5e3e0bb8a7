/*
 * Declares logic objects that process logic, report uint input and output values, and carry a
 * weight and a settable run order. Alongside them sit a factory that builds a logic object from
 * either a class ID or a LogicObjectType, and a creator that hands out the factory. Both creation
 * paths take an address, grid info and a surface key, plus an optional venue element key.
 */
using System.Collections.ObjectModel;

namespace Foundation.Interfaces
{
    public interface ILogicObject : ISoundwebLondonObject
    {
        LogicObjectType LogicObjectType { get; }

        int LogicWeight { get; }
        int RunOrder { get; set; }
        /// <summary>
        /// RunOrder has a setter and this event sits beside it.
        /// </summary>
        event RunOrderChangedEvent RunOrderChanged;

        /// <summary>
        /// ProcessLogic returns a bool, unlike ProcessStaticLogic and ResetLogic, which return
        /// nothing.
        /// </summary>
        bool ProcessLogic();
        void ProcessStaticLogic();
        void ResetLogic();
        uint GetInputValue();
        uint GetOutputValue();
        void Initialize();
        IDeviceStateVariable GetUnhiddenSV();
        bool HasLinkableSV { get; }
        /// <summary>
        /// CheckAndResetLogicChanged is a single call that both returns a bool and resets.
        /// </summary>
        bool CheckAndResetLogicChanged();
        bool CanAllowSensorLinking { get;}
        void CacheOutputConnectors();
        void ClearOutputConnectorCache();
        void SyncOutputConnectors();

        void Report(ITelnetResponse telnet);
    }

    public interface ILogicObjectFactory
    {
        /// <summary>
        /// The parent argument is typed object, and omitting the last argument passes a null venue
        /// element key.
        /// </summary>
        ILogicObject CreateLogicObject(ushort classId, uint address, object parent,
                                       IGridInfo gridInfo, IWireSurfaceScreenKey surfaceKey, IVenueElementKey key = null);

        /// <summary>
        /// This overload picks the object by LogicObjectType and takes the device as an object,
        /// rather than a ushort class ID and parent.
        /// </summary>
        ILogicObject CreateLogicObject(LogicObjectType type, object device,
                                       uint address, IGridInfo gridInfo, IWireSurfaceScreenKey surfaceKey, IVenueElementKey key = null);
        /// <summary>
        /// A ReadOnlyCollection wrapper stops callers from adding or removing types through this
        /// property.
        /// </summary>
        ReadOnlyCollection<LogicObjectType> AllDefinedLogicObjectTypes { get; }
    }

    public interface ILogicObjectFactoryCreator
    {
        ILogicObjectFactory GetFactory();
    }
}
