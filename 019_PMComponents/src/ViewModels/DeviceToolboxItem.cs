using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using Foundation;
using System.Windows.Controls;
using Foundation.Interfaces;
using System.Windows.Media;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.ViewModels
{
    using Caliburn.Micro;

    /// <summary>
    /// Defines a general base class for all device toolbox items
    /// Provides methods and functionality to be shared and implemented by derived classes in PMComponents.ViewModels
    /// </summary>
    public class DeviceToolboxItem : PropertyChangedBase, IDeviceToolboxItem, IDragSource
    {
        private const int MaxNonspeakerQuantity = 60;

        private readonly string _name;
        private readonly ImageSource _imageSource;
        private int _quantity;
        private readonly ushort _order;

        /// <summary>
        /// Constructor for DeviceToolboxItem class
        /// </summary>
        /// <param name="name">Device name</param>
        /// <param name="order">The rendering order of the device in the toolbox</param>
        /// <param name="image">Device's associated image</param>
        /// <param name="pInfo">The product info of a device from the Toolbox</param>
        public DeviceToolboxItem(string name, ushort order, Image image, IProductInfo pInfo)
        {
            _name = name;
            ToolboxName = name;
            _order = order;
            _imageSource = image.Source;
            // Each new item starts with a quantity of one.
            _quantity = 1;
            ProductInfo = pInfo;
        }

        /// <summary>
        /// Gets the name of the device from the <see cref="IResourceNode"/> (used as the key to obtain further information and to place the device on the canvas [should not be used as a display name]).
        /// </summary>
        public string ProductName
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets or Sets the name of the device in the toolbox
        /// </summary>
        public string ToolboxName { get; set; }

        /// <summary>
        /// Gets a value indicating the rendering order of the device within the toolbox
        /// </summary>
        public ushort Order
        {
            get { return _order; }
        }

        /// <summary>
        /// Gets the image to be represented in the toolbox related to the device
        /// </summary>
        public ImageSource ImageSource
        {
            get { return _imageSource; }
        }

        public Visibility ContainerImageVisibility
        {
            get { return Visibility.Visible; }
        }

        /// <summary>
        /// Gets or Sets the quantity of this device present in the venue
        /// </summary>
        public int ProductQuantity
        {
            get
            {
                // The getter caps the returned value at MaxQuantity while the setter stores any
                // value, so the stored count can exceed what is read back.
                if(_quantity > MaxQuantity)
                {
                    return MaxQuantity;
                }
                return _quantity;
            }
            set
            {
                _quantity = value;

                // The notification fires even when the stored value exceeds the cap and the
                // visible value does not change.
                NotifyOfPropertyChange(() => ProductQuantity);
            }
        }

        /// <summary>
        /// The maximum quantity number allowed for this device
        /// </summary>
        public int MaxQuantity
        {
            get
            {
                // Names not registered as products are treated as non-speaker devices with the
                // general limit of 60.
                if (!NodeCollectionManager.Instance.Products.Contains(ProductName))
                {
                    return MaxNonspeakerQuantity;
                }

                // Generic products are limited to 24 regardless of their category.
                if (NodeCollectionManager.Instance.Products[ProductName].IsGeneric)
                {
                    return 24;
                }

                DeviceCategory type =
                    NodeCollectionManager.Instance.Products[ProductName].Category;

                if (type == DeviceCategory.Amplifier)
                {
                    return 24;
                }
                if (type == DeviceCategory.Loudspeaker)
                {
                    // Loudspeakers have the tightest limit, 6; any other category gets 60.
                    return 6;
                }
                return MaxNonspeakerQuantity;
            }
        }

        /// <summary>
        /// Gets or sets the product info
        /// </summary>
        public IProductInfo ProductInfo { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not this item is a drag source
        /// </summary>
        public bool IsDragSource
        {
            get { return true; }
        }

        /// <summary>
        /// Provides the data object for this DragSource
        /// </summary>
        /// <returns>Returns the data object</returns>
        public object ProvideDataObject()
        {
            // The dragged data is the toolbox item itself, not a copy.
            return this;
        }
    }
}
