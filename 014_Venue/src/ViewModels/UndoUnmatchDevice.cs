using Foundation;
using Foundation.Interfaces;

namespace Venue.ViewModels
{
    /// <summary>
    /// Unmatches a venue device from the network device it was matched to; undo matches it again.
    /// The device is found by its key in the venue, so the step still applies after the device
    /// was made again by another undo.
    /// </summary>
    public class UndoUnmatchDevice : ICommand
    {
        private readonly IVenueElementKey _deviceKey;
        private readonly IVenueModel _venue;
        private readonly bool _wasMatched;

        public UndoUnmatchDevice(IAddressableDevice device, IVenueModel venue)
        {
            _deviceKey = device.Key;
            _venue = venue;
            _wasMatched = device.WasMatched;
        }

        public bool Execute()
        {
            var device = _venue.Find(_deviceKey) as IAddressableDevice;
            if (device == null)
                return false;
            device.IsMatched = false;
            // Unmatched by the user: the device is not matched again by itself when it comes back.
            device.WasMatched = false;
            return true;
        }

        public bool Unexecute()
        {
            var device = _venue.Find(_deviceKey) as IAddressableDevice;
            if (device == null)
                return false;
            device.IsMatched = true;
            device.WasMatched = _wasMatched;
            return true;
        }

        public override string ToString()
        {
            return "Unmatch device " + _deviceKey;
        }
    }
}
