/*
 * Undo commands for adding and removing rooms take a serialized snapshot of the room when they are
 * constructed. They rebuild the room from that snapshot whenever the base collection command asks
 * its factory for a collection. Before the base removal runs, UndoRemoveRoom removes each item in
 * the room that the venue view model can find, each one through RemoveWithUndo. Both factories go
 * through UndoModifyRoom.MakeRoom, which restores the snapshot, renames it and adds it to the
 * venue model.
 */
using System.Linq;
using System.Windows;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Utilities.ViewModels;

namespace Venue.ViewModels
{
    public partial class PMVenueViewModel
    {
        internal partial class UndoAddRoom : UndoAddCollection
        {
            public UndoAddRoom(IRoomModel model, IVenueElementKey key, PMVenueViewModel vvm, Point location)
                : base(key, location, vvm)
            {
                // The state is captured here, so a rebuilt room shows the room as it was when the
                // command was created, not when undo runs.
                _original = new SerializableMemento();
                _model = model;
                _original.SetState(_model);
            }

            protected override INodeCollection FactoryCollection(DeviceContainerType type, IVenueElementKey key)
            {
                // The type and key arguments are ignored, and the room is always rebuilt from the
                // constructor's snapshot.
                return UndoModifyRoom.MakeRoom(_venueViewModel, _containerName, _original);
            }
        }

        internal class UndoRemoveRoom : UndoRemoveCollection
        {
            private IMemento _original;
            private IRoomModel _model;

            public UndoRemoveRoom(IRoomModel model, IVenueElementKey key, PMVenueViewModel vvm)
                : base(key, new Point(), vvm)
            {
                _original = new SerializableMemento();
                _model = model;
                _original.SetState(_model);
            }

            public override bool Execute()
            {
                IVenueObject venueItem;
                // The count is taken once before any removal. The loop walks from the last index
                // down, so removing a later item does not shift the indexes still to visit.
                var _originalItemCount = _model.Items.Count();
                for (var i = _originalItemCount - 1; i >= 0; --i)
                {
                    // RemoveWithUndo may shrink the room faster than the loop counts down; this
                    // guard stops ElementAt from running past the end of the sequence.
                    if (i < _model.Items.Count())
                    {
                        var item = _model.Items.ElementAt(i);
                        venueItem = _venueViewModel.Find(item.Key);
                        // Items with no view model in the venue are skipped rather than removed.
                        if (venueItem != null)
                        {
                            _venueViewModel.RemoveWithUndo(venueItem);
                        }
                    }
                }


                // Each item becomes its own undoable removal before the base command removes the
                // room itself.
                base.Execute();
                return true;
            }

            protected override INodeCollection FactoryCollection(DeviceContainerType type, IVenueElementKey key)
            {
                return UndoModifyRoom.MakeRoom(_venueViewModel, _containerName, _original);
            }
        }

        internal sealed class UndoModifyRoom
        {
            public static INodeCollection MakeRoom(PMVenueViewModel vvm, string containerName, IMemento memento)
            {
                IRoomModel result;
                // The coordinator stays in place only for the deserialization and is released by
                // the using block before the room is renamed and added.
                using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(false)))
                {
                    result = (IRoomModel)memento.GetState();
                }

                // The name stored in the snapshot is replaced by the container name the command
                // holds.
                result.Name = containerName;
                vvm._model.Add(result);
                return result;
            }
        }
    }
}
