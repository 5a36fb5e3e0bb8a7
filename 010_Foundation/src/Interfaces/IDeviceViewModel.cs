using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A device as shown in the venue: its model, its place in a container or rack, and the
    /// display options it follows.
    /// </summary>
    public interface IDeviceViewModel : IVenueObject, IHaveDataModel<IVenueDevice>
    {
        int ImageHeight { get; }

        int ImageWidth { get; }

        /// <summary>
        /// The display options this device follows in place of the venue's, such as those of the
        /// rack that holds it.
        /// </summary>
        IVenueDisplayOptions DisplayOptionsProxy { get; set; }
        Size VenuePlacementMargin { get; }
        Size RackUnits { get; }
        bool IsRoutedToBLUSource { get; set; }
        bool IsRoutedToAVBSource { get; set; }
        bool IsInContainer { get; }
        ISupportChildSelection Parent { get; }
        void ShowDeviceView();
        void RaiseIsMatchedChanged();
        void RaiseNameChanged();
        void ChangeKey(global::Venue.VenueModelKeyChangedMessage message);
    }
}
