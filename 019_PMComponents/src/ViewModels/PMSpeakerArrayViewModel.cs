/*
 * Keeps a speaker-array view model in step with its array model and lays the array out on a venue
 * surface, either as a vertical array or, when stacked on end, as a horizontal one. The
 * constructor subscribes to the model's column and item events and to two singleton mediators,
 * then builds the initial cells. Dispose removes those same handlers once. Each column event
 * shifts the Index of the affected stacks so positions in Stacks match the model's columns. Most
 * handlers finish by raising change notifications so that bound label width, margin and circuiting
 * update. Drag-over and drop handlers turn the pointer position into a column, check whether the
 * dragged devices may be added there, and hand accepted devices to the presenter or the surface.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media.Effects;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using Utilities;
using Utilities.ViewModels;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Windows.Size;
using Rectangle = System.Windows.Shapes.Rectangle;
using SpeakerContainers = Foundation.SpeakerContainers;

#endregion

namespace PMComponents.ViewModels
{
    /// <summary>
    /// Adds array-specific placement, bounds, cardioid toggling and drag/drop handling on top of
    /// the shared speaker collection behaviour.
    /// </summary>
    public class PMSpeakerArrayViewModel : SpeakerCollectionBaseViewModel
    {
        /// <summary>
        /// LabelMaxWidth returns this width when the collection holds no items.
        /// </summary>
        private const double DEFAULT_EMPTY_COLUMN_WIDTH = 600.0;
        /// <summary>
        /// Extra height that ExtendedRectangleBounds adds below the array to leave room for the LAC
        /// buttons.
        /// </summary>
        private const short LACButtonHeight = 10;

        /// <summary>
        /// Kept so that dropped device view models can be moved into this collection's circuit
        /// grid.
        /// </summary>
        private readonly VenueViewPresenter _presenter;
        /// <summary>
        /// Stops a second Dispose call from detaching the handlers again or disposing the base
        /// twice.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Returns the same collection as Stacks under another name for binding.
        /// </summary>
        public BindableCollection<SpeakerStackViewModel> Devices
        {
            get { return Stacks; }
        }

        public enum State
        {
            VerticalArray,
            HorizontalArray,
        }

        /// <summary>
        /// Returns HorizontalArray when IsStackedOnEnd is true and VerticalArray otherwise.
        /// RectangleBounds chooses its bounds calculation from this value.
        /// </summary>
        public State DisplayState
        {
            get
            {
                if (!IsStackedOnEnd)
                {
                    return State.VerticalArray;
                }
                return State.HorizontalArray;
            }
        }

        /// <summary>
        /// Returns null when Model is not a PMArrayModel. The constructor and Dispose dereference
        /// it without a check, so Model is expected to be one.
        /// </summary>
        private PMArrayModel PMModel
        {
            get { return Model as PMArrayModel; }
        }

        #region Constructor
        /// <summary>
        /// Hands every dependency to the base, then builds the two commands and attaches all
        /// handlers before PopulateCells runs. Model events raised while the cells are being built
        /// therefore already reach this view model.
        /// </summary>
        public PMSpeakerArrayViewModel(INodeCollection model, VenueViewPresenter presenter, ISurface parent, IVenueModel venueModel, IPMVenueViewModelFactory viewModelFactory, IEventAggregator events, IIOCardDialogFactory ioCardDialogFactory, IStateMachine stateMachine, IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory stateMachineViewModelFactory, IMasterPanelGalleryViewModel masterPanelGalleryViewModel, IWindowGovernor windowGovernor, Foundation.Interfaces.Controls.IDeviceCount numericPad, IContainerPanelFactory containerPanelFactory, INodeAggregator ncm, INodeEvents nodeEvents, ProductInfoCollection prodInfo, IDiscoveryManager dm, IAssociateAmpsUtility associateAmpsUtility, IArrayConfigViewModelFactory arrayConfigVMFactory)
            : base(model, presenter, parent, venueModel, viewModelFactory, events, ioCardDialogFactory, stateMachine, wpfDeviceScreenManager, stateMachineViewModelFactory, masterPanelGalleryViewModel, windowGovernor, numericPad, containerPanelFactory, ncm, nodeEvents, prodInfo, dm, associateAmpsUtility, arrayConfigVMFactory)
        {
            _presenter = presenter;
            // Each command's CanExecute calls a separate predicate, so WPF can disable the button
            // through the command.
            AmplifyCommand = new RelayCommand(o => OnAmplifyCommand(), o => CanAmplifyCommand());
            MutingCommand = new RelayCommand(o => OnMuteCommand(), o => CanMuteCommand());

            PMModel.ColumnInserted += _model_StackInserted;
            PMModel.ColumnRemoved += _model_StackRemoved;
            PMModel.ItemAdded += SpeakerArray_ItemAdded;
            PMModel.ItemRemoved += SpeakerArray_ItemRemoved;
            PMModel.ColumnResized += _model_ColumnResized;
            PMModel.ItemMoved += _model_ItemMoved;
            PMModel.PropertyChanged += _model_PropertyChanged;
            PMModel.NodesRearranged += _model_NodesRearranged;


            // These are process-wide singletons that outlive this view model, which is why Dispose
            // has to remove the same three handlers.
            NodeCollectionManager.Instance.NodeAddressChanged += Instance_NodeAddressChanged;
            MuteMediator.Instance.MutingChanged += Instance_MutingChanged;
            MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged += Instance_SoloMultipleOrMuteProtectionChanged;

            // Builds the initial stacks and cells from the model's current contents.
            PopulateCells();
        }
        #endregion

        #region OverRider Methods

        /// <summary>
        /// Detaches the same eight model handlers and three singleton handlers that the constructor
        /// attached, then disposes the base. A repeated call returns at once.
        /// </summary>
        public override void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            NodeCollectionManager.Instance.NodeAddressChanged -= Instance_NodeAddressChanged;

            MuteMediator.Instance.MutingChanged -= Instance_MutingChanged;
            MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged -= Instance_SoloMultipleOrMuteProtectionChanged;

            PMModel.ItemAdded -= SpeakerArray_ItemAdded;
            PMModel.ItemRemoved -= SpeakerArray_ItemRemoved;
            PMModel.PropertyChanged -= _model_PropertyChanged;
            PMModel.ColumnInserted -= _model_StackInserted;
            PMModel.ColumnRemoved -= _model_StackRemoved;
            PMModel.ColumnResized -= _model_ColumnResized;
            PMModel.ItemMoved -= _model_ItemMoved;
            PMModel.NodesRearranged -= _model_NodesRearranged;


            // The flag is set before base.Dispose, so a re-entrant call during base disposal also
            // returns early.
            _disposed = true;

            base.Dispose();
        }

        /// <summary>
        /// Picks the bounds calculation that matches DisplayState. The default branch throws only
        /// for a value outside the two declared states.
        /// </summary>
        public override Rect RectangleBounds
        {
            get
            {
                switch (DisplayState)
                {
                    case State.HorizontalArray:
                        return GetHorizontalArrayBounds();
                    case State.VerticalArray:
                        return GetVerticalArrayBounds();
                    default:
                        throw new InvalidEnumArgumentException("Invalid Device state");
                }
            }
        }

        /// <summary>
        /// Returns 128 when the Y axis is not inverted and at least one populated cell in any stack
        /// shows its second circuit bus; otherwise returns 0. RefreshBindingProperties re-notifies
        /// it when circuiting changes.
        /// </summary>
        public int RtJumperColWidth
        {
            get
            {
                if (!InvertYAxis && Stacks != null && Stacks.SelectMany(column => column.Items.OfType<PopulatedSpeakerArrayCellViewModel>(), (column, cell) => cell).Any(c => c.CircuitBusVisibility2 == Visibility.Visible))
                {
                    return 128;
                }

                return 0;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Grid position, as a System.Drawing.Point: (1,0) for a top-device-facing-down rack and
        /// (0,1) for every other orientation.
        /// </summary>
        public Point GridPlacements
        {
            get
            {
                HouseOrientation hOrientation = PMModel.AssociatedRackOrientation;

                if (hOrientation == HouseOrientation.TopDeviceFacingDown)
                {
                    return new Point(1, 0);
                }
                return new Point(0, 1);
            }
        }

        /// <summary>
        /// Maps the rack orientation to a grid position for the LAC buttons. Left-rotated and
        /// bottom-facing-down orientations share (0,2), and any unlisted orientation falls back to
        /// (0,1), the same as top-facing-down.
        /// </summary>
        public Point LacButtonPlacement
        {
            get
            {
                switch (PMModel.AssociatedRackOrientation)
                {
                    case HouseOrientation.TopDeviceFacingDown:
                        return new Point(0, 1);
                    case HouseOrientation.RotatedRightToYAxis:
                        return new Point(1, 1);
                    case HouseOrientation.RotatedLeftToYAxis:
                    case HouseOrientation.BottomDeviceFacingDown:
                        return new Point(0, 2);
                    default:
                        return new Point(0, 1);
                }
            }
        }

        /// <summary>
        /// The add/remove column control sits at (0,0) when the array is stacked on end and at
        /// (1,3) otherwise.
        /// </summary>
        public Point AddRemoveColumnPlacement
        {
            get
            {
                if (IsStackedOnEnd)
                {
                    return new Point(0, 0);
                }
                return new Point(1, 3);
            }
        }

        /// <summary>
        /// Read straight from the model, so it refreshes only when RefreshBindingProperties or a
        /// forwarded model property change notifies it.
        /// </summary>
        public bool NeedsLACButtons
        {
            get { return this.PMModel.IsLACCompatible; }
        }

        public HouseOrientation ArrayHouseOrientation
        {
            get
            {
                return this.PMModel.AssociatedRackOrientation;
            }
        }

        /// <summary>
        /// Keeps the Location and the width of RectangleBounds and adds LACButtonHeight to Height.
        /// For example, a Height of 300 gives an extended height of 310.
        /// </summary>
        public override Rect ExtendedRectangleBounds
        {
            get
            {
                return new Rect(Location, new Size(RectangleBounds.Width, Height + LACButtonHeight));
            }
        }
        #endregion

        #region Labels

        /// <summary>
        /// Adds up, for each column, the width of its widest cell. For example, columns with cell
        /// widths {100, 120} and {80} give 120 + 80 = 200. A column with no cells adds 0. The empty
        /// check looks at _items, not Stacks.
        /// </summary>
        public double LabelMaxWidth
        {
            get
            {
                if (_items == null || _items.Count <= 0)
                {
                    return DEFAULT_EMPTY_COLUMN_WIDTH;
                }

                var width = 0.0;
                foreach (var column in Stacks)
                {
                    var maxWidth = 0.0;
                    foreach (var cell in column.Items)
                    {
                        if (cell.Width > maxWidth)
                        {
                            maxWidth = cell.Width;
                        }
                    }
                    width += maxWidth;
                }
                return width;
            }
        }

        #endregion

        /// <summary>
        /// Re-raises every model property name as this view model's own, so bindings to properties
        /// with the same name refresh. Two names also trigger extra updates.
        /// </summary>
        protected void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(e.PropertyName);
            if (e.PropertyName.Equals("CanBeAmplified"))
            {
                NotifyOfPropertyChange("AmplificationErrorEffect");
            }
            // A circuiting change alters cell circuiting, the values listed in
            // RefreshBindingProperties and the label layout, so all three are refreshed.
            if (e.PropertyName.Equals("CircuitingChanged"))
            {
                UpdateCellCircuiting();
                RefreshBindingProperties();
                NotifyLabelProperties();
            }
        }

        /// <summary>
        /// Lets the base handle muting first, then recolours the circuits to match the new mute
        /// state.
        /// </summary>
        protected override void Instance_MutingChanged(object sender, EventArgs e)
        {
            base.Instance_MutingChanged(sender, e);
            UpdateCircuitColors();
        }

        /// <summary>
        /// Solo or mute protection changes affect cell circuiting, mute visibility and the label
        /// layout, so each is refreshed.
        /// </summary>
        protected void Instance_SoloMultipleOrMuteProtectionChanged(object sendeer, EventArgs e)
        {
            UpdateCellCircuiting();
            NotifyOfPropertyChange(() => MuteVisibility);
            NotifyLabelProperties();
        }

        /// <summary>
        /// Only the first entry of rearrangedDevices is compared with the first stack. For each
        /// position i, the node address that now holds that key is looked up; when it is a
        /// different node, the two entries swap models. For example, if position 0 holds node A but
        /// the key's address is node B, A takes B's model and B takes A's. Both then raise NodeId
        /// and DeviceHeight changes so their views redraw.
        /// </summary>
        private void _model_NodesRearranged(IVenueElementKey[][] rearrangedDevices)
        {
            for (var i = 0; i < rearrangedDevices[0].Length; i++)
            {
                var key = rearrangedDevices[0][i];
                var address = NodeCollectionManager.Instance.GetAddressFromKey(key);
                var index = Stacks[0].NodeAddresses[i];
                var newIndex = Stacks[0].FindNodeAddress(address);

                var deviceModel = index.Model;
                if (newIndex.NodeId != index.NodeId)
                {
                    index.Model = newIndex.Model;
                    newIndex.Model = deviceModel;

                    index.OnPropertyChanged(c => c.NodeId);
                    index.OnPropertyChanged(c => c.DeviceHeight);
                    newIndex.OnPropertyChanged(c => c.NodeId);
                    newIndex.OnPropertyChanged(c => c.DeviceHeight);
                }
            }
        }

        /// <summary>
        /// Disposes and removes the stack at the given index, then moves every later stack down by
        /// one. For example, removing index 1 from 0,1,2,3 leaves 0,1,2. Circuiting and labels are
        /// refreshed even when no stack matches.
        /// </summary>
        private void _model_StackRemoved(ushort index)
        {
            SpeakerStackViewModel viewModel = null;
            if (TryFindColumn(index, ref viewModel))
            {
                viewModel.Dispose();
                Stacks.Remove(viewModel);

                foreach (var stackVm in Stacks)
                {
                    if (stackVm.Index > index)
                    {
                        stackVm.Index -= 1;
                    }
                }
            }
            UpdateCellCircuiting();
            NotifyLabelProperties();
        }

        /// <summary>
        /// Shifts existing stacks at or after index up by one before inserting, so the new stack
        /// keeps its own Index. For example, inserting at 1 into 0,1,2 turns the old 1 and 2 into 2
        /// and 3.
        /// </summary>
        private void _model_StackInserted(int index, ushort rows)
        {
            foreach (SpeakerStackViewModel column in Stacks)
            {
                if (column.Index >= index)
                {
                    column.Index += 1;
                }
            }

            Stacks.Insert(
                index,
                new SpeakerStackViewModel(this, Surface)
                {
                    Index = index,
                    NumRows = rows
                }
            );
            UpdateCellCircuiting();
            NotifyLabelProperties();
        }

        /// <summary>
        /// After the base resizes the column, the row count has changed, so cardioid reversal rules
        /// and label layout are recalculated.
        /// </summary>
        protected override void _model_ColumnResized(int index, int rows)
        {
            base._model_ColumnResized(index, rows);
            UpdateCardioidToggles();
            NotifyLabelProperties();
        }

        /// <summary>
        /// Finds the removed item's view model by key, releases it through the factory and drops it
        /// from _items. The cell at the given row is then replaced with an empty cell. Stacks is
        /// indexed by column without a range check.
        /// </summary>
        private void SpeakerArray_ItemRemoved(IVenueItem item, int column, int row)
        {
            var containedItem = _items.FirstOrDefault(o => o.Key.Equals(item.Key));
            if (containedItem != null)
            {
                _viewModelFactory.Release(containedItem);
                _items.Remove(containedItem);
            }

            ResetCardioids(column);


            Stacks[column].ReplaceWithEmptyCell(row);


            NotifyOfPropertyChange(() => IsConfigurable);
            NotifyOfPropertyChange(() => DevicesHeight);
            NotifyLabelProperties();
        }

        /// <summary>
        /// Creates the view model at position _items.Count, which appends it, and places it in the
        /// given row. Rear-firing is reset for that column before UpdateCardioidToggles
        /// recalculates which devices may be reversed.
        /// </summary>
        private void SpeakerArray_ItemAdded(IVenueItem item, int column, int row)
        {
            var viewModel = CheckCreateAndInsertViewModel(item, _items.Count);
            Stacks[column].AddItem(viewModel, row);
            NotifyOfPropertyChange(() => DevicesHeight);
            ResetCardioids(column);
            UpdateCardioidToggles();

            UpdateDeviceProperties();

            NotifyLabelProperties();
            NotifyOfPropertyChange(() => IsConfigurable);
        }

        /// <summary>
        /// Label width and margin both depend on cell sizes and circuiting, so they are always
        /// notified together.
        /// </summary>
        private void NotifyLabelProperties()
        {
            NotifyOfPropertyChange(() => LabelMaxWidth);
            NotifyOfPropertyChange(() => LabelMargin);
        }

        /// <summary>
        /// Runs only when the array is mirrored and device-count-change actions are not suspended.
        /// It clears IsRearFiring on the device in every populated slot from 0 to NumRows - 1 of
        /// the column.
        /// </summary>
        private void ResetCardioids(int column)
        {
            if (IsMirrored && !SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.ViewModelDeviceCountChanged))
            {
                for (var i = 0; i < Stacks[column].NumRows; i++)
                {
                    var cell = Stacks[column].Items.FirstOrDefault(x => x.Slot == i) as PopulatedSpeakerArrayCellViewModel;
                    if (cell != null)
                    {
                        var deviceVM = cell.Model as IPMDeviceBaseViewModel;
                        if (deviceVM != null)
                        {
                            deviceVM.IsRearFiring = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The changed key is not used: every cell in every stack re-notifies its NodeAddress.
        /// </summary>
        private void Instance_NodeAddressChanged(IVenueElementKey nodeKey)
        {
            foreach (var cell in Stacks.SelectMany(column => column.Items))
            {
                cell.NotifyOfPropertyChange(() => cell.NodeAddress);
            }
        }

        /// <summary>
        /// Notifies the properties that depend on circuiting and powering, and that the model
        /// itself does not announce by name.
        /// </summary>
        private void RefreshBindingProperties()
        {
            NotifyOfPropertyChange(() => HasPoweredSpeakers);
            NotifyOfPropertyChange(() => AmplificationErrorEffect);
            NotifyOfPropertyChange(() => IsEmpty);
            NotifyOfPropertyChange(() => IsUsingArrayFrame);
            NotifyOfPropertyChange(() => NeedsLACButtons);
            NotifyOfPropertyChange(() => MuteVisibility);
            NotifyOfPropertyChange(() => ShowConfigureArray);
            NotifyOfPropertyChange(() => ShowAmplifyArray);
            NotifyOfPropertyChange(() => RtJumperColWidth);
        }

        /// <summary>
        /// Opens the configuration dialog owned by the main window, then runs the base handling.
        /// Afterwards each aliased array view model re-notifies its amplification error effect,
        /// since configuring may change whether it can be amplified.
        /// </summary>
        public override void OnConfigureButtonClicked(object source, EventArgs e)
        {
            ConfigureArray(Application.Current.MainWindow, this);
            base.OnConfigureButtonClicked(source, e);
            foreach (var aliasedVm in GetAliasedViewModels())
            {
                var vm = aliasedVm as PMSpeakerArrayViewModel;
                if (vm != null)
                {
                    vm.NotifyOfPropertyChange(() => AmplificationErrorEffect);
                }
            }
        }

        /// <summary>
        /// Returns the first stack's LAC command, or null when there are no stacks.
        /// </summary>
        public ICommand ConfigureLacCommand
        {
            get
            {
                if (Stacks == null || Stacks.Count <= 0)
                {
                    return null;
                }
                return Stacks[0].ConfigureLacCommand;
            }
        }

        /// <summary>
        /// Collects the LAC helper's aliased items, including the helper itself, then removes that
        /// column's own helper so that only the other aliased columns are returned.
        /// </summary>
        public override List<IConfigByLAC> GetAliasedColumns(int columnNumber)
        {
            List<IConfigByLAC> configItems = PMModel.GetLacColumnHelper(columnNumber).GetAliasedItemsAndSelf();
            configItems.Remove(PMModel.GetLacColumnHelper(columnNumber));

            return configItems;
        }

        /// <summary>
        /// Casts to NodeCollection so that its CanAdd overload for a venue item is called.
        /// </summary>
        internal bool CanAdd(IVenueItem item)
        {
            return ((NodeCollection)PMModel).CanAdd(item);
        }

        /// <summary>
        /// Returns false when the data carries no product info. allowLines is set from the first
        /// device's container constraint: HorizontalOnly allows lines only when the Y axis is
        /// inverted, VerticalOrHorizontal leaves it false, and any other constraint sets it true.
        /// That value is returned only if all dragged products are equal and the model accepts that
        /// many of them in the column.
        /// </summary>
        internal bool CanAdd(IDataObject dataObject, int column)
        {
            List<IProductInfo> products = VenueContainerModel.GetProductInfo(dataObject);
            if (products == null || products.Count == 0)
            {
                return false;
            }

            var allowLines = false;
            var device = products[0].DeviceInfo;
            SpeakerContainers container = device.PMSpeakerContainerConstraint;
            var model = new SpeakerModel(device.Model);
            switch (container)
            {
                case SpeakerContainers.HorizontalOnly:
                    allowLines = InvertYAxis;
                    break;
                case SpeakerContainers.VerticalOrHorizontal:
                    break;
                default:
                    allowLines = true;
                    break;
            }

            // When stacked on end, a column that already holds a speaker model accepts only the
            // model found in its first slot.
            if (IsStackedOnEnd && CircuitGridModel.GNCSpeakerModels[column].Any(n => n != null) && CircuitGridModel.GNCSpeakerModels[column][0] != model)
            {
                return false;
            }

            if (products.All(product => product.Equals(products[0])) && PMModel.CanAdd(products[0].ContainerType, products[0].DeviceInfo.Model, column, products.Count))
                return allowLines;
            return false;
        }

        /// <summary>
        /// Runs separately for each stack. It groups consecutive populated cells whose device is a
        /// sub model into runs. A populated non-sub device ends the current run, while empty cells
        /// and cells without a device view model are skipped and do not break it. For example,
        /// slots 0 sub, 1 sub, 2 full and 3 sub give the runs [0,1] and [3].
        /// </summary>
        public void UpdateCardioidToggles()
        {
            foreach (var stack in Stacks)
            {
                List<List<int>> lines = new List<List<int>>();
                List<int> currentLine = new List<int>();
                foreach (var cell in stack.Items)
                {
                    var cell2 = cell as PopulatedSpeakerArrayCellViewModel;
                    if (cell2 != null)
                    {
                        var device = cell2.Model;
                        var deviceBaseVm = device as IPMDeviceBaseViewModel;
                        if (deviceBaseVm != null)
                        {
                            if (SpeakerModel.IsSubModel(deviceBaseVm.DeviceInfo.Model))
                            {
                                currentLine.Add(cell.Slot);
                            }
                            else if (currentLine.Count > 0)
                            {
                                lines.Add(currentLine);
                                currentLine = new List<int>();
                            }
                        }
                    }
                }
                if (currentLine.Count > 0)
                {
                    lines.Add(currentLine);
                }

                foreach (var line in lines)
                {
                    for (int i = 0; i < line.Count; i++)
                    {
                        // Items is indexed by slot number, so a cell's slot is treated as its
                        // position in Items.
                        var cell = stack.Items[line[i]] as PopulatedSpeakerArrayCellViewModel;
                        if (cell != null && cell.Model != null)
                        {
                            // && binds tighter than ||, so the value is true for the first cell of
                            // a run, or for the last cell when the Y axis is not inverted or the
                            // array is stacked on end. For example, a run of three with an
                            // inverted Y axis that is not stacked on end yields true only at i =
                            // 0. A single-cell run is always true.
                            bool allowReverse = i == 0 || i == line.Count - 1 && (InvertYAxis == false || IsStackedOnEnd);
                            var vm = cell.Model as IPMDeviceBaseViewModel;
                            if (vm != null)
                            {
                                vm.CantReverseDevice = allowReverse;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the border's actual rendered size as the bounds at origin (0,0) and refreshes
        /// the label layout that depends on it.
        /// </summary>
        public void ArrayBorder_SizeChanged(object sender, RoutedEventArgs e)
        {
            var fwe = sender as FrameworkElement;
            if (fwe != null)
            {
                ActualRectangleBounds = new Rect(new Size(fwe.ActualWidth, fwe.ActualHeight));
            }
            NotifyLabelProperties();
        }

        /// <summary>
        /// Rejects the drag when no column can be resolved. Otherwise it allows a move unless the
        /// base DragOver does not handle it and the dragged content fails the checks. Wrapped
        /// device views are checked one by one, and raw data is checked with the column-aware
        /// CanAdd. The event is always marked handled.
        /// </summary>
        public void SpeakerArrayDragOver(UIElement view, DragEventArgs e)
        {
            var column = -1;
            var row = -1;
            if (TryGetColumnRow(e, out column, out row))
            {
                e.Effects = DragDropEffects.Move;
                if (!DragOver(view, e))
                {
                    var deviceViewModels = e.Data.GetData((typeof(DragDropWrapper)).ToString()) as DragDropWrapper;
                    if (deviceViewModels != null)
                    {
                        foreach (var item in deviceViewModels.Items)
                        {
                            var view2 = item.SourceElement as IDeviceView;
                            if (view2 != null)
                            {
                                if (!CanAdd(view2.DeviceViewModel.Model))
                                {
                                    e.Effects = DragDropEffects.None;
                                    break;
                                }
                                var venueDevice = view2.DeviceViewModel.Model;
                                if (venueDevice != null)
                                {
                                    // LocationHint is written during drag-over, before the
                                    // aliasing check, so a rejected device keeps the hinted column
                                    // and row.
                                    venueDevice.LocationHint = new Point(column, row);
                                    // A device already held by any aliased view model of this
                                    // array is rejected.
                                    if (GetAliasedViewModels().Any(x => x.Model.Contains(venueDevice)) || !CanAdd(view2.DeviceViewModel.Model))
                                    {
                                        e.Effects = DragDropEffects.None;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (!CanAdd(e.Data, column))
                    {
                        e.Effects = DragDropEffects.None;
                    }
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Does nothing when no column can be resolved. Raw data with no wrapper is added through
        /// the surface at the resolved position. Wrapped devices not already in this array get a
        /// LocationHint and are moved into the circuit grid in a single presenter call. The mode
        /// check runs after either path.
        /// </summary>
        public void DropItems(DragDropWrapper wrapper, DragEventArgs e)
        {
            var column = -1;
            var row = -1;
            if (TryGetColumnRow(e, out column, out row))
            {
                if (wrapper == null)
                {
                    if (CanAdd(e.Data, column))
                    {
                        Surface.AddDroppedItem(e.Data, Key, new DefaultNextPosition(new System.Windows.Point(column, row)).NextPosition(null));
                        TrySetVTX_V20ActiveMode();
                    }
                    e.Handled = true;
                    return;
                }

                var deviceViewModel = new List<IDeviceViewModel>();
                foreach (var item in wrapper.Items)
                {
                    var view = item.SourceElement as IDeviceView;
                    if (view != null)
                    {
                        if (!ContainedDeviceVMs.Contains(view.DeviceViewModel))
                        {
                            view.DeviceViewModel.Model.LocationHint = new Point(column, row);
                            deviceViewModel.Add(view.DeviceViewModel);
                        }
                        e.Handled = true;
                    }
                }

                if (deviceViewModel.Count > 0)
                {
                    _presenter.MoveElementsToCollection(deviceViewModel, CircuitGridModel);
                }
                TrySetVTX_V20ActiveMode();
            }
        }

        /// <summary>
        /// Finds the column in one of two ways: from the SpeakerCellViewModel of the nearest
        /// ListBoxItem ancestor, or, when there is no such ancestor, from the circuit of a bandpass
        /// control under the pointer. Row is always 0 on success; on failure both values are -1. A
        /// ListBoxItem whose DataContext is not a speaker cell gives failure without trying the
        /// bandpass route.
        /// </summary>
        private bool TryGetColumnRow(DragEventArgs e, out int column, out int row)
        {
            var fwe = e.OriginalSource as FrameworkElement;
            if (fwe != null)
            {
                var lbi = new VisualTreeUtility(fwe).TryFindParent<System.Windows.Controls.ListBoxItem>();
                var bandVm = fwe.DataContext as BandpassControlViewModel;
                if (lbi != null)
                {
                    var venueDevice = lbi.DataContext as SpeakerCellViewModel;
                    if (venueDevice != null)
                    {
                        column = venueDevice.Location.X;
                        row = 0;
                        return true;
                    }
                }
                else if (bandVm != null && bandVm.Circuit != null)
                {
                    var circuit = bandVm.Circuit;
                    if (circuit != null)
                    {
                        column = GetColumnForCircuitId(circuit.Id);
                        row = 0;
                        return true;
                    }
                }
            }
            column = -1;
            row = -1;
            return false;
        }

        /// <summary>
        /// Called after drops. When the circuit grid reports HasVTX_V20 and contains either of the
        /// two listed models, its mode is set to ActiveMode.
        /// </summary>
        private void TrySetVTX_V20ActiveMode()
        {
            var template = CircuitGridModel;
            if (template.HasVTX_V20() && template != null)
            {
                var allModels = template.GetAllModels();
                if (allModels.Contains(SpeakerModels.VTX_V25_II) || allModels.Contains(SpeakerModels.VTX_V25_II_CS))
                {
                    CircuitGridModel.VTX_V20Mode = VTX_V20Modes.ActiveMode;
                }
            }
        }
    }
}
