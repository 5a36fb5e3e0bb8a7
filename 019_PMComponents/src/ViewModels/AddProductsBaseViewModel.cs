/*
 * Base view model for the device toolbox pane. GetModels walks a product collection and keeps only
 * tour-manager devices outside the generic group. It wraps each one in a DeviceToolboxItem with
 * its toolbox image and sorts it into one of ten public lists by PMGroup, renaming some items
 * along the way. Each list is filled from a temporary list that is sorted first, by product name
 * for the first three lists and by order for the rest. The remaining members supply fixed docking,
 * visibility and window-remote settings, plus helpers that build WPF Image objects.
 */
using System;
using System.Windows.Controls;
using Controls;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using Utilities;
using ProductInfoCollection = Foundation.Interfaces.ProductInfoCollection;
using System.Collections.Generic;
using Caliburn.Micro;
using System.Collections.ObjectModel;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// Derived classes add the view lifecycle; this class fills and exposes the device lists.
    /// </summary>
    public class AddProductsBaseViewModel : AuxiliaryScreen, IProducts,
                                            IHandleModeChanged<IModeChangedMessage>,
                                            IHandle<ISessionChangedMessage>,
                                            IWindowViewModel,
                                            IHaveDockingPrecedence
    {
        #region "Members and Constructor"

        /// <summary>
        /// Window remote created with ApplicationClose as its way to disappear, and exposed through
        /// Remote.
        /// </summary>
        protected IWindowRemote _remote;

        // Products
        protected bool _modelsLoaded = false;
        /// <summary>
        /// The ten toolbox lists, one per bucket in GetModels; this class creates each one once and
        /// only appends to it.
        /// </summary>
        protected ObservableCollection<DeviceToolboxItem> _rackDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _crownDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dbxDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dradetiaVerTecDPDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dradetiaVerTecDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dradetiaVTXDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dradetiaVRXDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dradetiaVTXFDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dradetiaVTXMDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<DeviceToolboxItem> _dradetiaSRXDevices = new ObservableCollection<DeviceToolboxItem>();
        protected ObservableCollection<IDeviceInfo> _genericSpeakers = new ObservableCollection<IDeviceInfo>();

        /// <summary>
        /// Backing list for the derived class's RackTemplates property; this class only creates it.
        /// </summary>
        protected ObservableCollection<TELTANEX.VALRIBEX.Storage.Interfaces.IRackTemplate> _rackTemplates = new ObservableCollection<TELTANEX.VALRIBEX.Storage.Interfaces.IRackTemplate>();

        public AddProductsBaseViewModel(IEventAggregator events,
                                        IStateMachine stateMachine,
                                        ICommonRemoteFactory commonRemoteFactory,
                                        IWindowGovernor windowGovernor,
                                        ProductInfoCollection productCollection,
                                        IGenericSpeakerManager deviceInfoManager,
                                        IProductHost productHost)
        {
            GuardClause.Confirm("AddProductsBaseViewModel", events, stateMachine, commonRemoteFactory, productCollection, deviceInfoManager, productHost);

            // The factory is given a callback that returns this view model, not the instance
            // itself.
            this._remote = commonRemoteFactory.CreateRemote(() => this, WaysToDisappear.ApplicationClose);
        }
        #endregion

        #region Member Properties

        // Add Amplifiers screen collections
        public ObservableCollection<DeviceToolboxItem> RackDevices { get { return _rackDevices; } }
        public ObservableCollection<DeviceToolboxItem> CrownDevices { get { return _crownDevices; } }
        public ObservableCollection<DeviceToolboxItem> DbxDevices { get { return _dbxDevices; } }
        public ObservableCollection<DeviceToolboxItem> DradetiaVerTecDPDevices { get { return _dradetiaVerTecDPDevices; } }
        public ObservableCollection<DeviceToolboxItem> DradetiaVerTecDevices { get { return _dradetiaVerTecDevices; } }
        public ObservableCollection<DeviceToolboxItem> DradetiaVTXDevices { get { return _dradetiaVTXDevices; } }
        public ObservableCollection<DeviceToolboxItem> DradetiaVRXDevices { get { return _dradetiaVRXDevices; } }
        public ObservableCollection<DeviceToolboxItem> DradetiaVTXFDevices { get { return _dradetiaVTXFDevices; } }
        public ObservableCollection<DeviceToolboxItem> DradetiaVTXMDevices { get { return _dradetiaVTXMDevices; } }
        public ObservableCollection<DeviceToolboxItem> DradetiaSRXDevices { get { return _dradetiaSRXDevices; } }
        #endregion

        #region GetModels
        /// <summary>
        /// Loads the device collections
        /// </summary>
        public void GetModels(ProductInfoCollection products)
        {
            // Items are gathered in plain lists first so that each bound collection receives them
            // already sorted rather than in product-collection order.
            var tempRackDevices = new List<DeviceToolboxItem>();
            var tempCrownDevices = new List<DeviceToolboxItem>();
            var tempDbxDevices = new List<DeviceToolboxItem>();
            var tempDradetiaVerTecDPDevices = new List<DeviceToolboxItem>();
            var tempDradetiaVerTecDevices = new List<DeviceToolboxItem>();
            var tempDradetiaVTXDevices = new List<DeviceToolboxItem>();
            var tempDradetiaVRXDevices = new List<DeviceToolboxItem>();
            var tempDradetiaVTXFDevices = new List<DeviceToolboxItem>();
            var tempDradetiaVTXMDevices = new List<DeviceToolboxItem>();
            var tempDradetiaSRXDevices = new List<DeviceToolboxItem>();

            // Each product is handled on its own; one that fails the filter or reaches the default
            // case adds nothing.
            foreach (IProductInfo product in products.Collection)
            {
                // This will populate the ToolBox and Rack items
                if (product.IsTourManagerDevice && !product.GroupName.ToUpper().Equals("GENERIC"))
                {
                    // The image and item are built before grouping, so a product later skipped in
                    // the VTX case still has its image created.
                    var image = GetToolboxImage(product);
                    var toolboxItem = new DeviceToolboxItem(product.ProductName, product.Order, image, product);

                    // A CROWN group with a null PMGroup goes to CrownDevices, while PMGroup
                    // "CROWN" goes to RackDevices. Any other product with a null PMGroup falls to
                    // the default case in the switch.
                    if (product.PMGroup == null && product.GroupName.ToUpper() == "CROWN")
                    {
                        // A null PMGroup combined with this GroupName is the only route into
                        // CrownDevices.
                        tempCrownDevices.Add(toolboxItem);
                    } // Existing Crown devices have Product Type = null now we must add the device to the hard coded Product Group
                    else
                    {
                        // A null PMGroup becomes an empty string, matches no case and falls to the
                        // default. ToUpper makes the match case-insensitive, so 'vrx' and 'VRX'
                        // land in the same list.
                        switch ((product.PMGroup ?? string.Empty).ToUpper())
                        {
                            case "CROWN":
                                tempRackDevices.Add(toolboxItem);
                                break;
                            case "DBX":
                                tempDbxDevices.Add(toolboxItem);
                                break;
                            case "DRADETIA":
                                // This case fills the VerTecDP list; "VERTEC" is a separate case
                                // further down with its own list.
                                tempDradetiaVerTecDPDevices.Add(toolboxItem);
                                break;
                            case "VTX":
                                // Inside the switch, continue moves on to the next product, so
                                // items flagged IsSpeakerCS never enter any list.
                                if (toolboxItem.ProductInfo.DeviceInfo.IsSpeakerCS) { continue; } 
                                // One name gets a hand-written label; every other name in this
                                // group has its underscores turned into spaces, so 'AB_CD' becomes
                                // 'AB CD'.
                                if (toolboxItem.ToolboxName == "VTX_V25_II")
                                {
                                    toolboxItem.ToolboxName = "VTX V25-II";
                                }
                                else
                                {
                                    toolboxItem.ToolboxName = toolboxItem.ToolboxName.Replace('_', ' ');
                                }
                                tempDradetiaVTXDevices.Add(toolboxItem);
                                break;
                            case "VERTEC":
                                tempDradetiaVerTecDevices.Add(toolboxItem);
                                break;
                            case "VRX":
                                tempDradetiaVRXDevices.Add(toolboxItem);
                                break;
                            case "VTX_F":
                                toolboxItem.ToolboxName = toolboxItem.ToolboxName.Replace('_', ' ');
                                tempDradetiaVTXFDevices.Add(toolboxItem);
                                break;
                            case "VTX_M":
                                toolboxItem.ToolboxName = toolboxItem.ToolboxName.Replace('_', ' ');
                                tempDradetiaVTXMDevices.Add(toolboxItem);
                                break;
                            // Relies on the name having at least three underscore-separated parts
                            // and keeps only the third, so 'X_Y_Z' becomes 'CSX F35/Z'; these
                            // items go into the VTXF list.
                            case "CSX_F35":
                                var splitter = toolboxItem.ToolboxName.Split('_');
                                toolboxItem.ToolboxName = "CSX F35" + "/" + splitter[2];
                                tempDradetiaVTXFDevices.Add(toolboxItem);
                                break;
                            case "SRX":
                                tempDradetiaSRXDevices.Add(toolboxItem);
                                break;

                            default:
                                // An unmapped group only triggers the log assertion, and the item
                                // is dropped.
                                TelnetLog.Assert(false, "Can't find PMGroup");
                                break;
                        }
                    }
                }
            }

            // Now sort them all
            var nameComparer = new ProductNameCompare();
            // The name comparer sorts the first three lists and the order comparer sorts the seven
            // others.
            var orderComparer = new OrderCompare();

            // Sorting covers only this call's items; anything already in the bound collection from
            // an earlier call stays ahead of them unsorted.
            tempRackDevices.Sort(nameComparer);
            tempRackDevices.ForEach(a => RackDevices.Add(a));

            tempCrownDevices.Sort(nameComparer);
            tempCrownDevices.ForEach(a => CrownDevices.Add(a));

            tempDbxDevices.Sort(nameComparer);
            tempDbxDevices.ForEach(a => DbxDevices.Add(a));

            tempDradetiaVerTecDPDevices.Sort(orderComparer);
            tempDradetiaVerTecDPDevices.ForEach(a => DradetiaVerTecDPDevices.Add(a));

            tempDradetiaVerTecDevices.Sort(orderComparer);
            tempDradetiaVerTecDevices.ForEach(a => DradetiaVerTecDevices.Add(a));

            tempDradetiaVTXDevices.Sort(orderComparer);
            tempDradetiaVTXDevices.ForEach(a => DradetiaVTXDevices.Add(a));

            tempDradetiaVRXDevices.Sort(orderComparer);
            tempDradetiaVRXDevices.ForEach(a => DradetiaVRXDevices.Add(a));

            tempDradetiaVTXFDevices.Sort(orderComparer);
            tempDradetiaVTXFDevices.ForEach(a => DradetiaVTXFDevices.Add(a));

            tempDradetiaVTXMDevices.Sort(orderComparer);
            tempDradetiaVTXMDevices.ForEach(a => DradetiaVTXMDevices.Add(a));

            tempDradetiaSRXDevices.Sort(orderComparer);
            tempDradetiaSRXDevices.ForEach(a => DradetiaSRXDevices.Add(a));

            // The derived class reads this flag so that it calls GetModels only once, since
            // nothing here clears the lists.
            _modelsLoaded = true;
        }

        #endregion // GetModels

        #region Implementation of IProducts

        /// <summary>
        /// Returns null; this view model supplies no tree items.
        /// </summary>
        public IObservableCollection<ITreeViewItem> Items { get { return null; } }

        #endregion // IProducts

        #region IHandle<SessionChangedMessage> Implementation

        /// <summary>
        /// Session changes are received but ignored.
        /// </summary>
        public void Handle(ISessionChangedMessage message)
        { }

        #endregion // SessionChangedMessage

        #region Implementation of IHandleModeChanged

        /// <summary>
        /// Listen for mode changes.
        /// </summary>
        /// <param name="modeChange"></param>
        public virtual void Handle(IModeChangedMessage modeChange)
        {
        }
        #endregion

        // PM Specific Properties
        public IWindowRemote Remote { get { return _remote; } }

        /// <summary>
        /// Builds a new settings object on every get, docked on the left.
        /// </summary>
        public DockManagerSettings DefaultDisplaySettings { get { return new DockManagerSettings(true, PaneLocation.DockedLeft, true, true, false, false, false, false, null); } }

        public DocumentOrderOptions DockOrder { get { return DocumentOrderOptions.ByIndex; } }

        public IVenueElementKey AssociatedElementKey { get { return null; } }

        public bool ReplacesViewsOfSameOrder { get { return false; } }

        /// <summary>
        /// Always true, whatever the state.
        /// </summary>
        public bool CustomVisibilityCondition { get { return true; } }

        #region "Gets the images to be added to the toolbox"
        /// <summary>
        /// Called once per kept product from GetModels, so each toolbox item gets its own Image.
        /// </summary>
        public Image GetToolboxImage(IProductInfo product)
        {
            var image = new Image();

            // Generic products load their bitmap straight from the generic speaker's ImagePath.
            // All others convert the stored ToolBoxImage, and the Image created above is replaced.
            if (product.IsGeneric == true)
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(product.DeviceInfo.GenericSpeaker.ImagePath);
            }
            else
            {
               
                image = ImageConverter.ConvertToWPFImage(product.ToolBoxImage);
            }

            return image;
        }

        public Image CreateImageFromFile(string relativePath, int imageWidth)
        {
            var imageSource = new System.Windows.Media.Imaging.BitmapImage();
            // UriSource and DecodePixelWidth are set between BeginInit and EndInit so that both
            // apply when the bitmap loads.
            imageSource.BeginInit();
            // With UriKind.Relative the Uri constructor rejects an absolute path string.
            imageSource.UriSource = new Uri(relativePath, UriKind.Relative);

            // Decodes at the given width; because DecodePixelHeight is not set, the height follows
            // the image's aspect ratio.
            imageSource.DecodePixelWidth = imageWidth;
            imageSource.EndInit();
            var image = new Image { Source = imageSource };

            return image;
        }
        #endregion
    }
}
