namespace Venue.ViewModels
{
    #region Usings

    using Explorer.ViewModels;

    using Foundation;
    using Foundation.Interfaces;

    #endregion

    /// <summary>
    /// An entry of the product tree: a brand, a family or a model, keyed by its name. A model entry
    /// gets its product from the product list and drags it onto the venue.
    /// </summary>
    public class ProductExplorerItem : ExplorerItemViewModel<string, IProductExplorer>, IProductExplorerItem
    {
        private readonly bool _isDragSource;
        private QuantityItem<IProductInfo> _product;
        private string _brandImagePath;

        public ProductExplorerItem(IProductExplorer model, ProductExplorerItem parent, bool isDragSource)
            : base(model, parent)
        {
            _isDragSource = isDragSource;
        }

        /// <summary>
        /// The name in the product list (the tree shows the display name).
        /// </summary>
        public string Name
        {
            get { return _model.Name; }
        }

        public override string DisplayName
        {
            get { return _model.DisplayName; }
            set
            {
                _model.DisplayName = value;
                NotifyOfPropertyChange(() => DisplayName);
            }
        }

        /// <summary>
        /// The brand's small image, shown beside a brand entry.
        /// </summary>
        public string BrandImagePath
        {
            get { return _brandImagePath; }
            set
            {
                _brandImagePath = value;
                NotifyOfPropertyChange(() => BrandImagePath);
            }
        }

        public QuantityItem<IProductInfo> Product
        {
            get { return _product; }
            set
            {
                _product = value;
                NotifyOfPropertyChange(() => Product);
            }
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            return true;
        }

        public override bool IsDragSource
        {
            get { return _isDragSource && _product != null; }
        }

        public override object ProvideDataObject()
        {
            return _product;
        }

        protected override string CreateUniqueId()
        {
            return _model.Name;
        }
    }
}
