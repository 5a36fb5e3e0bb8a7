/*
 * A view model for a distributed-fill container of speaker stacks. It turns changes on the model
 * into cell updates and property-change notices for the view, and computes its size, label width
 * and rack offset from cell widths. The constructor subscribes to the model and to singleton
 * node-address and mute events, and builds the cells. Dispose detaches those handlers and disposes
 * the contained device view models. Drag-over and drop accept either raw data objects, which are
 * added through the venue view model, or dragged device views, which are moved in through the
 * presenter.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Effects;
using Caliburn.Micro;
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using Utilities;
using Utilities.ViewModels;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

#endregion

namespace PMComponents.ViewModels
{
    public class DistributedFillViewModel : SpeakerCollectionBaseViewModel, IDistributedFillViewModel
    {
        /// <summary>
        /// NameLabelWidth uses this width when the fill is empty.
        /// </summary>
        private const double EMPTY_DISTRIBUTED_FILL_WIDTH = 600;
        /// <summary>
        /// NameLabelWidth adds this padding once per stack. SuggestedRackOffset declares its own
        /// local constant with the same name and value, and adds it once per cell.
        /// </summary>
        private const double PADDING_ON_BOTH_SIDES_OF_DEVICE = 60;
        private readonly VenueViewPresenter _presenter;
        private CircuitIndications _circuitIndication = CircuitIndications.Normal;
        private Visibility _circuitVisibility;

        public readonly DistributedFill DFModel;

        public DistributedFillViewModel(DistributedFill model,
            ObservableCollection<NodeAddressWrapper> nodeAddresses, VenueViewPresenter presenter,
            ISurface parent,
            IVenueModel venueModel, IPMVenueViewModelFactory viewModelFactory,
            IEventAggregator events, IIOCardDialogFactory ioCardDialogFactory, IStateMachine stateMachine,
            IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory stateMachineViewModelFactory,
            IMasterPanelGalleryViewModel masterPanelGalleryViewModel, IWindowGovernor windowGovernor,
            Foundation.Interfaces.Controls.IDeviceCount numericPad, IContainerPanelFactory containerPanelFactory,
            INodeAggregator ncm, INodeEvents nodeEvents, ProductInfoCollection prodInfo, IDiscoveryManager dm, IAssociateAmpsUtility associateAmpsUtility,IArrayConfigViewModelFactory arrayConfigVMFactory)
            : base(
                model, presenter, parent, venueModel, viewModelFactory, events, ioCardDialogFactory, stateMachine,
                wpfDeviceScreenManager, stateMachineViewModelFactory,
                masterPanelGalleryViewModel, windowGovernor, numericPad, containerPanelFactory, ncm, nodeEvents,
                prodInfo, dm, associateAmpsUtility, arrayConfigVMFactory)
        {
            DFModel = model;
            _presenter = presenter;
            AmplifyCommand = new RelayCommand(obj => OnAmplifyCommand(), obj => CanAmplifyCommand());
            MutingCommand = new RelayCommand(obj => OnMuteCommand(), obj => CanMuteCommand());
            // The model and singleton events keep a reference to this instance until Dispose
            // detaches the same handlers. A view model that is never disposed keeps receiving node
            // and mute events.
            DFModel.ItemAdded += DistributedFill_ItemAdded;
            DFModel.ItemRemoved += DistributedFill_ItemRemoved;
            DFModel.ColumnResized += _model_ColumnResized;
            DFModel.ItemMoved += _model_ItemMoved;
            DFModel.PropertyChanged += _model_PropertyChanged;
            NodeCollectionManager.Instance.NodeAddressChanged += Instance_NodeAddressChanged;
            MuteMediator.Instance.MutingChanged += Instance_MutingChanged;
            MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged += Instance_SoloMultipleOrMuteProtectionChanged;
            NodeAddresses = nodeAddresses;
            // The cells are built here once. Later changes rebuild them through the item-added
            // handler or RepopulateCellsAndUpdateBindings.
            PopulateCells();
        }

        public override void Dispose()
        {
            NodeCollectionManager.Instance.NodeAddressChanged -= Instance_NodeAddressChanged;
            MuteMediator.Instance.MutingChanged -= Instance_MutingChanged;
            MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged -= Instance_SoloMultipleOrMuteProtectionChanged;
            DFModel.ItemAdded -= DistributedFill_ItemAdded;
            DFModel.ItemRemoved -= DistributedFill_ItemRemoved;
            DFModel.PropertyChanged -= _model_PropertyChanged;
            DFModel.ColumnResized -= _model_ColumnResized;
            DFModel.ItemMoved -= _model_ItemMoved;

            // Contained device view models are disposed before the base dispose, and null entries
            // are skipped.
            foreach (var vm in ContainedDeviceVMs)
            {
                if (vm != null)
                {
                    vm.Dispose();
                }
            }

            base.Dispose();
        }

        /// <summary>
        /// Every model property name is raised again unchanged on this view model, so bindings to
        /// matching names refresh. Two names also trigger extra work: CanBeAmplified refreshes the
        /// error effect, and CircuitingChanged recomputes the cell circuiting and every derived
        /// binding.
        /// </summary>
        private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyOfPropertyChange(e.PropertyName);

            if (e.PropertyName.Equals("CanBeAmplified"))
            {
                NotifyOfPropertyChange(() => AmplificationErrorEffect);
            }

            if (e.PropertyName.Equals("CircuitingChanged"))
            {
                UpdateCellCircuiting();
                RefreshBindingProperties();
            }
        }

        private void Instance_GroupToolboxMuteButtonPressed(object sender, System.EventArgs e)
        {
            NotifyOfPropertyChange(() => MuteVisibility);
            NotifyOfPropertyChange(() => MuteState);
            return;
        }

        protected override void Instance_MutingChanged(object sender, System.EventArgs e)
        {
            // Circuit colours are recomputed after the base has applied the muting change.
            base.Instance_MutingChanged(sender, e);
            UpdateCircuitColors();
        }

        private void Instance_SoloMultipleOrMuteProtectionChanged(object sendeer, System.EventArgs e)
        {
            // Solo and mute-protection changes alter how cells are circuited and whether the mute
            // control shows.
            UpdateCellCircuiting();
            NotifyOfPropertyChange(() => MuteVisibility);
        }

        public void RepopulateCellsAndUpdateBindings()
        {
            PopulateCells();
            RefreshBindingProperties();
        }

        /// <summary>
        /// These are the properties whose values depend on the stack contents or the model state.
        /// Any new property of that kind has to be added here, or its binding goes stale after
        /// cells change.
        /// </summary>
        private void RefreshBindingProperties()
        {
            NotifyOfPropertyChange(() => HasPoweredSpeakers);
            NotifyOfPropertyChange(() => AmplificationErrorEffect);
            NotifyOfPropertyChange(() => IsEmpty);
            NotifyOfPropertyChange(() => IsGeneric);
            NotifyOfPropertyChange(() => ProductName);
            NotifyOfPropertyChange(() => ShowConfigureArray);
            NotifyOfPropertyChange(() => IsConfigurable);
            NotifyOfPropertyChange(() => ShowAmplifyArray);
            NotifyOfPropertyChange(() => Stacks);
            NotifyOfPropertyChange(() => FirstStack);
            NotifyOfPropertyChange(() => NameLabelVisibility);
            NotifyOfPropertyChange(() => NameLabelWidth);
            NotifyOfPropertyChange(() => SpeakerPadding);
        }

        /// <summary>
        /// Any node address change refreshes every cell's NodeAddress binding, whichever key
        /// changed.
        /// </summary>
        private void Instance_NodeAddressChanged(IVenueElementKey nodeKey)
        {
            foreach (var stackVm in Stacks)
            {
                foreach (var cell in stackVm.Items)
                {
                    cell.NotifyOfPropertyChange(() => cell.NodeAddress);
                }
            }
        }

        private void DistributedFill_ItemAdded(IVenueItem item, int stack, int slot)
        {
            // The new view model is inserted at the end of the item list, then placed at the stack
            // and slot reported by the model.
            var viewModel = CheckCreateAndInsertViewModel(item, _items.Count);
            var speakerVm = viewModel as IPassiveDeviceViewModel;
            if (speakerVm != null)
            {
                // Image setup runs only when the fill is rotated or a monitor. Otherwise the
                // passive device keeps its default image.
                if (IsRotated || IsMonitor)
                {
                    speakerVm.HasRotatedImage = IsRotated;
                    speakerVm.IsMonitor = IsMonitor;
                    speakerVm.SetupImage();
                }
            }

            viewModel = speakerVm ?? viewModel;

            Stacks[stack].AddItem(viewModel, slot);

            // Rebuilding the cells, refreshing the bindings and updating the circuiting follow the
            // placement, so they see the new item.
            PopulateCells();
            RefreshBindingProperties();
            UpdateCellCircuiting();
        }

        protected override bool ContainerTypeAllowed(IDeviceViewModel device)
        {
            // Devices of only these three container types may live in a distributed fill.
            return device.ContainerType == DeviceContainerType.DistributedFill ||
                   device.ContainerType == DeviceContainerType.Generic ||
                   device.ContainerType == DeviceContainerType.NonPowered;
        }


        private void DistributedFill_ItemRemoved(IVenueItem item, int column, int row)
        {
            // The view model is matched by key. If none is found, nothing is released, but the
            // cell is still emptied below.
            var viewModel = _items.FirstOrDefault(o => o.Key.Equals(item.Key));

            if (viewModel != null)
            {
                _viewModelFactory.Release(viewModel);
                _items.Remove(viewModel);
            }

            // The slot is replaced by an empty cell rather than removed, which keeps the stack's
            // slot positions.
            Stacks[column].ReplaceWithEmptyCell(row);

            RefreshBindingProperties();
        }

        public override Rect RectangleBounds
        {
            get
            {
                // The width is the widest stack plus the frame on both sides. For example, stacks
                // with cell widths [100, 100] and [150] with a frame width of 10 give 200 + 20 =
                // 220.
                double width = Stacks.Max(col => col.Items.Sum(cell=>cell.Width)) + FrameSize.Width * 2;
                return new Rect(Location, new Size(width, Height));
            }

        }

        public ObservableCollection<NodeAddressWrapper> NodeAddresses { get; private set; }

        public SpeakerStackViewModel FirstStack
        {
            // This requires Stacks to hold at least one stack.
            get { return Stacks[0]; }
        }

        /// <summary>
        /// The new keyword hides the base member, so code that reaches this object through a
        /// base-typed reference gets the base value instead of 30.
        /// </summary>
        public new static int BorderThickness
        {
            get { return 30; }
        }

        public int SpeakerPadding
        {
            get { return IsSideBySide ? TeltaNexApplication.SideBySidePadding : TeltaNexApplication.DistributedFillPadding; }
        }

        public override bool CanAdd(QuantityItem<IProductInfo> products)
        {
            // Distributed-fill products are always accepted. Any other product falls back to the
            // base rules.
            if (products.Data.ContainerType == DeviceContainerType.DistributedFill)
            {
                return true;
            }
            return base.CanAdd(products);
        }

        internal bool CanAdd(IVenueItem item)
        {
            return _model.CanAdd(item);
        }

        internal bool CanAdd(IDataObject dataObject)
        {
            var products = VenueContainerModel.GetProductInfo(dataObject);
            // An empty product list is rejected. Otherwise every product is checked together with
            // the total number of products dropped.
            if (products.Count == 0)
            {
                return false;
            }

            return products.TrueForAll(product => DFModel.CanAdd(product, products.Count));
        }

        public override void OnConfigureButtonClicked(object source, EventArgs e)
        {
            // The configure dialog runs over the main window before the base handling. Afterwards
            // each aliased distributed fill re-raises its amplification error effect, so all
            // aliases show the new state.
            ConfigureArray(Application.Current.MainWindow, this);
            base.OnConfigureButtonClicked(source, e);
            foreach (var o in GetAliasedViewModels())
            {
                var dfvm = o as DistributedFillViewModel;

                if (dfvm != null)
                {
                    dfvm.NotifyOfPropertyChange(() => AmplificationErrorEffect);
                }
            }
        }

        public override Vector SuggestedRackOffset
        {
            get
            {
                Vector preferences;

                // A rack offset stored on the model takes precedence over the computed one.
                if (DFModel.SuggestedRackOffset.HasValue)
                {
                    preferences = DFModel.SuggestedRackOffset.Value;
                }
                else
                {
                    const double PADDING_ON_BOTH_SIDES_OF_DEVICE = 60.0;

                    // Only the first stack is measured, with 60 of padding per cell. For example,
                    // two cells of width 100 give 320 and a centre of 160. In a region 500 wide
                    // (centre 250), X = 160 − 250 − 40 = −130, and Y is fixed at 400.
                    double width = Stacks.First().Items.Sum(cell => cell.Width + PADDING_ON_BOTH_SIDES_OF_DEVICE); 
                    double devicesCenter = width/2;
                    double regionCenter = SuggestedRackRegion.Width / 2;
                    preferences = new Vector(devicesCenter - regionCenter - 40, 400);
                }

                return preferences;
            }
        }

        public override int Height
        {
            get
            {
                const int TRIANGLE_HEIGHT = 50;

                // Only the first cell of the first stack sets the height. An empty first stack
                // gives 200, and a first cell 120 high gives 120 + 50 + 200 = 370.
                if (Stacks[0].Items.Count == 0)
                {
                    return 200;
                }

                return Stacks[0].Items[0].Height + TRIANGLE_HEIGHT + 200;
            }
        }

        public override int Width
        {
            get
            {
                // The width is the rendered border width recorded by ArrayBorder_SizeChanged,
                // truncated to an int.
                return (int)ActualRectangleBounds.Width;
            }
        }

        public CircuitIndications CircuitIndication
        {
            get
            {
                return _circuitIndication;
            }
            set
            {
                // A change notice is raised only when the value actually changes.
                if (_circuitIndication != value)
                {
                    _circuitIndication = value;
                    NotifyOfPropertyChange(() => CircuitIndication);
                }
            }
        }

        public Visibility CircuitVisibility
        {
            get
            {
                // Until it is set, the field holds the enum's default, Visible.
                return _circuitVisibility;
            }
            set
            {
                if (_circuitVisibility != value)
                {
                    _circuitVisibility = value;
                    NotifyOfPropertyChange(() => CircuitVisibility);
                }
            }
        }

        public void DragOver(Views.DistributedFillView view, DragEventArgs e)
        {
            // Move is assumed first. It is switched to None only when this container refuses the
            // drag.
            e.Effects = DragDropEffects.Move;
            // A true result means the base has already decided the effect, and the checks below
            // are skipped.
            if (!base.DragOver(view, e))
            {
                var data = e.Data.GetData(typeof (DragDropWrapper).ToString()) as DragDropWrapper;
                if (data != null)
                {
                    foreach (var item in data.Items)
                    {
                        var deviceView = item.SourceElement as IDeviceView;
                        if (deviceView != null)
                        {
                            // One device that cannot be added blocks the whole drag. Wrapper items
                            // that are not device views are ignored.
                            if (!CanAdd(deviceView.DeviceViewModel.Model))
                            {
                                e.Effects = DragDropEffects.None;
                                break;
                            }
                        }
                    }
                }
                else if (!CanAdd(e.Data))
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            // The event is always marked handled, so ancestors never process this drag-over.
            e.Handled = true;
        }

        public void DropItems(DragDropWrapper wrapper, DragEventArgs e)
        {
            var parentElement = e.OriginalSource as FrameworkElement;
            TelnetLog.Assert(parentElement != null, "Unrecognized drop target");

            if (wrapper == null)
            {
                if (CanAdd(e.Data))
                {
                    var viewModel = IoC.Get<IPMVenueViewModel>();
                    // Raw data always goes in at the first position, because a fresh position
                    // source called with null returns (0,0).
                    viewModel.AddDroppedItem(e.Data, Key, new DistributedFillNextPosition().NextPosition(null));
                }
                e.Handled = true;
            }
            else
            {
                var devices = new List<IDeviceViewModel>();
                foreach (var item in wrapper.Items)
                {
                    var deviceView = item.SourceElement as IDeviceView;
                    if (deviceView != null)
                    {
                        // Devices already in this fill are not moved again.
                        if (!ContainedDeviceVMs.Contains(deviceView.DeviceViewModel))
                        {
                            // Each incoming device gets a location hint of column 0 and row
                            // StackCount.
                            var pos = new System.Drawing.Point(0, (int) StackCount);
                            deviceView.DeviceViewModel.Model.LocationHint = pos;
                            devices.Add(deviceView.DeviceViewModel);
                            pos.Y++;
                        }
                        // The event is marked handled only when at least one item is a device
                        // view.
                        e.Handled = true;
                    }
                }

                if (devices.Count > 0)
                {
                    // All new devices move in one call to the presenter.
                    _presenter.MoveElementsToCollection(devices, CircuitGridModel);
                }
            }
        }

        public class DistributedFillNextPosition : IDeviceCollectionNextPosition
        {
            private System.Windows.Point _pnt;


            public DistributedFillNextPosition()
            {
                _pnt = new System.Windows.Point(0, 0);
            }
            public System.Windows.Point NextPosition(object deviceInfo)
            {
                // The current point is returned, and Y advances by one only for an
                // IBasicDeviceInfo. Successive basic infos therefore get (0,0), (0,1) and so on,
                // while other inputs leave the point unchanged.
                System.Windows.Point position = _pnt;
                var bdi = deviceInfo as IBasicDeviceInfo;
                if (bdi != null)
                {
                    _pnt.Y = (int)(position.Y + 1);
                }

                return position;
            }

        }

        public void ArrayBorder_SizeChanged(object sender, RoutedEventArgs e)
        {
            var arrayBorder = sender as FrameworkElement;
            if (arrayBorder != null)
            {
                // The rectangle has its origin at (0,0). Only its size is used, by Width.
                ActualRectangleBounds = new Rect(new Size(arrayBorder.ActualWidth, arrayBorder.ActualHeight));
            }
        }

        public double NameLabelWidth
        {
            get
            {
                // Cell widths across all stacks are summed, with 60 added per stack. For example,
                // stacks of widths [100, 100] and [150] give 350 + 120 = 470.
                return IsEmpty ? EMPTY_DISTRIBUTED_FILL_WIDTH :
                    Stacks.Sum(col => col.Items.Sum(cell => cell.Width)) +
                    PADDING_ON_BOTH_SIDES_OF_DEVICE * Stacks.Count;
            }
        }
    }
}
