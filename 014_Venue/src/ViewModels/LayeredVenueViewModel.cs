/*
 * A venue view model that keeps one layer active through the layer conductor and remembers zoom
 * and scroll for each layer it has shown. When a layer is activated, Layer_ActivationProcessed
 * saves the outgoing layer's Scale and offset and restores the incoming layer's saved values.
 * Unless a layer switch or paste is under way, it also brings the layer into view and sets the
 * state machine mode to match the layer's type. Zoom data is written as LayerZoomData elements and
 * read back as raw elements. Those elements become dictionary entries only in FileLoaded, where
 * they are matched to conductor items by display name. Mode messages and file loading choose which
 * layer to activate, while drag, paste and type checks limit what may be placed on each layer.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Enumerations;
using Foundation.Extensions;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utilities.ViewModels;
using System.Xml;
using System.Xml.Linq;
using Utilities;
using System.Diagnostics;
using Safe = Utilities.Safe;
using System.Windows.Controls;

namespace Venue.ViewModels
{
    public class LayeredVenueViewModel : VenueViewModel,  
        IHandleModeChanged<IModeEnteredMessage>, IHandle<VenueTransformMessage>
    {
        /// <summary>
        /// Taken from the node aggregator's Root in the constructor. RemoveAllElements re-adds and
        /// activates it, and it is activated again when room access is lost.
        /// </summary>
        protected ILayer _rootLayer;

        /// <summary>
        /// The layer that was active before the current activation; its live view state is stored
        /// when leaving it and when saving. It is reset to null after loading or reverting, so the
        /// next activation does not overwrite a loaded or cleared entry.
        /// </summary>
        private ILayer _previousLayer;
        /// <summary>
        /// Held from ReadLayerZoomData until FileLoaded, where it is matched against the
        /// conductor's items and then dropped.
        /// </summary>
        private IEnumerable < XElement> _layerScaleData;

        /// <summary>
        /// Per-layer view state. A new instance means Scale 0.3 with zero scroll, which is used for
        /// any layer with no stored entry.
        /// </summary>
        class LayerZoomData
        {
            public double Scale { get; set; }
            public double ScrollX { get; set; }
            public double ScrollY { get; set; }
            public LayerZoomData() { Scale = 0.3; }
        }
        /// <summary>
        /// Keyed by layer instance. Entries are added when leaving a layer while a canvas exists,
        /// when writing zoom data, and when loading it.
        /// </summary>
        private Dictionary<ILayer, LayerZoomData> _dctILayerToScale = new Dictionary<ILayer, LayerZoomData>();
        IWpfDeviceScreenManager _screenManager;
        /// <summary>
        /// True only for the duration of Paste, so that activations raised inside base.Paste leave
        /// the view and mode alone.
        /// </summary>
        private bool _isPasting;

        public LayeredVenueViewModel(
            IVenueModel model,
            IWindowGovernor windowGovernor,
            IEventAggregator events,
            IClipboardWrapper clipboard,
            IVenueViewModelFactory vmFactory,
            ILayerConductor layerConductor,
            ISurfaceFactory surfaceFactory,
            IRibbonComposer composer,
            IStateMachine stateMachine,
            IGridInfo grid,
            INodeEvents ncmEvents,
            INodeAggregator nodeAggregator,
            IProductFactory productFactory,
            ProductInfoCollection prodInfo,
            IVenueElementKeyFactory keyFactory,
            IVenueFile venueFile,
            IApplicationMenuViewModel applicationVM,
            IImportExport importExport,
            ICommonRemoteFactory commonRemoteFactory,
            IActiveDocumentTracker activeDocumentTracker,
            IDeviceFileHandler deviceFileHandler,
            IDiscoveryManager dm,
            IProducts productExplorer,
            INetworkInitializer netInitializer,
            IPreferences prefs,
            IAutoSave autoSave,
            ISupportOptions prefContainer,
            IWpfDeviceScreenManager deviceScreenManager,
            IRoomCombineExplorerMediator roomCombineExplorerMediator,
            IViewModelUndoStore undoStore,
            IPartitionRemovalService partitionRemovalService,
            IPartitionHelper partitionHelper,
            IWpfDeviceScreenManager screenManager,

            IRoomCombineNavigationViewModel roomCombineNavigationViewModel,
            IRoomViewModelTracker roomViewModelTracker,
            IGenericViewModelFactory applicationOptionsDlgFactory,
            IAccessControlManager accessControl
            )
            : base(model, windowGovernor, events, clipboard, vmFactory, layerConductor, surfaceFactory, composer, stateMachine,
            grid, ncmEvents, nodeAggregator, productFactory, prodInfo, keyFactory, venueFile, applicationVM, importExport, commonRemoteFactory,
                   activeDocumentTracker, deviceFileHandler, dm, productExplorer, netInitializer, prefs, autoSave, prefContainer,
            deviceScreenManager, roomCombineExplorerMediator, undoStore, partitionRemovalService, partitionHelper, roomCombineNavigationViewModel,
            roomViewModelTracker, applicationOptionsDlgFactory, accessControl)
        {
            _screenManager = screenManager;
            _isPasting = false;

            // Handle(IModeEnteredMessage) acts only on the three Offline modes; Setup is checked
            // directly in ActivateRoomLayer.
            _stateMachine.Subscribe(this, Offline.Layer);
            _stateMachine.Subscribe(this, Offline.Room);
            _stateMachine.Subscribe(this, Offline.Partition);
            _stateMachine.Subscribe(this, RunVenueModes.Setup);

            // The handler is attached before the root is activated below, so that first activation
            // also runs through Layer_ActivationProcessed.
            _layerConductor.ActivateWith(this);
            _layerConductor.ActivationProcessed += Layer_ActivationProcessed;

            _rootLayer = _nodeAggregator.Root as ILayer;
            _layerConductor.ActivateItem(_rootLayer);
        }

        /// <summary>
        /// True when there is no access control session, or when the session allows the CreateRoom
        /// function.
        /// </summary>
        protected bool IsRoomAccessAllowed
        {
            get
            {
                var accessControlSession = AccessControlProvider.Manager.CurrentSessionAccessor;

                return accessControlSession == null ||
                       accessControlSession.IsAllowedGuiFunction(GuiFunctionIndexes.CreateRoom);
            }
        }

        public override void Dispose()
        {
            // Detaches from the conductor so it stops calling back into this disposed instance.
            _layerConductor.ActivationProcessed -= Layer_ActivationProcessed;
            base.Dispose();
        }

        /// <summary>
        /// The conductor is reset to hold only the root, which is then activated before base clears
        /// the venue's elements.
        /// </summary>
        public override void RemoveAllElements()
        {
            _layerConductor.Items.Clear();
            _layerConductor.Items.Add(_rootLayer);
            _layerConductor.ActivateItem(_rootLayer);
            base.RemoveAllElements();
        }

        public override void HandleDragOver(DragEventArgs e)
        {
            var isDraggingProduct = e.Data.GetDataPresent(typeof(QuantityItem<IProductInfo>));
            // A product drag is refused while the root, a building or a room collection is active.
            // Any drag is refused unless RoomDesigner or Offline.Layer mode is on. Every other
            // case goes to base.
            if ((((_rootLayer.IsActive || _layerConductor.ActiveItem is IBuildingModel
                  || _layerConductor.ActiveItem is IRoomCollectionModel)) && isDraggingProduct)
                           || (!_stateMachine.IsInMode(RoomModes.RoomDesigner)
                              && !_stateMachine.IsInMode(Offline.Layer)))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                base.HandleDragOver(e);
            }
        }

        public override void FileLoaded()
        {
            base.FileLoaded();

            // LAck of managability causes us
            // to have these two messing side effect methods
            // here.   Venue family did not get it incorporated right
            // the first time and we are stuck now.  Its not a *real*
            // problem now, just an organizational one.
            InitializeLayerScaleData(_layerScaleData);
            // Cleared so a later FileLoaded without a new read passes null, which leaves the
            // dictionary as it is.
            _layerScaleData = null;

            // Passing true activates the root whenever buildings exist, so a loaded campus opens
            // at its top. The window is shown only after the layer is chosen.
            ActivateRoomLayer(true);

            _windowGovernor.Show(this);
        }

        public override void Handle(ISessionChangedMessage message)
        {
            base.Handle(message);
            // If the new session no longer allows CreateRoom, the view falls back to the root
            // layer.
            if (!IsRoomAccessAllowed)
            {
                _layerConductor.ActivateItem(_rootLayer);
            }
        }

        public override void Copy()
        {
            ExecuteActionWithWaitCursor(base.Copy);
        }

        public override void Cut()
        {
            ExecuteActionWithWaitCursor(base.Cut);
        }

        //Trace calls to paste.
        //The goal is to check if we are pasting,
        //because we want paste to route differently when we activate an item in a different layer
        //than we do when it would activate the same layer.
        //All together, base.Paste() leads to ActivateItem.
        public override void Paste()
        {
            // The finally block resets the flag even if the paste throws, so later activations are
            // not muted.
            try
            {
                _isPasting = true;
                ExecuteActionWithWaitCursor(base.Paste);
            }
            finally
            {
                _isPasting = false;
            }

        }

        public override void Delete()
        {
            ExecuteActionWithWaitCursor(base.Delete);
        }

        /// <summary>
        /// Shows the relevant layer when a room, layer or partition mode is entered.
        /// </summary>
        public void Handle(IModeEnteredMessage message)
        {
            if (message.CallingMode.Equals(Offline.Room) || message.CallingMode.Equals(Offline.Layer)
                || message.CallingMode.Equals(Offline.Partition))
                ActivateRoomLayer();
        }

        public void Handle(VenueTransformMessage message)
        {
            var toTransform = SelectedItems.OfType<ITransform>();
            // A single bounding box over all selected transforms is passed to each one, so items
            // transform relative to the group. Auto compositing is on only during the loop.
            var totalBounds = toTransform.GetBoundingBox();
            Caretaker.Instance.IsAutoCompositing = true;
            foreach(var transform in toTransform)
            {
                transform.Transform(message.Type, totalBounds);
            }
            Caretaker.Instance.IsAutoCompositing = false;
        }

        public override void RevertToDefault()
        {
            _dctILayerToScale.Clear();
            _previousLayer = null;

            //Must be done after the above Clear or we get a bad exception here.
            base.RevertToDefault();
        }

        protected override void MakeChildViewModels(ICollectionMemento memento, INodeCollection model)
        {
            var myLayer = model as ILayer;
            // Child view models are built while the conductor is switched to this model's layer.
            // Layer_ActivationProcessed checks IsSwitchingLayer, skipping bring-to-view and mode
            // changes during such switches.
            using (_layerConductor.SwitchTo(myLayer))
            {
                base.MakeChildViewModels(memento, model);
            }
        }

        protected override bool CheckTypeCompatibility(Type type)
        {
            var isBuildingViewModel = (type == typeof(BuildingMemento));
            var isFloorViewModel = (type == typeof(FloorMemento));
            var isRoomViewModel = (type == typeof(RoomMemento));
            var isSimpleViewModel = typeof(ISimpleVenueItem).IsAssignableFrom(type);
            var isRoomDesignerMode = _stateMachine != null && _stateMachine.IsInMode(Offline.Layer);

            // Example: a RoomMemento dropped on the root while a building exists is rejected at
            // the buildings check below. Outside Offline.Layer mode it is rejected here first.
            if (isRoomViewModel && !isRoomDesignerMode) return false;

            if (isBuildingViewModel && !IsOnRoot) return false;
            if (isBuildingViewModel && !CanAcceptBuildingOnRoot()) return false;
            if (isFloorViewModel && !IsOnBuilding) return false;
            if (isRoomViewModel && _nodeAggregator.DoesAnyVenueBuildingExist && IsOnRoot) return false;

            // Simple items may sit on the root, a building or a floor only in Offline.Layer mode.
            if (isSimpleViewModel
                && IsOnRootOrBuildingOrFloor
                && !isRoomDesignerMode)
                return false;

            // Any other type is refused on those layers. Every remaining case is decided by base.
            if (!isRoomViewModel && !isSimpleViewModel && !isBuildingViewModel && !isFloorViewModel && IsOnRootOrBuildingOrFloor)
                return false;

            return base.CheckTypeCompatibility(type);
        }

        /// <summary>
        /// A building may go on the root if one already exists. Otherwise it is refused once any
        /// room view model is in Items, and allowed when none is.
        /// </summary>
        private bool CanAcceptBuildingOnRoot()
        {
            if (_nodeAggregator.DoesAnyVenueBuildingExist)
                return true;

            if (Items.OfType<IRoomViewModel>().Any())
                return false;

            return true;
        }

        protected override void WriteLayerZoomData(XmlTextWriter w)
        {
            // Stores the current layer's live view first, so the file records the present zoom and
            // not the state from when the layer was entered.
            if (_previousLayer != null)
            {
                _dctILayerToScale[_previousLayer]
                    = new LayerZoomData {Scale = Scale, ScrollX = OffsetFromOrigin.X, ScrollY = OffsetFromOrigin.Y};
            }

            foreach (var k in _dctILayerToScale.Keys)
            {
                w.WriteStartElement("LayerZoomData");
                // Entries are keyed by DisplayName, so on reading, every element with a given name
                // maps to the first conductor item with that name.
                w.WriteAttributeString("Key", k.DisplayName);
                w.WriteAttributeString("Scale", _dctILayerToScale[k].Scale.ToString());
                w.WriteAttributeString("ScrollX", _dctILayerToScale[k].ScrollX.ToString());
                w.WriteAttributeString("ScrollY", _dctILayerToScale[k].ScrollY.ToString());
                w.WriteEndElement();
            }
        }

        protected override void ReadLayerZoomData(XElement venueViewModelXml)
        {
            // Only keeps the elements; parsing waits until FileLoaded.
            _layerScaleData = venueViewModelXml.Elements("LayerZoomData");
        }

        private void ActivateRoomLayer(bool overrideActivateCampus = false)
        {
            // With buildings present, override activates the root. Otherwise, in Offline.Layer
            // mode with a room inside a building active, that room's parent is activated.
            if (_nodeAggregator.DoesAnyVenueBuildingExist)
            {
                if (overrideActivateCampus)
                {
                    _layerConductor.ActivateItem(_nodeAggregator.Root);
                }
                else
                {
                    var activeRoom = _layerConductor.ActiveItem as IRoomModel;
                    if (_stateMachine.IsInMode(Offline.Layer) && activeRoom != null &&
                        activeRoom.RoomContainerType == RoomContainerType.Building)
                        _layerConductor.ActivateItem(activeRoom.Parent);
                }
            }

            else if (_stateMachine.IsInMode(Offline.Layer)
                || _stateMachine.IsInMode(Offline.Room)
                || _stateMachine.IsInMode(Offline.Partition)
                || _stateMachine.IsInMode(RunVenueModes.Setup))
                _layerConductor.ActivateItem(_rootLayer);
            else
            {
                // In other modes, more than one room activates the root, and exactly one room with
                // room access activates that room. With zero rooms nothing is activated.
                var rooms = _layerConductor.Items.OfType<IRoomModel>().ToList();
                if (rooms.Count() > 1)
                    _layerConductor.ActivateItem(_rootLayer);
                else if (rooms.Count == 1 && IsRoomAccessAllowed)
                    _layerConductor.ActivateItem(rooms[0]);
            }
        }

        void Layer_ActivationProcessed(object sender, ActivationProcessedEventArgs e)
        {
            var layer = e.Item as ILayer;
            DisplayName = layer.DisplayName;

            // Selection is dropped both through UnselectAll and on every item, so nothing stays
            // selected across layers.
            UnselectAll();
            Items.ForEach(x => x.IsSelected = false);

            // The outgoing layer's view is saved only while a canvas exists.
            if (_previousLayer != null && _canvas != null)
                _dctILayerToScale[_previousLayer]
                    = new LayerZoomData { Scale = Scale, ScrollX = OffsetFromOrigin.X, ScrollY = OffsetFromOrigin.Y };

            var data = new LayerZoomData();
            if (_dctILayerToScale.ContainsKey(layer))
                data = _dctILayerToScale[layer];

            if (_canvas != null)
            {
                Scale = data.Scale;
                OffsetFromOrigin = new Vector(data.ScrollX, data.ScrollY);
            }

            // During a layer switch or a paste, the view and mode stay as they are, so pasting
            // into another layer does not move the user there.
            if (!_layerConductor.IsSwitchingLayer && !_isPasting)
            {
                BringToView(e, layer);

                // The root maps to Campus when buildings exist and to RoomLayer otherwise. A
                // building maps to BuildingLayer and a room collection to RoomLayer; other layers
                // keep the current mode.
                if (layer == _nodeAggregator.Root)
                {
                    if (_nodeAggregator.DoesAnyVenueBuildingExist)
                        _stateMachine.ChangeMode(VenueModes.Campus);
                    else //no buildings in venue
                        _stateMachine.ChangeMode(VenueModes.RoomLayer);
                }
                else if (layer is IBuildingModel)
                    _stateMachine.ChangeMode(VenueModes.BuildingLayer);

                else if (layer is IRoomCollectionModel)
                    _stateMachine.ChangeMode(VenueModes.RoomLayer);
            }

            // Recorded last so the next activation saves this layer's view state.
            _previousLayer = layer;

            // Raised after every activation, since clipboard state can depend on the active layer.
            _events.Publish(new NotifyClipboardMessages());
        }

        void BringToView(ActivationProcessedEventArgs e, ILayer layer)
        {
            var haveOwnPanel = layer as ILayerWithOwnView;

            // A layer with its own view opens or reuses a screen keyed by its building key.
            // Otherwise the remote is reactivated only if this view is hidden, initialized and the
            // activation succeeded.
            if (haveOwnPanel != null)
            {
                _screenManager.FindOrCreateAndThenShowScreen(
                    new BuildingMultiKey(((IHaveKey<IVenueElementKey>)layer).Key));
            }
            else
            {
                var uiElement = GetView() as UIElement;
                if (uiElement != null && !uiElement.IsVisible && IsInitialized && e.Success)
                    _remote.Activate(false);
            }
        }

        void ExecuteActionWithWaitCursor(Action execute)
        {
            // The using block restores the cursor even if the action throws.
            using(new DisablingWindowWaitCursor(_events))
            {
                execute();
            }
        }

        void InitializeLayerScaleData(IEnumerable < XElement> elements)
        {
            // Null means no zoom data was read, and it keeps the current dictionary. Otherwise the
            // dictionary is replaced.
            if (elements == null) return;

            _dctILayerToScale.Clear();
            foreach (var element in elements)
            {
                var key = element.Attribute("Key").Value;
                var itemToScale = _layerConductor.Items.FirstOrDefault(x => string.Equals(x.DisplayName, key));
                // Keys with no matching layer are dropped, and so is every entry when there is no
                // canvas.
                if (itemToScale != null && _canvas != null)
                    _dctILayerToScale[itemToScale]
                        = new LayerZoomData
                        {
                            Scale = Safe.ToDouble(element.Attribute("Scale").Value),
                            ScrollX = Safe.ToDouble(element.Attribute("ScrollX").Value),
                            ScrollY = Safe.ToDouble(element.Attribute("ScrollY").Value),
                        };
            }
            // Reset so the next activation does not overwrite a loaded entry with the current
            // view.
            _previousLayer = null;
        }
    }
}
