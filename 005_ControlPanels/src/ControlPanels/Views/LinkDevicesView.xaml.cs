namespace ControlPanels.Views
{
    public partial class LinkDevicesView
    {
    }
}
