using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// Presents the room panels (panel ids of virtual device 4). Nothing in this program makes a
    /// room panel, so no room panel id has a form.
    /// </summary>
    public class RoomPanelPresenter
    {
        private static readonly RoomPanelPresenter _instance = new RoomPanelPresenter();

        public static RoomPanelPresenter Instance
        {
            get { return _instance; }
        }

        public FormProxy GetRoomPanelFormProxy(FormId formId)
        {
            return null;
        }
    }
}
