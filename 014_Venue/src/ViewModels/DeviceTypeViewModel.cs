namespace Venue.ViewModels
{
    using System;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Venue;
    using Utilities;
    using Utilities.ViewModels;

    /// <summary>
    /// Defines the <see cref="DeviceTypeViewModel" />
    /// </summary>
    public class DeviceTypeViewModel : SurfaceTypeViewModel
    {
        #region Private Fields

        /// <summary>
        /// Defines the _type
        /// </summary>
        private QuantityItem<IProductInfo> _type;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTypeViewModel"/> class.
        /// </summary>
        /// <param name="t">The t<see cref="IProductInfo"/></param>
        public DeviceTypeViewModel(IProductInfo t)
            : base()
        {
            // The product is wrapped in a QuantityItem, and Type returns that wrapper rather than
            // the bare IProductInfo.
            _type = new QuantityItem<IProductInfo>(t);
            // The display name is read from the product once, so later changes to the product name
            // are not reflected here.
            this.DisplayName = t.ProductName;
        }

        /// <summary>
        /// Gets the Type
        /// </summary>
        public override object Type
        {
            get { return _type; }
        }
    }
}
