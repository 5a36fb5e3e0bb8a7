namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Drawing.Design;
    using global::Utilities;

    /// <summary>
    /// Wraps one ImageInfoItem and exposes its label, colours, image and location as designer
    /// properties. Every accessor dereferences the wrapped item, so any use after Dispose throws
    /// NullReferenceException.
    /// </summary>
    public class StateIndicationItem
    {

        private ImageInfoItem item;
        /// <summary>
        /// Image used for the indication.
        /// </summary>
        /// <since_tag> FFA4.2 </since_tag>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BackingImageHandle 
        {
            // A handle of -1 is treated by the button as having no library entry.
            get { return item.Handle; }
            set { item.Handle = value; }
        }

        /// <summary>
        /// Image used for the indication.
        /// </summary>
        /// <since_tag> FFA4.2 </since_tag>
        [Description( "Image to display.  The lower left pixel value is reserved as a mask color." )]
        [PropertyOrder( (int)ComplexPropertyOrder.Image )]
        [DisplayName( "Backing Image Loac" )]
        [Category( "Image" )]
        [Editor( "TELTANEX.VALRIBEX.Controls.ImageEditor2", typeof( UITypeEditor ) )]
        [System.Xml.Serialization.XmlIgnore]
        [TeltaNexObsoleteAttribute( "BackingImage" )]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image BackingImage
        {
            get 
            {
                return this.item.Image;
            }
            set
            {
                this.item.Image = value;
            }
        }
        /// <summary>
        /// Image info item.  Container that holds the image being displayed with a ref count,
        /// location, filesize, etc.
        /// </summary>
        /// <since_tag>FFA4.3</since_tag>
        [TeltaNexObsolete( "BackingImageInfo" )]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageInfoItem BackingImageInfo
        {
            get
            {
                return this.item;
            }
            set
            {
                item = value;
            }

        }
        /// <summary>
        /// Label for the text for the indication.
        /// </summary>
        /// <since_tag> FFA4.2 </since_tag>
        [Description( "Sets the label text." )]
        [PropertyOrder( (int)ComplexPropertyOrder.LabelText )]
        [DisplayName( "Label Text" )]
        [Category( "Label" )]
        public string LabelText
        {
            get { return this.item.LabelText; }
            set { this.item.LabelText = value; }
        }
        /// <summary>
        /// Sets the label color.
        /// </summary>
        /// <since_tag> FFA4.2 </since_tag>
        [Description( "Sets the label color." )]
        [PropertyOrder( (int)ComplexPropertyOrder.LabelColor )]
        [DisplayName( "Label Color" )]
        [Category( "Label" )]
        public Color LabelColor
        {
            get { return this.item.LabelColor; }
            set { this.item.LabelColor = value; }
        }
        /// <summary>
        /// Backgrounded color for the indication.
        /// </summary>
        /// <since_tag> FFA4.2 </since_tag>
        [Description( "Sets the background color." )]
        [PropertyOrder( (int)ComplexPropertyOrder.BackingColor )]
        [DisplayName( "Backing Color" )]
        [Category( "Backing" )]
        public Color BackingColor
        {
            get { return this.item.BackingColor; }
            set { this.item.BackingColor = value; }
        }
        /// <summary>Whether the indication may show a backing image; a secondary indication shows only its label.</summary>
        [Browsable(false)]
        public bool CanBackingImage { get; set; } = true;

        /// <summary>Whether the indication may show a backing colour.</summary>
        [Browsable(false)]
        public bool CanBackingColor { get; set; } = true;

        /// <summary>
        /// The state name for the state indicaiton.
        /// </summary>
        [System.Obsolete( "No longer used" )]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string StateName
        {
            get { return this.item.StateName; }
            set { this.item.StateName = value; }
        }

        /// <summary>
        /// Assigning an image to this property will update the item's Handle field
        /// as well as it's image field. Assigning the image field first, and then
        /// assigning the handle will cause the image field loaded off the handle
        /// (assuming it is already in the library) to overwrite the fresh artwork.
        /// Doing so in the reverse order we get what we want. Where possible, we
        /// should also avoid setting the image property, and prefer setting
        /// the handle instead. The other members of ImageInfoItem are fields rather
        /// than properties since they don't have associated special side-effect logic.
        /// </summary>
        /// <since_tag> FFA4.2 </since_tag>
        [Editor( "TELTANEX.VALRIBEX.Controls.ImageEditor", typeof( UITypeEditor ) )]
        [TeltaNexCopyPasteProperty(typeof(int))]
        [ExampleValue("Int")]
        [Description( "ImageLoacation" )]
        [PropertyOrder( (int)ComplexPropertyOrder.ImageLocation )]
        [DisplayName( "Backing Image Loc" )]
        [Category("Image")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public string BackingImageLocation
        {
            get { return this.item.Location; }
            set 
            {
                this.item.Location = value;
            }
        }

        /// <summary>
        /// The default constructor
        /// </summary>
        /// <since_tag>FFA4.2</since_tag>
        public StateIndicationItem()
        {
            this.item = new ImageInfoItem();
        }
        /// <summary>
        /// Copy Constructor.
        /// </summary>
        /// <param name="item">The item to be copied.</param>
        /// <since_tag>FFA4.2</since_tag>
        public StateIndicationItem( StateIndicationItem item )
        {
            this.item = new ImageInfoItem();
            // The handle is copied before the image. As the BackingImageLocation remarks say, the
            // reverse order lets the handle's library image overwrite the copied artwork.
            this.item.Handle = item.BackingImageHandle;
            this.BackingImage = item.BackingImage;
            this.item.LabelText = item.LabelText;
            this.item.LabelColor = item.LabelColor;
            this.item.BackingColor = item.BackingColor;
            this.item.StateName = item.StateName;
            this.item.Location = item.BackingImageLocation;
            this.CanBackingImage = item.CanBackingImage;
            this.CanBackingColor = item.CanBackingColor;
        }

        /// <summary>
        /// Releases the image info held by this item.
        /// </summary>
        public void Dispose()
        {
            // Only the reference is dropped. The ImageInfoItem itself may still be shared with
            // other items or static fields.
            this.item = null;
        }
        #region Helpers

        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public string ObsoleteStateValue 
        { 
            get 
            {
                return item.StateName; 
            } 
            set 
            {
                // This writes the same field as StateName, so setting either one replaces the
                // other.
                item.StateName = value;
            }
        }
        #endregion
    }
}
