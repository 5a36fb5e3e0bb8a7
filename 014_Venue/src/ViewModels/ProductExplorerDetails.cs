namespace Venue.ViewModels
{
    using System.ComponentModel;

    using Utilities;

    using Foundation;
    using TELTANEX.VALRIBEX.Controls;

    /// <summary>
    /// This is the data for the property grid to ProductExplorerItem
    /// </summary>
    public class ProductExplorerDetails : IProductExplorer
    {
        private string _name;
        private string _displayName;
        private string _aboutDevice;

        /// <summary>
        /// Constructor to create the object.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="displayName">Used for Main displayname hierarchy items.</param>
        public ProductExplorerDetails(string name, string displayName = "")
        {
            this._name = name;
            // An empty display name falls back to the name; a null display name throws here.
            this._displayName = displayName.Equals(string.Empty) ? name : displayName;
        }

        #region Properties

        /// <summary>
        /// Property Grid Properties are provided below this comment.
        /// </summary>
        [Browsable(false)] // hide this value but keep for mapping
        public string Name
        {
            get
            {
                return this._name;
            }
        }

        /// <summary>
        /// Property Grid Properties are provided below this comment.
        /// </summary>
        [Browsable(false)] // hide this value but keep for mapping
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }

            set
            {
                this._displayName = value;
            }
        }

        /// <summary>
        /// Property Grid Properties are provided below this comment.
        /// </summary>
        [ReadOnly(true)]
        [PropertyOrder(110)]
        [Description("Information about the device.")]
        [Category("\t\tGeneral")]
        [DisplayName("About Device")]
        public string AboutDevice
        {
            get
            {
                return this._aboutDevice;
            }

            set
            {
                this._aboutDevice = value;
            }
        }
        #endregion
    }
}
