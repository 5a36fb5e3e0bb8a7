namespace Venue.ViewModels
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Xml;
    using System.Xml.Linq;

    using Caliburn.Micro;
    using Controls;
    using Explorer.ViewModels;
    using Infragistics.Windows.DockManager;
    using Utilities;
    using Utilities.ViewModels;

    using Foundation;
    using Foundation.Interfaces;

    #endregion

    public class ProductsViewModel : AuxiliaryScreen, IProducts, IHandleModeChanged<IModeChangedMessage>, IHandle<ISessionChangedMessage>, IReapOnlyOnApplicationClose, IHaveCustomVisibilityConditions, IWindowViewModel, IHaveDockingPrecedence
    {
        #region Data

        private IObservableCollection<ITreeViewItem> _items;
        private ITreeViewItem _activeItem;
        private ITreeViewItem _lastActiveItem;
        private ITreeItemStore _store;

        /// <summary>
        /// The Products stored by brand.
        /// </summary>
        protected BindableCollection<HeaderedItemsViewModel<IProductInfo>> _products;
        private IEventAggregator _events;
        private IStateMachine _stateMachine;
        private bool _isKioskMode;
        private bool _multiSelect;
        private IWindowRemote _remote;
        private IWindowGovernor _windowGovernor;

        #endregion

        #region Lifespan

        public ProductsViewModel(
            IEventAggregator events,
            IStateMachine stateMachine,
            ICommonRemoteFactory commonRemoteFactory,
            IWindowGovernor windowGovernor,
            ITreeItemStore store)
        {
            if (events == null || stateMachine == null || commonRemoteFactory == null || windowGovernor == null || store == null)
            {
                throw new System.ArgumentException("ProductsViewModel constructor");
            }

            this._store = store;
            this.DisplayName = "Devices";

            this._products = new BindableCollection<HeaderedItemsViewModel<IProductInfo>>();

            this._stateMachine = stateMachine;

            this._events = events;
            // Subscribing to the event aggregator is what lets the Handle methods below receive
            // session and mode messages.
            this._events.Subscribe(this);

            this._items = new BindableCollection<ITreeViewItem>();
            this._remote = commonRemoteFactory.CreateRemote(() => this, WaysToDisappear.DoNothing);
            this._windowGovernor = windowGovernor;

            this._stateMachine.Subscribe(this, FunctionalityModes.KioskMode);

            // We need to register for updates to the Tree collection, so that we can implement the "Select All" / "Clear All" buttons.
            this._store.SubscribeItemsToUpdate(TreeItemType.Product, this._items);

            // allow multi-device selection by default
            this.AllowMultipleSelection = true;
        }
        #endregion

        #region Life cycle events

        /// <summary>
        /// Handles SelectAll and ClearAll buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void OnButtonClicked(object sender, RoutedEventArgs eventArgs)
        {
            ToggleButton button = sender as ToggleButton;

            if (button != null)
            {
                // A null IsChecked is treated as unchecked, so it collapses.
                this.ExpandAll(button.IsChecked == true ? true : false); 
            }
        }

        /// <summary>
        /// Handles exapanding Groups, Brands and Families.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void OnExpanded(object sender, RoutedEventArgs eventArgs)
        {
            var treeViewItem = sender as ITreeViewItem;

            if (treeViewItem != null)
            {
                // Only top-level items that are not yet expanded are expanded here; the event is
                // marked handled either way so it does not bubble to parent items.
                if (this.Items.Contains(treeViewItem) && !treeViewItem.IsAlreadyExpanded)
                {
                    treeViewItem.Expand();
                }

                eventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Handles visibility state changes
        /// </summary>
        /// <param name="message"></param>
        public void Handle(ISessionChangedMessage message)
        {
            var contentPane = this._windowGovernor.Find(this, null) as IContentPane;

            if (contentPane != null)
            {
                // We need to get current read only mode and auxiliary display and put in function in What's new
                var inCorrectMode = this._stateMachine.IsInMode(Offline.False) && this._stateMachine.IsInMode(AuxiliaryDisplay.False);
                // and allowed to show is dependant on whether in specified mode as well as kiosk mode
                var showing = IsAllowedToShow == true && inCorrectMode == true;
                contentPane.Visibility = showing == true ? Visibility.Visible : Visibility.Collapsed;

                // Two part issue...
                // 1. DockManager Issue: Force item to be focused so that DockMan will show it if it was just shown from a collapsed mode
                // http://help.infragistics.com/Help/NetAdvantage/WPF/2012.1/CLR4.0/html/DockMan_Using_DockingWindow.html
                // 2. DockManager Issue: The DockingWindow has a visibility property on it as well as the Pane.  In kiosk mode, you can't drag a window open if the DockingWindow is set to visible, but the pane is collapsed.
                // http://www.infragistics.com/community/forums/p/58468/374900.aspx#374900
                if (showing == true)
                {
                    // The pane is brought into view after being made visible so the dock manager
                    // actually displays a pane that was collapsed.
                    contentPane.BringIntoView();
                }
            }
            else
            {
                TelnetLog.Fail("The products view model expects to be in a content pane, but isn't.");
            }
        }

        /// <summary>
        /// Should products explorer be visible?
        /// </summary>
        private bool IsAllowedToShow
        {
            get
            {
                // Visibility needs both the right to create rooms and not being in kiosk mode.
                return this.CanAddNodes == true && this._isKioskMode == false;
            }
        }

        /// <summary>
        /// Modes Changed...now listening for "visible" or not
        /// </summary>
        /// <param name="modeChange"></param>
        public void Handle(IModeChangedMessage modeChange)
        {
            // Hide in kiosk mode
            if (this._stateMachine.IsInMode(FunctionalityModes.KioskMode))
            {
                // Kiosk mode is latched here and never reset in this class, so the window stays
                // hidden afterwards.
                this._isKioskMode = true;
                this._windowGovernor.Hide(this, null);
            }
        } 
        #endregion

        /// <summary>
        /// Selects a node in Products.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mouseButtonEventArgs"></param>
        public void SelectTreeViewItem(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            TreeViewItem item = sender as TreeViewItem;

            if (item != null)
            {
                item.Focus();

                // Marking the click handled keeps the focused item from passing the click on to
                // its parent tree items.
                mouseButtonEventArgs.Handled = true;
            }
        }

        #region IProducts Implementation

        /// <summary>
        /// Helper method to handle when a device has been selected.
        /// </summary>
        /// <param name="e"></param>
        public void HandleMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }
        #endregion

        #region IRequireGeometry Implementation

        /// <summary>
        /// Updates the geometry for the control.
        /// </summary>
        /// <param name="model"></param>
        public void GetModels(Foundation.Interfaces.ProductInfoCollection model)
        {
            // Refresh the collection.
            var brands = from product in model.Collection.OfType<IProductInfo>()
                         group product by product.GroupName into brand
                         select new HeaderedItemsViewModel<IProductInfo>(brand.Key, from p in brand orderby p.ProductName select p
                                , "/Resources/BrandIcons/{0} Devices window 16.png"
                                , "/Resources/BrandIcons/{0} 24.png");

            // We add the device groups.
            // add back and order by key (Brand name).
            this._products.Clear();
            this._items.Clear();
            this._products.AddRange(brands.OrderBy(b => b.Header));

            // The brand groups must exist before the tree is populated, because
            // UpdateProductTreeView matches tree brands against them.
            LoadDeviceOrder(model);
            UpdateProductTreeView();
        }

        #endregion

        #region IDataModelViewModel
        /// <summary>
        /// The currently selected Device in the UI.
        /// </summary>
        public object ActiveItem
        {
            get
            {
                return this._activeItem;
            }

            set
            {
                // The previous selection is kept before the new one is stored.
                this._lastActiveItem = this._activeItem;

                // Values that are not tree items are stored as null.
                this._activeItem = value as ITreeViewItem;
                this.NotifyOfPropertyChange("ActiveItem");
            }
        }
        #endregion

        #region ISupportTreeViewUpdate Implementation

        /// <summary>
        /// Gets the Explorer view items generated from the Product Info File.
        /// </summary>
        public IObservableCollection<ITreeViewItem> Items
        {
            get
            {
                return this._items;
            }
        }

        /// <summary>
        /// Allow single selection or multiselection.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get
            {
                return this._multiSelect;
            }

            set
            {
                this._multiSelect = value;
                this.NotifyOfPropertyChange(() => this.AllowMultipleSelection);
            }
        }

        #endregion

        /// <summary>
        /// Category Product items are added to device tree.
        /// </summary>
        private void UpdateProductTreeView()
        {
            foreach (ProductExplorerItem item in this.Items.OfType<ProductExplorerItem>())
            {
                foreach (HeaderedItemsViewModel<IProductInfo> productVm in this._products)
                {
                    // A group is matched by the brand of its first product; this needs every group
                    // to have at least one product.
                    if (item.Name.Equals(productVm.Items.First().Data.Brand))
                    {
                        foreach (var productItem in productVm.Items)
                        {
                            if (!string.IsNullOrEmpty(productVm.SmallImageUri))
                            {
                                // A group's small image becomes the brand image whenever it is not
                                // empty.
                                item.BrandImagePath = productVm.SmallImageUri;
                            }

                            AddProductToTreeViewChild(productItem, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Helper method for recursive case where the root node (Audio, Rackmount, etc) hasn't been assigned a Product.
        /// </summary>
        /// <param name="productItem">Product to add under this category</param>
        /// <param name="childItem">Container to add Product to</param>
        private void AddProductToTreeViewChild(QuantityItem<IProductInfo> productItem, ProductExplorerItem childItem)
        {
            IProductInfo product = productItem.Data;
            // Determine if the root category is the device category.
            if (childItem.Children.Count > 0)
            {
                foreach (ProductExplorerItem grandChildItem in childItem.Children)
                {
                    // Determine if the Child is root of Product category.
                    if (grandChildItem.Children.Count > 0)
                    {
                        // Items with children are categories, so the search recurses down to leaf
                        // nodes.
                        AddProductToTreeViewChild(productItem, grandChildItem);
                    }
                    else if (string.Compare(grandChildItem.Name, product.ProductName, true) == 0)
                    {
                        // Found the device category.
                        grandChildItem.Product = productItem;

                        // we found the node that is this product
                        if (grandChildItem.Model is IProductExplorer detail)
                        {
                            detail.AboutDevice = product.AboutDevice;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// determine if the current logged in user has previledges to create/modify IVenueObject.
        /// </summary>
        private bool CanAddNodes
        {
            get
            {
                var session = AccessControlProvider.Manager.CurrentSessionAccessor;

                // With no session every user may add nodes; otherwise the new-room permission
                // decides.
                return session == null || session.IsAllowedGuiFunction(GuiFunctionIndexes.NewRoom);
            }
        }

        /// <summary>
        /// Expands all the nodes at any level.
        /// </summary>
        /// <param name="isExpand"></param>
        private void ExpandAll(bool isExpand)
        {
            foreach (ITreeViewItem tvm in this._items)
            {
                tvm.ExpandAll(isExpand);
            }
        }

        /// <summary>
        /// Sorts the product tree structure based on preference.
        /// </summary>
        /// <param name="model"></param>
        private void LoadDeviceOrder(ProductInfoCollection model)
        {
            var filepath = Path.Combine(TeltaNexStrings.DEVICE_INFO_PATH, TeltaNexApplication.GetDeviceOrderFileName);
            // Without the order file no brands are added and the tree stays empty.
            if (File.Exists(filepath))
            {
                using (var fs = new FileStream(filepath, FileMode.Open, System.IO.FileAccess.Read))
                {
                    XmlTextReader xmlReader = new XmlTextReader(fs);
                    // Clearing the resolver stops the reader from fetching external entities or
                    // DTDs referenced by the file.
                    xmlReader.XmlResolver = null;
                    // Load sorted items which serve as the tree structure.
                    var parentElement = XElement.Load(xmlReader);
                    if (parentElement.HasElements)
                    {
                        // Brands are added in the order they appear in the file, which sets the
                        // tree order.
                        foreach (XElement brandData in parentElement.Elements())
                        {
                            this.AddBrand(brandData, model);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a ProductItem.
        /// </summary>
        /// <param name="productItem">XML node containing tree data.</param>
        /// <param name="parent">Parent node for the item</param>
        /// <param name="isDragSource">Whether the item is a drag source or list header.</param>
        private ProductExplorerItem CreateProductCategoryItem(XElement productItem, ProductExplorerItem parent, bool isDragSource = false)
        {
            string name = string.Empty;
            
            var intname = productItem.Attribute("Name");
            if (intname != null)
            {
                name = intname.Value;
            }

            var disName = productItem.Attribute("DisplayName");
            string displayName = disName != null ? disName.Value : name;

            // An element with neither a Name nor a DisplayName attribute uses its text content for
            // both.
            if (intname == null && disName == null)
            {
                name = displayName = productItem.Value;  // Specific to Audio at this time
            }

            IProductExplorer node = new ProductExplorerDetails(name, displayName);

            ProductExplorerItem deviceTreeItem = new ProductExplorerItem(node, parent, isDragSource);

            return deviceTreeItem;
        }

        /// <summary>
        /// Adds a Brand and its units to the tree.
        /// </summary>
        /// <param name="brandData">Contains the brand info from the XML.</param>
        private void AddBrand(XElement brandData, ProductInfoCollection model)
        {
            // Create and add a Brand
            ProductExplorerItem brandItem = CreateProductCategoryItem(brandData, null, false);

            if (brandData.HasElements)
            {
                // Create and add a family
                this.AddFamily(brandData, brandItem, model);

                // Only add brands that have products that we support.
                if (brandItem.Children.Count > 0)
                {
                    // Brands with no supported products are left out of the tree.
                    this._items.Add(brandItem);
                }
            }
        }

        /// <summary>
        /// Adds a family and its units to the tree.
        /// </summary>
        /// <param name="familyData">Contains the family info from the XML.</param>
        /// <param name="parentDevice">The brand the family belongs to.</param>
        private void AddFamily(XElement familyData, ProductExplorerItem parentDevice, ProductInfoCollection model)
        {
            if (familyData == null)
            {
                return;
            }

            // add devices
            foreach (XElement unitData in familyData.Elements())
            {
                // If after we have added the Product name for a model and the file does not contain a path
                // to the product then the Product is not supported.
                if (unitData.Name.LocalName.Equals("Model"))
                {
                    var unit = CreateProductCategoryItem(unitData, parentDevice, isDragSource: true);
                    // Add the product to the product tree only if it is supported i.e. a product info block is in devicebrandinfo
                    if (model.Contains(unit.Name))
                    {
                        parentDevice.Children.Add(unit);
                    }
                }
                else
                {
                    var subCategoryDevice = CreateProductCategoryItem(unitData, parentDevice);

                    // add to overall tree
                    parentDevice.Children.Add(subCategoryDevice);

                    // get any devices under subfolders
                    AddFamily(unitData, subCategoryDevice, model);

                    // What happens if the item has no children?  We need to cascade through and remove any shells.  
                    if (subCategoryDevice.Children.Count == 0)
                    {
                        // Empty categories are removed so only branches leading to supported
                        // products remain.
                        parentDevice.Children.Remove(subCategoryDevice);
                    }
                }
            }
        }

        #region IRemoteRunnableViewModel

        /// <summary>
        /// Gets the remote interface for this content provider.
        /// </summary>
        public IWindowRemote Remote
        {
            get
            {
                return this._remote;
            }
        }

        #endregion

        #region IWindowViewModel

        /// <summary>
        /// Initial docking settings for this window.
        /// </summary>
        /// <returns></returns>
        public DockManagerSettings DefaultDisplaySettings
        {
            get
            {
                // Docked window
                return new DockManagerSettings(true, PaneLocation.DockedLeft, true, true, false, false, false, false, null);
            }
        }

        /// <summary>
        /// Docking order for this window.
        /// </summary>
        /// <returns></returns>
        public DocumentOrderOptions DockOrder
        {
            get
            {
                return DocumentOrderOptions.Anywhere;
            }
        }

        /// <summary>
        /// If the window is associated with a a venue element, obtain the key for that element here.
        /// </summary>
        public IVenueElementKey AssociatedElementKey
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Whether a new view of the same nature as this view instance should replace this one under the same conditions.
        /// </summary>
        public bool ReplacesViewsOfSameOrder
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Whether the window is allowed to be shown.
        /// </summary>
        public bool CustomVisibilityCondition
        {
            get
            {
                return IsAllowedToShow;
            }
        }

        #endregion
    }
}
