/*
 * Manages a devices toolbox view model that lists stock speaker product families and a library of
 * user-created generic speakers, and lets the user add, delete, import, export and clear those
 * generic speakers. Library operations go through the generic speaker manager, and the visible
 * list is rebuilt afterward by wrapping each entry of its UserCreatedDevices in a
 * DroppableGenericSpeaker. The view calls back through the loaded handlers to hand over the
 * outlook bar and scroll viewer, which the mode-change, new-file and mouse-wheel handlers then
 * use. DroppableGenericSpeaker turns a list entry into a DeviceToolboxItem when it is dragged out
 * of the toolbox.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Extensions;
using TELTANEX.VALRIBEX.Storage;
using Infragistics.Windows.OutlookBar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Utilities;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// Gets view, mode-change, session, new-file and speakers-loaded messages once
    /// events.Subscribe(this) in the constructor has registered it.
    /// </summary>
    public sealed class AddSpeakersViewModel : AddProductsBaseViewModel,
                                               IPMProducts,
                                               IHandleModeChanged<IModeChangedMessage>,
                                               IHandle<ISessionChangedMessage>,
                                               IHandle<FileNewEvent>,
                                               IHandle<PMGenericSpeakersLoaded>
    {
        /// <summary>
        /// Quantity that every product and generic speaker is reset to when a new file is started.
        /// </summary>
        private const Int32 DefaultSpeakerQuantity = 1;

        #region Data
        private readonly ProductInfoCollection _productCollection;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IGenericSpeakerManager _genericSpeakerManager;
        private readonly IProductHost _productHost;

        /// <summary>
        /// Captured from the view's loaded handler; stays null until the view has loaded, so every
        /// handler that uses it checks for null first.
        /// </summary>
        private XamOutlookBar _outlookBar;
        /// <summary>
        /// Used by the list view's wheel handler to scroll the surrounding viewer; the wheel is
        /// ignored while it is null.
        /// </summary>
        private ScrollViewer _genericSpeakersScrollViewer;
        #endregion

        #region Ctor
        public AddSpeakersViewModel(IEventAggregator             events,
                                    IStateMachine                stateMachine,
                                    ICommonRemoteFactory         commonRemoteFactory,
                                    IWindowGovernor              windowGovernor,
                                    ProductInfoCollection        productCollection,
                                    IGenericSpeakerManager       deviceInfoManager,
                                    IProductHost                 productHost)
            : base(events, stateMachine, commonRemoteFactory, windowGovernor, productCollection, deviceInfoManager, productHost)
        {
            GuardClause.Confirm("AddSpeakersViewModel",
                                events,
                                stateMachine,
                                commonRemoteFactory,
                                productCollection,
                                deviceInfoManager,
                                productHost);

            DisplayName = "Devices";

            // Subscribing to both the Entered and Exited states of PMOfflineDesign delivers
            // mode-change messages for each, and the handler filters out all but the entered ones.
            IStateMachine stateHost = stateMachine;

            events.Subscribe(this);
            _windowGovernor = windowGovernor;
            // The remote hides the window on close instead of disposing it, so the same view model
            // can be shown again.
            _remote = commonRemoteFactory.CreateRemote(() => this,
                                                       WaysToDisappear.HideWindowOnClose);
            _productCollection = productCollection;

            _genericSpeakerManager = deviceInfoManager;
            _productHost = productHost;

            stateHost.Subscribe(this, PMOfflineDesign.Entered);
            stateHost.Subscribe(this, PMOfflineDesign.Exited);
        }
        #endregion

        #region UI Events/Methods
        /// <summary>
        /// Models are fetched only once, but the generic speaker list is reloaded from the library
        /// every time the view loads.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            if (!_modelsLoaded)
            {
                GetModels(_productCollection);
            }

            LoadGenericSpeakers();
        }

        public void OnOutlookBarLoaded(RoutedEventArgs args)
        {
            _outlookBar = args.Source as XamOutlookBar;
        }

        public void GenericSpeakersScrollViewerLoaded(RoutedEventArgs args)
        {
            _genericSpeakersScrollViewer = args.Source as ScrollViewer;
        }

        public void GenericSpeakersListViewLoaded(RoutedEventArgs args)
        {
            var listView = args.Source as ListView;

            if (listView != null)
            {
                // Passing true for handledEventsToo makes the handler run even after the list view
                // has marked the wheel event handled, so the outer viewer still scrolls while the
                // pointer is over the list.
                listView.AddHandler(UIElement.MouseWheelEvent, new RoutedEventHandler(GenericSpeakersListView_MouseWheel), true);
            }
        }

        private void GenericSpeakersListView_MouseWheel(object sender, RoutedEventArgs e)
        {
            if (_genericSpeakersScrollViewer != null)
            {
                MouseWheelEventArgs ex = (MouseWheelEventArgs)e;
                // A positive delta (wheel turned away from the user) lowers the offset, which
                // scrolls up; for example, offset 300 and delta 120 give a new offset of 180.
                Double increment = ex.Delta;
                Double offset = _genericSpeakersScrollViewer.VerticalOffset;
                _genericSpeakersScrollViewer.ScrollToVerticalOffset(offset - increment);
            }
        }
        #endregion

        #region Properties
        public ObservableCollection<IDeviceInfo> GenericSpeakers
        {
            get
            {
                return _genericSpeakers;
            }
        }
        #endregion

        #region UI Commands
        public void LoadGenericSpeakers()
        {
            // Both lists are emptied first, so the rebuild starts only from what ImportLibrary
            // puts into UserCreatedDevices.
            GenericSpeakers.Clear();
            _genericSpeakerManager.UserCreatedDevices.Clear();
            _genericSpeakerManager.ImportLibrary();

            _genericSpeakerManager.UserCreatedDevices.ForEach(x => GenericSpeakers.Add(MakeDroppable(x as DeviceInfo)));
        }

        /// <summary>
        /// Refuses to delete a speaker that a venue device still uses, matched by product name
        /// against the speaker's name; otherwise it asks for confirmation and, on Yes, removes the
        /// speaker from the library and from the visible list.
        /// </summary>
        public void DeleteGenericSpeakerButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;

            if ((fe == null) || (fe.DataContext == null))
            {
                return;
            }

            DeviceInfo deviceInfo = fe.DataContext as DeviceInfo;
            String message;

            // The in-use test runs before the null check below, and a null deviceInfo makes the
            // Any predicate false, so a non-device DataContext falls through to the later return.
            if (NodeCollectionManager.Instance.RootNodeCollection.AllVenueDevices.Any(d => deviceInfo != null && d.ProductInfo.ProductName == deviceInfo.GenericSpeaker.Name))
            {
                if (deviceInfo == null)
                {
                    return;
                }

                message = String.Format("The generic speaker '{0}' is in use.\n\nPlease delete the device from the venue and try again.", deviceInfo.GenericSpeaker.Name);
                WPFMessageBox.Show(TeltaNexStrings.APP_NAME, message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                return;
            }

            if (deviceInfo == null)
            {
                return;
            }

            message = String.Format("The generic speaker '{0}' will be permanently removed.\n\nAre you sure you want to do this?", deviceInfo.GenericSpeaker.Name);
            WPFMessageBoxResult result = WPFMessageBox.Show(TeltaNexStrings.APP_NAME, message, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);

            if (result == WPFMessageBoxResult.Yes)
            {
                _genericSpeakerManager.Delete(deviceInfo);
                _genericSpeakers.Remove(deviceInfo);
            }
        }

        /// <summary>
        /// Builds the wrapper around the original DeviceInfo and then loads the wrapper's own
        /// properties from the original's XML, so the list entry carries the same settings while
        /// still holding the original for drag and drop.
        /// </summary>
        static private DroppableGenericSpeaker MakeDroppable(DeviceInfo devInfo)
        {
            String xml = devInfo.ToXml().ToString();

            DroppableGenericSpeaker rcb = new DroppableGenericSpeaker(devInfo);

            rcb.FromXml(XElement.Parse(xml));

            return rcb;
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand that runs the rack template import.
        /// </summary>
        public ICommand ImportRackTemplatesCommand
        {
            get
            {
                return new RelayCommand(x =>
                {
                    RackTemplateManager.Instance.Import();
                });
            }
        }

        /// <summary>
        /// Selects the first outlook bar group when a mode is entered; exit messages, and any
        /// message that arrives before the view has loaded, change nothing.
        /// </summary>
        public override void Handle(IModeChangedMessage modeChange)
        {
            if ((_outlookBar == null) || (!(modeChange is IModeEnteredMessage)))
            {
                return;
            }

            OutlookBarGroup oobg = _outlookBar.Groups.FirstOrDefault();

            if (oobg != null)
            {
                oobg.IsSelected = true;
            }
        }   
        #endregion

        #region Commands
        public void NewGenericSpeakersCommand()
        {
            CreateGenericSpeaker();
        }

        /// <summary>
        /// Opens the speaker builder dialog and, only when it returns true, creates the generic
        /// speaker from the builder, adds it through the helper and appends its droppable wrapper
        /// to the visible list.
        /// </summary>
        public void CreateGenericSpeaker()
        {
            SpeakerBuilder builder = new SpeakerBuilder(_productCollection, _genericSpeakerManager, _windowGovernor);
            Boolean? result = builder.ShowDialog();

            // A null result (dialog closed without a choice) counts the same as false and adds
            // nothing.
            if (!result.GetValueOrDefault() || !result.HasValue)
            {
                return;
            }

            GenericSpeaker gs = new GenericSpeaker(builder);

            IDeviceInfo devInfo = GenericSpeakerHelpers.AddGenericSpeaker(_productHost, gs, _genericSpeakerManager);
            GenericSpeakers.Add(MakeDroppable(devInfo as DeviceInfo));
        }

        public void ImportGenericSpeakersCommand()
        {
            // After the import, the visible list is rebuilt from UserCreatedDevices so it shows
            // whatever the manager now holds.
            _genericSpeakerManager.Import();

            GenericSpeakers.Clear();
            _genericSpeakerManager.UserCreatedDevices.ForEach(x => GenericSpeakers.Add(MakeDroppable(x as DeviceInfo)));
        }

        public void ExportGenericSpeakersCommand()
        {
            _genericSpeakerManager.Export();
        }

        /// <summary>
        /// Clears the library, disposes each wrapper currently shown, and then rebuilds the list
        /// from whatever UserCreatedDevices still holds.
        /// </summary>
        public void CleanGenericSpeakersCommand()
        {
            _genericSpeakerManager.ClearLibrary();

            foreach (IDeviceInfo di in _genericSpeakers)
            {
                ((IDisposable)di).Dispose();
            }

            _genericSpeakers.Clear();
            _genericSpeakerManager.UserCreatedDevices.ForEach(x => GenericSpeakers.Add(MakeDroppable(x as DeviceInfo)));
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Restores the toolbox to its starting state for a new file: the first group is selected
        /// and every quantity goes back to DefaultSpeakerQuantity.
        /// </summary>
        public void Handle(FileNewEvent message)
        {
            if ((_outlookBar != null) && (_outlookBar.Groups != null) && (_outlookBar.Groups.Count > 0))
            {
                _outlookBar.SelectedGroup = _outlookBar.Groups[0];
            }

            DradetiaVTXDevices.ForEach(device => device.ProductQuantity = DefaultSpeakerQuantity);
            DradetiaVTXFDevices.ForEach(device => device.ProductQuantity = DefaultSpeakerQuantity);
            DradetiaVTXMDevices.ForEach(device => device.ProductQuantity = DefaultSpeakerQuantity);
            DradetiaVerTecDevices.ForEach(device => device.ProductQuantity = DefaultSpeakerQuantity);
            DradetiaVerTecDPDevices.ForEach(device => device.ProductQuantity = DefaultSpeakerQuantity);
            DradetiaVRXDevices.ForEach(device => device.ProductQuantity = DefaultSpeakerQuantity);

            // Null entries, and entries with no GenericSpeaker, are skipped, so only real generic
            // speakers get their quantity reset.
            foreach (IDeviceInfo info in GenericSpeakers)
            {
                if (info == null)
                {
                    continue;
                }

                if (info.GenericSpeaker != null)
                {
                    info.GenericSpeaker.ProductQuantity = DefaultSpeakerQuantity;
                }
            }
        }

        /// <summary>
        /// Rebuilds the visible list whenever the library reports it has loaded, wrapping each
        /// user-created device the same way the other rebuilds do.
        /// </summary>
        public void Handle(PMGenericSpeakersLoaded message)
        {
            GenericSpeakers.Clear();
            _genericSpeakerManager.UserCreatedDevices.ForEach(x => GenericSpeakers.Add(MakeDroppable(x as DeviceInfo)));
        }
        #endregion
    }

    /// <summary>
    /// A DeviceInfo copy that can be dragged from the toolbox; it keeps the DeviceInfo it was built
    /// from and hands that one to the product when dropped.
    /// </summary>
    public class DroppableGenericSpeaker : DeviceInfo, IDragSource
    {
        private DeviceInfo _devInfo;

        public DroppableGenericSpeaker(DeviceInfo devInfo)
        {
            _devInfo = devInfo;
        }

        #region IDragSource Implementations
        /// <summary>
        /// Always true, so every wrapper in the list can start a drag.
        /// </summary>
        public Boolean IsDragSource
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Looks up the product by this copy's Model, attaches the original DeviceInfo to it, and
        /// returns a toolbox item whose image comes from the speaker's ImagePath and whose quantity
        /// comes from this copy's GenericSpeaker.
        /// </summary>
        public object ProvideDataObject()
        {
            IProductInfo pi = NodeCollectionManager.Instance.Products.FindProductClassName(Model);
            pi.DeviceInfo = _devInfo;

            Image image = new Image()
            {
                Source = new BitmapImage(pi.DeviceInfo.GenericSpeaker.ImagePath)
            };

            pi.ContainerType = DeviceContainerType.JBLVTXX;
            DeviceToolboxItem item = new DeviceToolboxItem(Model, pi.Order, image, pi)
            {
                ProductQuantity = GenericSpeaker.ProductQuantity
            };

            return item;
        }
        #endregion
    }
}
