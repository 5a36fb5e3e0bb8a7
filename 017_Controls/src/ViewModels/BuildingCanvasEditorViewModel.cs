/*
 * Exposes the grid row and column counts of the building that is the layer conductor's active
 * item, for binding. Setting a count creates an undo command and hands it to
 * Caretaker.Instance.ExecuteAdd. The command holds the building's key and re-finds the building in
 * the venue model whenever it runs. After applying a value, the command calls NotifyOfGridChanged
 * so bound views reread both counts. Workspace change messages trigger the same refresh, and
 * ReorderFloors opens a floor sorting dialog for the current building.
 */
using Caliburn.Micro;
using System.Linq.Expressions;
using Foundation;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    public class BuildingCanvasEditorViewModel : ViewAware, IBuildingCanvasEditor, IHandle<WorkspaceChangedMessage>
    {
        private readonly ILayerConductor _layerConductor;
        private readonly IVenueModel _venueModel;
        private readonly IEventAggregator _events;
        private readonly IWindowGovernor _windowGovernor;

        private bool _isGridColumnsFocused;
        private bool _isGridRowsFocused;

        public BuildingCanvasEditorViewModel(ILayerConductor layerConductor, IVenueModel venueModel, IEventAggregator events, IWindowGovernor windowGovernor)
        {
            _layerConductor = layerConductor;
            _venueModel = venueModel;
            _events = events;
            _windowGovernor = windowGovernor;

            _events.Subscribe(this);
        }

        /// <summary>
        /// Called by the undo commands and by Handle, so views refresh whether a change came from
        /// editing, undo, redo or a workspace switch.
        /// </summary>
        public void NotifyOfGridChanged()
        {
            NotifyOfPropertyChange(() => GridRows);
            NotifyOfPropertyChange(() => GridColumns);
        }

        public IBuildingModel CurrentBuilding
        {
            get { return _layerConductor.ActiveItem as IBuildingModel; }
        }

        public bool IsGridRowsFocused
        {
            get { return _isGridRowsFocused; }
            set
            {
                _isGridRowsFocused = value;
                NotifyOfPropertyChange(() => IsGridRowsFocused);
            }
        }

        public bool IsGridColumnsFocused
        {
            get { return _isGridColumnsFocused; }
            set
            {
                _isGridColumnsFocused = value;
                NotifyOfPropertyChange(() => IsGridColumnsFocused);
            }
        }

        /// <summary>
        /// Reads 0 when no building is active.
        /// </summary>
        public uint GridRows
        {
            get
            {
                return CurrentBuilding != null ? CurrentBuilding.GridRows : 0;
            }
            set
            {
                // Zero and unchanged values create no command. The notification below still fires,
                // so a binding that pushed 0 reads back the building's existing count.
                if (CurrentBuilding.GridRows != value && value != 0)
                {
                    // The current count is captured as the old value before the change, so
                    // Unexecute can restore it.
                    Caretaker.Instance.ExecuteAdd(new UndoChangeGridRows(CurrentBuilding.GridRows, value, CurrentBuilding.Key, this, _venueModel));
                }
                NotifyOfPropertyChange(() => GridRows);
            }
        }

        public uint GridColumns
        {
            get
            {
                return CurrentBuilding != null ? CurrentBuilding.GridColumns : 0;
            }
            set
            {
                if (CurrentBuilding.GridColumns != value && value != 0)
                {
                    Caretaker.Instance.ExecuteAdd(new UndoChangeGridColumns(CurrentBuilding.GridColumns, value, CurrentBuilding.Key, this, _venueModel));
                }
                NotifyOfPropertyChange(() => GridColumns);
            }
        }

        /// <summary>
        /// Base for the undoable grid edits. Subclasses only choose which property ChangeGridValue
        /// writes. Execute and Unexecute both return true after applying the new or old value.
        /// </summary>
        private abstract class UndoChangeGrid : ICommand
        {
            private uint _oldValue;
            private uint _newValue;

            private IVenueElementKey _buildingKey;
            private IBuildingCanvasEditor _buildingCanvasEditor;
            private IVenueModel _venueModel;

            protected abstract void ChangeGridValue(uint value);

            public UndoChangeGrid(uint oldValue, uint newValue, IVenueElementKey buildingKey, IBuildingCanvasEditor buildingCanvasEditor, IVenueModel venueModel)
            {
                _oldValue = oldValue;
                _newValue = newValue;
                _buildingKey = buildingKey;
                _buildingCanvasEditor = buildingCanvasEditor;
                _venueModel = venueModel;
            }

            public bool Execute()
            {
                ChangeGridValue(_newValue);
                _buildingCanvasEditor.NotifyOfGridChanged();
                return true;
            }

            public bool Unexecute()
            {
                ChangeGridValue(_oldValue);
                _buildingCanvasEditor.NotifyOfGridChanged();
                return true;
            }

            /// <summary>
            /// Looks the building up by key on every access rather than holding a reference, and
            /// asserts through TelnetLog when it is not found.
            /// </summary>
            protected IBuildingModel Building
            {
                get
                {
                    var building = _venueModel.Find(_buildingKey) as IBuildingModel;
                    TelnetLog.Assert(building != null, "Cannot find building for grid undo");

                    return building;
                }
            }
        }

        private class UndoChangeGridColumns : UndoChangeGrid
        {
            public UndoChangeGridColumns(uint oldValue, uint newValue, IVenueElementKey buildingKey, IBuildingCanvasEditor buildingCanvasEditor, IVenueModel venueModel)
                : base(oldValue, newValue, buildingKey, buildingCanvasEditor, venueModel)
            {
            }

            protected override void ChangeGridValue(uint value)
            {
                Building.GridColumns = value;
            }
        }

        private class UndoChangeGridRows : UndoChangeGrid
        {
            public UndoChangeGridRows(uint oldValue, uint newValue, IVenueElementKey buildingKey, IBuildingCanvasEditor buildingCanvasEditor, IVenueModel venueModel)
                : base(oldValue, newValue, buildingKey, buildingCanvasEditor, venueModel)
            {
            }

            protected override void ChangeGridValue(uint value)
            {
                Building.GridRows = value;
            }
        }

        /// <summary>
        /// A workspace change can swap the active building, so both counts are re-raised.
        /// </summary>
        public void Handle(WorkspaceChangedMessage message)
        {
            NotifyOfGridChanged();
        }

        public void ReorderFloors()
        {
            if (CurrentBuilding != null)
            {
                var viewModel = new FloorSorterViewModel(CurrentBuilding, _venueModel);
                _windowGovernor.ShowDialog(viewModel, null, viewModel.DialogOptions());
            }
        }
    }
}
