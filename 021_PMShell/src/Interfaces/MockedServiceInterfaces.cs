namespace PMShell.Interfaces
{
    // Services the shell binds to placeholders (PMApplicationModule): room panels, the audio
    // routing property pages and the third-party device properties screen.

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
