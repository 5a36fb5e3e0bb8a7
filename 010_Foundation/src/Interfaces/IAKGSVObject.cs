/*
 * Defines a device state variable that carries an untyped device reference and a change kind,
 * together with the enum listing those change kinds.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IAKGSVObject : IDeviceStateVariable
    {
        object Device { get; set; }
        eSvChangeType Type { get; set; }
    }

    public enum eSvChangeType
    {
        Invalid = 0,
        /// <summary>
        /// Unassigned members take the previous value plus one, so New is 1 and Value is 4; after
        /// the aliases ValueChanged and VALUE_CHANGE (both 4), ValueChangedLocally becomes 5 and
        /// Programmatic 6.
        /// </summary>
        New,
        Sync,
        Clash,
        Value,
        ValueChanged = Value,
        VALUE_CHANGE = Value,
        ValueChangedLocally,
        LOCAL_CHANGE = ValueChangedLocally,
        Programmatic,
        User,
        USER = User,
        ScaleMinChanged,
        ScaleMaxChanged,
        EpMin,
        EpMax,
        SetVarMin,
        SetVarMax,
        Unit,
        SvUnitsChanged = Unit,
        SV_CHANGE_ATT,
        All,
        Object,
        GuiThreadInternalRelation,
        DevicePresetTerminationNotification,
        SvctInAppObjectList,
        SvVersionLocal,
        Status,
        SendDsc,
        RemovedFromParent,
        OwnerChanged,
        NotifyClient,
        NameChange,
        LINK,
        INDEX,
        Destroyed,
        Dependent,
        Database,
        Browse,
        AutoNotificationChange
    }
}
