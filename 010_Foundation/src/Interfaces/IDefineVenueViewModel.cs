/*
 * Handles selection events and offers creating and deleting partitions, each paired with a Can
 * property saying whether it is allowed.
 */
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IDefineVenueViewModel : IHandle<SelectionEvent>
    {
        void CreatePartition();
        void DeletePartitions();
        bool CanCreatePartition { get; }
        bool CanDeletePartitions { get; }
    }
}
