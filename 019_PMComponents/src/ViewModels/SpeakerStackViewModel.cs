/*
 * Holds one column of speaker cells in an array or distributed fill, keeping each cell's location
 * and the cell list in step with the column index and row count. Every change to the list goes
 * through a path that removes any cell at the target row first. After that, SortByRow reorders the
 * list by slot. Populated cells add their node address wrapper to NodeAddresses, and removal
 * disposes it. Setting NumRows pads free rows with empty cells. The stack reuses the owning
 * collection's state machine, subscribes to two pre-show modes at construction, and Dispose
 * unsubscribes them once. Two relay commands open the LAC through the venue when it supports that.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;
using Utilities.ViewModels;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;
using PMComponents.Views;

namespace PMComponents.ViewModels
{
    public class SpeakerStackViewModel : Caliburn.Micro.PropertyChangedBase, IHandleModeChanged<IModeChangedMessage>, IDisposable, IBlockMouseCapture
    {
        public IStateMachine StateMachine 
        {
            get
            {
                // Read from the owning collection on every access; the constructor subscribes to
                // it and Dispose unsubscribes from it.
                return _arrayViewModel.StateMachine;
            }
        }

        public System.Windows.Media.Brush Foreground { get; set; } = System.Windows.Media.Brushes.White;

        public SpeakerStackViewModel(SpeakerCollectionBaseViewModel arrayViewModel, IPMVenueViewModel pmVenueViewModel)
        {
            _items = new BindableCollection<SpeakerCellViewModel>();
            // The read-only wrapper views the same _items instance, so bindings on Items see every
            // add, move and remove.
            _readOnlyWrapper = new ReadOnlyObservableCollection<SpeakerCellViewModel>(_items);
            NodeAddresses = new ObservableCollection<NodeAddressWrapper>();
            _arrayViewModel = arrayViewModel;
            _pmVenueViewModel = pmVenueViewModel;            

            _arrayViewModel.StateMachine.Subscribe(this, PMPreShowWorkflow.ProgramOptionsSetting);
            _arrayViewModel.StateMachine.Subscribe(this, PMPreShowWorkflow.ScreenDesignActive);
        }

        public void Dispose()
        {            
            // The guard makes a second Dispose a no-op, so the mode unsubscriptions run once.
            if (!_disposed)
            {
                StateMachine.Unsubscribe(this, PMPreShowWorkflow.ProgramOptionsSetting);
                StateMachine.Unsubscribe(this, PMPreShowWorkflow.ScreenDesignActive);
                _disposed = true;
            }
        }

        public void Handle(IModeChangedMessage message)
        {
            NotifyOfPropertyChange(() => StateMachine);
        }

        #region Methods

        /// <summary>
        /// Adds a device view model to this stack of speakers.
        /// </summary>
        /// <param name="viewModel">The viewmodel for the device</param>
        /// <param name="slot">The slot in which to add the device</param>
        public void AddItem(IVenueObject viewModel, int slot)
        {
            // remove any cell at the same location
            RemoveCellViewModel(_items.FirstOrDefault(x => x.Location.Equals(new System.Drawing.Point(Index, slot))));

            // The cell type follows the owning collection's runtime type: a speaker array or a
            // distributed fill. The device model is null when the venue object is not an
            // IDeviceViewModel.
            SpeakerCellViewModel newItem = null;

            var deviceModel = viewModel as IDeviceViewModel;
            if (_arrayViewModel is PMSpeakerArrayViewModel)
                newItem = new PopulatedSpeakerArrayCellViewModel(_arrayViewModel, deviceModel, Index, slot, NumRows, StateMachine);
            else if (_arrayViewModel is DistributedFillViewModel)
                newItem = new PopulatedDistributedCellViewModel(_arrayViewModel, deviceModel, Index, slot, NumRows, StateMachine);            

            _items.Add(newItem);

            // Sorting happens before the node address is registered, so Items is already in slot
            // order when NodeAddresses changes.
            SortByRow();

            if (newItem != null && newItem.NodeAddress != null)
                NodeAddresses.Add(newItem.NodeAddress);
        }

        /// <summary>
        /// Adds a cell view model.
        /// </summary>
        /// <param name="cell"></param>
        public void AddItem(SpeakerCellViewModel cell)
        {
            // Unlike the other overload, this one keeps the caller's cell. It takes the row from
            // cell.Location.Y and forces its column to this stack's Index.
            TelnetLog.Assert(!ReferenceEquals(cell, null));

            // Remove any cell at the same location
            RemoveCellViewModel(_items.FirstOrDefault(x => x.Location.Equals(new System.Drawing.Point(Index, cell.Location.Y))));

            // Set the proper location
            cell.Location = new System.Drawing.Point(Index, cell.Location.Y);
            _items.Add(cell);

            SortByRow();

            if (cell.NodeAddress != null)
                NodeAddresses.Add(cell.NodeAddress);
        }

        #endregion

        #region Overridden properties

        public System.Windows.Controls.Orientation LacPanelOrientation
        {
            get
            {
                // Only a horizontal rack lays the panel out horizontally; every other orientation
                // is vertical.
                return _arrayViewModel.AssociatedRackOrientation == HouseOrientation.Horizontal ? Orientation.Horizontal : Orientation.Vertical;
            }
        }

        public Transform LacPanelRotation
        {
            get
            {
                // Down turns the panel -90 degrees, while Horizontal, Left and Right turn it +90.
                // Any other orientation is left unrotated.
                switch (_arrayViewModel.AssociatedRackOrientation)
                {
                    case HouseOrientation.Down:
                        return new RotateTransform(-90);

                    case HouseOrientation.Horizontal:
                    case HouseOrientation.Left:
                    case HouseOrientation.Right:
                        return new RotateTransform(90);
                }

                return Transform.Identity;
            }
        }

        public System.Drawing.Point LacButtonsPosition
        {
            get
            {
                // The LAC buttons and the GSoE column take opposite positions, (0,0) and (1,0),
                // and swap for a horizontal rack.
                return _arrayViewModel.AssociatedRackOrientation == HouseOrientation.Horizontal ? new System.Drawing.Point(0, 0) : new System.Drawing.Point(1, 0);
            }
        }

        public System.Drawing.Point GsoeColumnPosition
        {
            get
            {
                return _arrayViewModel.AssociatedRackOrientation == HouseOrientation.Horizontal ? new System.Drawing.Point(1, 0) : new System.Drawing.Point(0, 0);
            }
        }

        public void ReplaceWithEmptyCell(int row)
        {
            // remove the existing cell
            RemoveCellViewModel(_items.FirstOrDefault(x => x.Location.Equals(new System.Drawing.Point(Index, row))));

            // default to an empty cell
            var emptyCell = new SpeakerCellViewModel(_arrayViewModel, null, Index, row, NumRows);
            _items.Add(emptyCell);

            SortByRow();
        }

        /// <summary>
        /// Removes a cell view model.
        /// </summary>
        /// <param name="existingItem"></param>
        private void RemoveCellViewModel(SpeakerCellViewModel existingItem)
        {
            if (ReferenceEquals(existingItem, null))
                return;

            if (existingItem.NodeAddress != null)
            {
                // The wrapper is removed from NodeAddresses and then disposed, so no lookup
                // returns a disposed wrapper.
                NodeAddresses.Remove(existingItem.NodeAddress);
                if (existingItem.NodeAddress != null)
                    existingItem.NodeAddress.Dispose();
            }                

            _items.Remove(existingItem);
            SortByRow();
        }

        /// <summary>
        /// Sorts the items by row.
        /// </summary>
        private void SortByRow()
        {
            // OrderBy is stable, so cells with equal slots keep their relative order. Move raises
            // move notifications rather than rebuilding the list. Example: slots [2, 0, 1] become
            // [0, 1, 2] through successive moves.
            var sorted = _items.OrderBy(i => i.Slot).ToList();
            foreach (var cell in sorted)
                _items.Move(_items.IndexOf(cell), sorted.IndexOf(cell));
        }

        /// <summary>
        /// Finds the appropriate NodeAddressWrapper for the specified address.
        /// </summary>
        /// <param name="address">The address to look for</param>
        /// <returns>NodeAddressWrapper for the device at the specified address or null</returns>
        public NodeAddressWrapper FindNodeAddress(ushort address)
        {
            return NodeAddresses.FirstOrDefault(nodeAddrW => nodeAddrW.NodeId == address);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the speaker cells.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ReadOnlyObservableCollection<SpeakerCellViewModel> Items
        {
            get
            {
                return _readOnlyWrapper;
            }
        }

        public bool InvertYAxis { get { return _arrayViewModel.InvertYAxis; } }

        /// <summary>
        /// Gets or sets the number of rows.
        /// </summary>
        public ushort NumRows
        {
            get
            {
                return _numRows;
            }
            set
            {
                if (_numRows == value)
                    return;
                _numRows = value;

                // One flag per row in the new count; it records which rows are still occupied
                // after the trimming below.
                var itemSlots = new bool[_numRows];
                // Walks backwards because each removal shifts later indexes. Only plain empty
                // cells (exact type SpeakerCellViewModel) beyond the new count are removed;
                // populated cells stay.
                for (var i = Items.Count - 1; i >= 0; i--)
                {
                    if (_items[i].Slot >= _numRows && _items[i].GetType() == typeof(SpeakerCellViewModel))
                        RemoveCellViewModel(_items[i]); 
                }

                foreach (var item in _items)
                {
                    // A populated cell with a slot at or beyond the new row count stays, but
                    // marks no row.
                    if (item.Slot < itemSlots.Length)
                        itemSlots[item.Slot] = true;
                    // Every remaining cell, including out-of-range populated ones, gets the new
                    // stack height.
                    item.StackHeight = _numRows;
                }

                // Free rows get empty cells. Example: growing from 4 to 6 rows with cells at slots
                // 0-3 adds empty cells at 4 and 5; shrinking back removes those two.
                for (ushort i = 0; i < itemSlots.Length; i++)
                {
                    if (!itemSlots[i])
                        _items.Add(new SpeakerCellViewModel(_arrayViewModel, null, _index, i, itemSlots.Length));
                }

                NotifyOfPropertyChange(() => NumRows);
            }
        }

        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        public int NumColumns
        {
            get
            {
                return _numColumns;
            }
            set
            {
                if (_numColumns != value)
                {
                    _numColumns = value;
                    NotifyOfPropertyChange(() => NumColumns);
                }
            }
        }

        public ObservableCollection<NodeAddressWrapper> NodeAddresses { get; private set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    // Each cell keeps its row and takes the new column, so lookups by (Index, row)
                    // in AddItem and ReplaceWithEmptyCell keep matching.
                    foreach (var item in _items)
                    {
                        item.Location = new System.Drawing.Point(_index, item.Location.Y);
                    }
                    NotifyOfPropertyChange(() => Index);
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Configure the speaker's LAC 
        /// </summary>
        public ICommand ConfigureLacCommand
        {
            get
            {
                // Created on first read and cached, so bindings share one command instance.
                return _configureLacCommand ?? (_configureLacCommand = new RelayCommand(param => ConfigureLac(), param => CanExecuteConfigureLac()));
            }
        }

        public void ConfigureLac()
        {
            // Does nothing when the venue view model does not implement ISupportLAC.
            // CanExecuteConfigureLac only checks for null, so the command can stay enabled in that
            // case.
            var supportsLAC = _pmVenueViewModel as TELTANEX.VALRIBEX.Storage.Interfaces.ISupportLAC;
            if (supportsLAC != null)
            {
                supportsLAC.LaunchLacInConfigureMode(_arrayViewModel, Index);
            }
        }

        private bool CanExecuteConfigureLac()
        {
            return (_pmVenueViewModel != null);
        }

        /// <summary>
        /// Launch the speaker's LAC in array shading mode
        /// </summary>
        public ICommand ArrayShadingLacCommand
        {
            get
            {
                return _arrayShadingCommand ?? (_arrayShadingCommand = new RelayCommand(param => ArrayShadingLac(), param => CanExecuteArrayShadingLac()));
            }
        }

        public void ArrayShadingLac( )
        {
            var supportsLAC = _pmVenueViewModel as TELTANEX.VALRIBEX.Storage.Interfaces.ISupportLAC;
            if (supportsLAC != null)
            {
                supportsLAC.LaunchLacInArrayShadingMode(_arrayViewModel, Index);
            }
        }

        private bool CanExecuteArrayShadingLac()
        {
            // Shading needs the array's model and at least one populated speaker array cell;
            // distributed fill cells never qualify.
            if ((_arrayViewModel == null) || (_arrayViewModel.Model == null))
                return false;
            var items = _items.OfType<PopulatedSpeakerArrayCellViewModel>().ToList();
            var nItems = items.Count;
            if (nItems == 0)
                return false;
            return true;
        }
        #endregion

        #region Fields

        private readonly SpeakerCollectionBaseViewModel _arrayViewModel;
        private readonly IPMVenueViewModel _pmVenueViewModel;

        // A scratchable collection for adding items 
        private readonly BindableCollection<SpeakerCellViewModel> _items;
        private readonly ReadOnlyObservableCollection<SpeakerCellViewModel> _readOnlyWrapper;

        private bool _disposed;
        private ushort _numRows;
        private int _numColumns;
        private int _index;

        private ICommand _configureLacCommand;
        private ICommand _arrayShadingCommand;

        #endregion
    }
}
