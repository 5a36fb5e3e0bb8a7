/*
 * Builds the device toolbox pane. When the view loads, it fills the inherited device lists once.
 * It also mirrors the rack template library into RackTemplates and rebuilds that list whenever the
 * library's collection changes. Each library template is copied through XML into a
 * DroppableRackTemplate that carries the window governor, the address-racks view model and the
 * event aggregator, so dragging it hands out a UserRackBuilder. Commands import, export or clear
 * the library, and CreateNewRackTemplate adds a dialog-built template to it. A new-file event
 * resets the outlook bar selection and the quantities in one device list, and mouse-wheel turns
 * over the device list view are forwarded to the pane's scroll viewer.
 */
using System;
using System.Xml.Linq;
using Caliburn.Micro;
using Controls;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Extensions;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using Utilities;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Infragistics.Windows.OutlookBar;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// ViewModel for a user tab that embodies the menu tools.
    /// </summary>
    public sealed class AddAmplifiersViewModel : AddProductsBaseViewModel, IAddAmplifiers,
                                                 IReapOnlyOnApplicationClose,
                                                 IHandle<FileNewEvent>,
                                                 IHaveCustomVisibilityConditions
    {
        /// <summary>
        /// Quantity that every item in DbxDevices is set back to when a new file is started.
        /// </summary>
        private const int DefaultProcessorQuantity = 1;
        readonly IEventAggregator _events;
        readonly ProductInfoCollection _productCollection;
        readonly IWindowGovernor _windowGovernor;
        /// <summary>
        /// Set by AddAmpsScrollViewerLoaded and null until the view raises that event; while it is
        /// null the wheel handler does nothing.
        /// </summary>
        ScrollViewer _addAmpsScrollViewer;
        private readonly IAddressRacksViewModel _addressRacksViewModel;
        /// <summary>
        /// Set by OnOutlookBarLoaded; until then Handle(FileNewEvent) skips the group selection and
        /// only resets quantities.
        /// </summary>
        private XamOutlookBar _outlookBar;

        public AddAmplifiersViewModel(IEventAggregator events,
                                      IStateMachine stateMachine,
                                          ICommonRemoteFactory commonRemoteFactory,
                                          IWindowGovernor windowGovernor,
                                          ProductInfoCollection productCollection,
                                          IGenericSpeakerManager deviceInfoManager,
                                          IProductHost productHost,
                                          IAddressRacksViewModel addressRacksViewModel)
            : base(events, stateMachine, commonRemoteFactory, windowGovernor, productCollection, deviceInfoManager, productHost)
        {
            GuardClause.Confirm("AddAmplifiersViewModel", events, stateMachine, commonRemoteFactory, productCollection, productHost, addressRacksViewModel);

            this.DisplayName = "Devices";
            _events = events;
            // Registering with the aggregator is what routes FileNewEvent messages to
            // Handle(FileNewEvent) below.
            _events.Subscribe(this);
            _windowGovernor = windowGovernor;
            _remote = commonRemoteFactory.CreateRemote(() => this, WaysToDisappear.ApplicationClose);
            _productCollection = productCollection;
            _addressRacksViewModel = addressRacksViewModel;
        }


        #region Implementation of IViewAware

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // GetModels appends to the device collections without clearing them, so the flag it
            // sets keeps a repeated view load from listing every device twice.
            if (!_modelsLoaded)
            {
                GetModels(_productCollection);
            }
            LoadRackTemplates();
            // From here on, any change to the library's collection reruns LoadRackTemplates
            // through Templates_CollectionChanged.
            TELTANEX.VALRIBEX.Storage.RackTemplateManager.Instance.Templates.CollectionChanged += Templates_CollectionChanged;
        }
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Only a closing deactivation detaches the handler, so a screen that is merely
                // deactivated keeps refreshing its template list.
                TELTANEX.VALRIBEX.Storage.RackTemplateManager.Instance.Templates.CollectionChanged -= Templates_CollectionChanged;
            }
            base.OnDeactivate(close);
        }

        #endregion

        #region Events
        public void OnOutlookBarLoaded(RoutedEventArgs args)
        {
            _outlookBar = args.Source as XamOutlookBar;
        }

        public void AddAmpsScrollViewerLoaded(RoutedEventArgs args)
        {
            _addAmpsScrollViewer = args.Source as ScrollViewer;
        }

        public void AddAmpsListViewLoaded(RoutedEventArgs args)
        {
            // AddHandler with handledEventsToo set to true makes the wheel handler run even after
            // the list view has marked the wheel event as handled.
            if (args.Source is ListView)
            {
                (args.Source as ListView).AddHandler(ListView.MouseWheelEvent, new RoutedEventHandler(AddAmpsListView_MouseWheel), true);
            }
        }

        public ICommand ImportRackTemplatesCommand
        {
            get
            {
                // A new RelayCommand is built on every get, and import has no can-execute
                // condition.
                return new RelayCommand(o => RackTemplateManager.Instance.Import());
            }
        }
        public ICommand ExportRackTemplatesCommand
        {
            get
            {
                // Export is disabled while the library holds no templates.
                return new RelayCommand(o => RackTemplateManager.Instance.Export(), o => RackTemplateManager.Instance.Templates.Count > 0);
            }
        }
        public ICommand CleanRackTemplatesCommand
        {
            get
            {
                // Clearing is likewise disabled while the library is empty.
                return new RelayCommand(o => RackTemplateManager.Instance.ClearLibrary(), o => RackTemplateManager.Instance.Templates.Count>0);
            }
        }
        #endregion

        /// <summary>
        /// Holds the droppable copies made by MakeDroppable, not the library's own template
        /// instances.
        /// </summary>
        public ObservableCollection<IRackTemplate> RackTemplates
        {
            get { return _rackTemplates; }
        }
        /// <summary>
        /// Loads the rack templates
        /// </summary>
        public void LoadRackTemplates()
        {
            // Rebuilds from scratch: the list is emptied, then each library template is copied in,
            // in library order.
            RackTemplates.Clear();
            RackTemplateManager.Instance.Templates.ForEach(x =>
                                       {
                                           // VRackTemplate entries are left out of the toolbox
                                           // list.
                                           if (!(x is Storage.RackBuilder.VRackTemplate))
                                           {
                                               RackTemplates.Add(MakeDroppable(x));
                                           }
                                       });
        }

        #region Implementation of IHandle
        /// <summary>
        /// Resets the toolbox for a new file
        /// </summary>
        /// <param name="message"></param>
        public void Handle(FileNewEvent message)
        {
            // The bar may not have loaded yet or may have no groups, so all three conditions are
            // checked before the first group is selected.
            if (_outlookBar != null && _outlookBar.Groups != null && _outlookBar.Groups.Count > 0)
            {
                _outlookBar.SelectedGroup = _outlookBar.Groups[0];
            }
            // Only the DbxDevices list is reset; the other device lists keep their quantities.
            DbxDevices.ForEach(device => device.ProductQuantity = DefaultProcessorQuantity);
        }
        #endregion
        public void CreateNewRackTemplate() 
        {
            var rackBuilder = new RackBuilder();
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (rackBuilder.ShowDialog() == true)
            {
                var rackTemplate = new RackTemplate(rackBuilder);
                // RackTemplates is not touched here; it follows the library through
                // Templates_CollectionChanged.
                RackTemplateManager.Instance.Add(rackTemplate);
                // Sets the storage-wide dirty flag once a template has been added.
                TELTANEX.VALRIBEX.Storage.TeltaNexStorage.IsDirty = true;
            }
        }

        void Templates_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change, whatever its action, leads to a full rebuild rather than an
            // incremental update.
            LoadRackTemplates();
        }

        /// <summary>
        /// Event to make the mousewheel scroll the left side pane when the mouse is over the image listbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddAmpsListView_MouseWheel(object sender, RoutedEventArgs e)
        {
            if (_addAmpsScrollViewer != null)
            {
                // The cast holds because this handler is registered only for MouseWheelEvent.
                var me = (MouseWheelEventArgs)e;
                double yMove = me.Delta;
                var offset = _addAmpsScrollViewer.VerticalOffset;
                // Delta is positive when the wheel turns away from the user, so subtracting it
                // scrolls up; for example, an offset of 300 with a delta of 120 moves to 180.
                _addAmpsScrollViewer.ScrollToVerticalOffset(offset - yMove);
            }
        }

        private DroppableRackTemplate MakeDroppable(IRackTemplate template)
        {
            // Serializes the library template to XML text; the cast requires each template to
            // implement ILinqXml.
            var xml = ((ILinqXml)template).ToXml().ToString();
            var result = new DroppableRackTemplate(this._windowGovernor, this._addressRacksViewModel, this._events);
            // Loading the parsed XML into a new object gives a separate copy that also carries the
            // three services needed to build a rack when it is dragged.
            result.FromXml(XElement.Parse(xml));
            return result;
        }
    }
    /// <summary>
    /// A rack template that drag-and-drop can pick up, holding the services it passes on to the
    /// UserRackBuilder it produces.
    /// </summary>
    public class DroppableRackTemplate : RackTemplate, IDragSource
    {
        private readonly IWindowGovernor _windowGoverner;
        private readonly IAddressRacksViewModel _addressRacksViewModel;
        private readonly IEventAggregator _events;
        public DroppableRackTemplate(IWindowGovernor windowGoverner,
            IAddressRacksViewModel addressRacksViewModel,
            IEventAggregator events)
        {
            this._windowGoverner = windowGoverner;
            this._addressRacksViewModel = addressRacksViewModel;
            this._events = events;
        }

        #region IDragSource Members

        public bool IsDragSource
        {
            // Every instance can always be dragged.
            get { return true; }
        }
        /// <summary>
        /// if we are being dragged, get the commands necessary to build us.
        /// </summary>
        /// <returns></returns>
        public object ProvideDataObject()
        {
            // Each call creates a new UserRackBuilder around this template and its stored
            // services, so every drop gets its own builder.
            return new UserRackBuilder(this, this._windowGoverner, this._addressRacksViewModel, this._events);
        }

        #endregion
    }



}
