/*
 * A dialog for choosing a HiQnet adapter. After it closes, callers check UpdateHiQnetAdapter,
 * which is true only after OK, and then read SelectedAdapter.
 */
using Caliburn.Micro;

namespace Venue.ViewModels
{
    public class ChangeHiQnetAdapterViewModel : Screen
    {
        private ServerAdapter _current;

        public ChangeHiQnetAdapterViewModel(ServerAdapter current)
        {
            // The selection starts at the current adapter, so pressing OK with no new choice
            // returns that same adapter.
            SelectedAdapter = _current = current;
            UpdateHiQnetAdapter = false;
            DisplayName = @"Change HiQnet Adapter";
        }

        public ServerAdapter CurrentHiQnetAdapter
        {
            get { return _current; }
        }

        public ServerAdapter SelectedAdapter { get; set; }

        public bool UpdateHiQnetAdapter { get; private set; }

        public void OnOKClick()
        {
            UpdateHiQnetAdapter = true;
            TryClose();
        }

        public void OnCancelClick()
        {
            TryClose();
        }
    }
}
