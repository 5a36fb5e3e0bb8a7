/*
 * Presents a rack model as a wall-mounted rack by wrapping an inner VRackViewModel and passing
 * items, selection, width and property changes through to it. The constructor checks that the
 * model is a rack, a gridded collection and a circuit model. It then creates the inner VRack
 * through the factory, listens for added elements and for the VRack's PropertyChanged, and
 * subscribes to design and normal-control modes. Amplification state changes and added elements
 * refresh the loaded PMVRackView and re-measure ActualRectangleBounds from its actual size.
 * Dispose removes both listeners and releases the inner VRack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Storage.Interfaces;
using Storage.Models;
using Utilities.ViewModels;
using PMVRackView = Venue.Views.PMVRackView;

namespace Venue.ViewModels
{
    /// <summary>
    ///     the venuemodel tracks wires, but the rack is just a display of rack devices and not wires.
    /// </summary>
    public class PMVRackViewModel : ContainerPanelViewModel, 
                                    IRackOrSpeakerCollectionViewModel, 
                                    IPMVRackViewModel, 
                                    IHandle<PMAmplifyEvent>,
                                    IDoubleClickAction
    {
        /// <summary>
        /// Fixed pixel height that RectangleBounds always adds, on top of the frame and the summed
        /// row heights.
        /// </summary>
        private const int VRackUnitHeight = 343;

        private VRackViewModel _vrack;

        /// <summary>
        /// The constructor sets this. UnitWidth, RectangleBounds, UpdateCircuiting and the
        /// IsSelected getter read it without a null check, so they need it set.
        /// </summary>
        public VRackViewModel VRack
        {
            get { return _vrack; }
            set
            {
                _vrack = value;
                NotifyOfPropertyChange(() => VRack);
            }
        }

        /// <summary>
        /// Set once in the constructor from the parent. It is null when the parent is not a
        /// PMVenueViewModel.
        /// </summary>
        readonly PMVenueViewModel _surface;

        /// <summary>
        /// Stays null until OnViewLoaded receives a PMVRackView. While it is null, RefreshView
        /// skips re-measuring.
        /// </summary>
        private PMVRackView _view;

        /// <summary>
        ///     represents the wall on which a rack was mounted.
        /// </summary>
        public PMVenueViewModel Surface
        {
            get { return _surface; }
        }

        public ushort StackCount
        {
            get { return GriddedModel.ColumnCount; }
        }

        [Browsable(false)]
        public override Size FrameSize
        {
            get { return new Size(74, 74); }
        }

        public double UnitWidth
        {
            get { return VRack.UnitWidth; }
        }

        /// <summary>
        /// True only in design mode while normal control is off. Handle(IModeChangedMessage) raises
        /// it again whenever either mode changes.
        /// </summary>
        public bool ShowBandpasses
        {
            get
            {
                return _stateMachine.IsInMode(PMDeviceMode.Design) &&
                       !_stateMachine.IsInMode(PMOnlineControl.NormalControl);
            }
        }

        public bool ShowWiringModes
        {
            get
            {
                //if this is off, it affects fundamental things like frozen
                return true; 
            }
        }


        /// <summary>
        /// Kept so Dispose can unsubscribe the ElementAdded handler from the same source.
        /// </summary>
        private INodeEvents _nodeEvents;


        /// <summary>
        ///     return the bounds of the displayed rackmodule
        /// </summary>
        [Browsable(false)]
        public override Rect RectangleBounds
        {
            get
            {
                // With a UnitWidth of 500, the width is 500 + 74*2 = 648.
                var w = UnitWidth + FrameSize.Width*2;
                // Rows of 2 and 3 height units give a height of 343 + 148 +
                // 5*RackViewModel.UnitHeight.
                var h = VRackUnitHeight + FrameSize.Height*2 + VRack.Rows.Sum(row => row.HeightUnits*RackViewModel.UnitHeight);
                return new Rect(Location, new Size(w, h));
            }
        }


        /// <summary>
        /// Returns a new list on each call, so callers can change it without touching VRack.Items.
        /// If VRack or its items are null, the list is empty.
        /// </summary>
        public List<IVenueObject> ContainedDeviceVMs
        {
            get
            {
                if (VRack == null || VRack.Items == null)
                {
                    return new List<IVenueObject>();
                }
                return VRack.Items.ToList();
            }
        }


        [Browsable(false)]
        public bool CanDoubleClickNonSelectable
        {
            get
            {
                return false;
            }
        }


        [Browsable(false)]
        public override BindableCollection<IVenueObject> Items
        {
            get
            {
                // Before VRack exists, this falls back to the base collection.
                if (VRack == null)
                {
                    return _items;
                }
                return VRack.Items;
            }
        }

        public override bool IsSelected
        {
            get
            {
                // VRack's selection is the source of truth, so every read copies it into the base
                // value first.
                if (base.IsSelected != VRack.IsSelected)
                {
                    base.IsSelected = VRack.IsSelected;
                }
                return base.IsSelected;
            }
            set
            {
                if (VRack == null)
                {
                    base.IsSelected = value;
                    return;
                }

                // if it is selected and we select it, 
                //  we require it non-selected first for the send-back to the vrack
                if (VRack.IsSelected == value)
                {
                    if (base.IsSelected != VRack.IsSelected)
                    {
                        // to avoid recursion
                        base.IsSelected = VRack.IsSelected;
                    }

                    return;
                }
                var vrack = VRack;
                var selected = value;
                var vrackSelected = selected;
                // The base is set before VRack. A re-entrant get or set triggered by VRack's
                // forwarded notification then finds both values equal and returns early.
                base.IsSelected = selected;
                vrack.IsSelected = vrackSelected;
            }
        }

        protected override bool IsMatchDevicesMode
        {
            get
            {
                // Devices are matched only while the state machine is in AutoMatch mode.
                return _stateMachine.IsInMode(PMOnlineControl.AutoMatch);
            }
        }

        public IPMCircuitModel CircuitModel
        {
            get
            {
                return Model as IPMCircuitModel;
            }
        }
        
        public bool CircuitingChanged
        {
            get
            {
                // This relies on the constructor's assertion that the model implements
                // IPMCircuitModel. Otherwise CircuitModel is null and this line throws a
                // NullReferenceException.
                return CircuitModel.CircuitingChanged;
            }
        }



        private IGriddedNodeCollection GriddedModel
        {
            get
            {
                return Model as IGriddedNodeCollection;
            }
        }
        
        public PMVRackViewModel(INodeCollection model, 
                                ISurface parent, 
                                IVenueModel venueModel,
                                IPMVenueViewModelFactory viewModelFactory, 
                                IEventAggregator events, 
                                IIOCardDialogFactory ioCardDialogFactory,
                                IStateMachine stateMachine, 
                                IWpfDeviceScreenManager wpfDeviceScreenManager, 
                                INetworkSynchronizationVmFactory stateMachineViewModelFactory,
                                IMasterPanelGalleryViewModel masterPanelGalleryViewModel,
                                IWindowGovernor windowGovernor,
                                IDeviceCount numericPad, 
                                IContainerPanelFactory containerPanelFactory, 
                                INodeAggregator ncm,
                                INodeEvents nodeEvents,
                                ProductInfoCollection prodInfo, 
                                IDiscoveryManager dm)
            : base(model, parent, venueModel, viewModelFactory, events, ioCardDialogFactory, stateMachine, wpfDeviceScreenManager, stateMachineViewModelFactory, masterPanelGalleryViewModel, windowGovernor, numericPad, containerPanelFactory, ncm, prodInfo, dm)
        {
            // These three checks match the casts in RackModel, CircuitModel and GriddedModel,
            // which all assume this model.
            TelnetLog.Assert(model is PMRackModel);
            TelnetLog.Assert(model is IGriddedNodeCollection);
            TelnetLog.Assert(model is IPMCircuitModel);
            // The cast throws an InvalidCastException if the factory returns anything other than a
            // VRackViewModel.
            VRack = (VRackViewModel) viewModelFactory.CreateAdler(model, parent);

            _surface = _parent as PMVenueViewModel;
            
            _nodeEvents = nodeEvents;
            // Both handlers attached here are detached in Dispose, so the event sources do not
            // keep this object alive.
            _nodeEvents.ElementAdded += nodeEvents_ElementAdded;
            VRack.PropertyChanged += VRack_PropertyChanged;

            // These subscriptions deliver the mode changes that Handle(IModeChangedMessage) uses
            // to re-raise ShowBandpasses.
            _stateMachine.Subscribe(this, PMDeviceMode.Design);
            _stateMachine.Subscribe(this, PMOnlineControl.NormalControl);
            
            NotifyOfPropertyChange(() => ShowBandpasses);
        }

        public PMRackModel RackModel
        {
            get
            {
                return Model as PMRackModel;
            }
        }

        public override void Dispose()
        {
            // Unsubscribes before releasing and disposing the inner VRack. The base dispose runs
            // last, after both handlers are gone.
            if(_vrack != null)
            {
                VRack.PropertyChanged -= VRack_PropertyChanged;
                _viewModelFactory.Release(_vrack);
                _vrack.Dispose();
            }
            if(_nodeEvents != null)
            {
                _nodeEvents.ElementAdded -= nodeEvents_ElementAdded;
            }
            base.Dispose();
        }

        void VRack_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every VRack property name is re-raised here. Bindings to properties of the same
            // name, such as UnitWidth, Items or IsSelected, then re-read through this object.
            NotifyOfPropertyChange(e.PropertyName);
        }

        public override void Handle(IModeChangedMessage message)
        {
            NotifyOfPropertyChange(() => ShowBandpasses);
            NotifyOfPropertyChange(() => ShowWiringModes);
            base.Handle(message);
        }

        public void Handle(PMAmplifyEvent message)
        {
            if (message != null)
            {
                // A null message or any other amplification state is ignored.
                if (message.State == AmplificationState.StateChanged)
                {
                    RefreshView(_view);
                }
            }
        }

        private void nodeEvents_ElementAdded(IVenueItem item)
        {
            // Returns without refreshing when the model's location hint has a Y of zero. Only
            // other positions re-measure the view.
            if(_model.LocationHint.Y == 0)
            {
                return;
            }
            RefreshView(_view);
        }

        /// <summary>
        /// occurs after a view is handed to a viewmodel - it needs to reassert that bounds have changed, or an abberrant value was placed in the db
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            _view = view as PMVRackView;
            if (_view != null)
            {
                // The rectangle sits at the origin and takes the loaded view's actual rendered
                // size.
                ActualRectangleBounds = new Rect(new Size(_view.ActualWidth, _view.ActualHeight));
            }
        }

        // must choose cvv as param, because it isn't updated until the render method
        private void RefreshView(PMVRackView cvv)
        {
            // The inner ccv control is refreshed through the parameter. Re-measuring, however,
            // reads the _view field, so it still runs when the parameter is null.
            if (cvv != null && cvv.ccv != null)
            {
                cvv.ccv.Refresh();
            }

            if (_view != null)
            {
                ActualRectangleBounds = new Rect(new Size(_view.ActualWidth, _view.ActualHeight));
            }
        }

        public int GetSlotCount(int column)
        {
            // Gives the number of rows the gridded model reports for one column.
            return GriddedModel.GetRowCount(column);
        }


        public void OnRackLoaded(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as FrameworkElement;
            // Senders that are not a FrameworkElement are ignored, and the bounds keep their
            // previous value.
            if (dependencyObject != null)
            {
                ActualRectangleBounds = new Rect(new Size(dependencyObject.ActualWidth, dependencyObject.ActualHeight));
            }
        }

        public bool TryGetItemPosition(IVenueItem itemToFind, ref int column, ref int row, ref int position)
        {
            // Passes straight to the gridded model. The ref values come back however that model
            // leaves them, including when it returns false.
            return GriddedModel.TryGetItemPosition(itemToFind, ref column, ref row, ref position);
        }

        public void UpdateCircuiting()
        {
            // Circuiting is updated on the inner VRack's model, not on this view model's Model.
            PMContainerPanelViewModelEx.UpdateCircuiting(VRack.Model);
        }


        /// <summary>
        ///     this only gets called for double click on the rackmodulecoherentviewcontrol (rackmodulevm) - the
        ///     rackmodulesingle is a separate vm and has its own doubleclick behavior
        /// </summary>
        /// <param name="e"></param>
        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            // Opens the inner VRack's container panel. The mouse event arguments are not used.
            VRack.LaunchContainerPanel();
        }
    }
}
