/*
 * Application-wide actions for window, loading, modal and validation phases, numbered from zero in
 * declaration order, starting with DisableWindow.
 */
namespace Foundation.Events
{
    public enum SystemAction
    {
        DisableWindow,
        EnableWindow,
        Loading,
        Loaded,
        ModalBegun,
        ModalEnded,
        SuspendValidation,
        ResumeValidation,
        Clear,
        ResetAll,
        CloseTabs,
        EnableMainWindow,
        DisableMainWindow,
        CloseShell,
        ShowMainWindow,
        HideMainWindow,
    }
}
