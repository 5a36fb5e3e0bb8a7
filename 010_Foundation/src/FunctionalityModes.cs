/*
 * Modes numbered from 0 in declared order; an unset value is FullScreenOnly, not None.
 */
namespace Foundation
{
    public enum FunctionalityModes
    {
        FullScreenOnly,
        Login,
        KioskMode,
        Stop,
        RemoteExperienceEditor,
        ReqAdminController,
        WriteMode,
        DesignTime,
        None,
    }
}
