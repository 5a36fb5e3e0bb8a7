namespace PMShell.Interfaces
{
    // Services the shell binds to placeholders (PMApplicationModule): the room panel factory, the
    // audio routing property pages and the third-party device properties screen. The room panel
    // presenter is ControlPanels.RoomPanelPresenter.

    public interface IRoomPanelFactory
    {
    }

    public interface IRoomPanelPresenter
    {
    }

    public interface IRouteAudioAVBPropertiesViewModel
    {
    }

    public interface IRouteAudioBLULinkPropertiesViewModel
    {
    }

    public interface IThirdPartyPropertiesScreen
    {
    }
}
