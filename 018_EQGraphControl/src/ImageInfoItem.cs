/*
 * Holds one image library entry: a numeric handle, the source image, a rotated copy that is built
 * on first request, a hash of the image, the resource kind and name, and the number of the
 * garbage-collection pass that last marked it. Setting Handle asks the ImageLibrarian singleton
 * for that handle's image, so a known handle replaces whatever Image held before. Most properties
 * are hidden from designer serialization, but Image is not.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System.ComponentModel;
    using System.Drawing;

    public class ImageInfoItem
    {
        /// <summary>
        /// Handle value for an item with no place in the library; the library's find-or-create
        /// lookups do not register items that carry it.
        /// </summary>
        public const int        BogusHandle = -1;
        private int             _handle;
        private Image           _image;
        /// <summary>
        /// Built once by FlipImage and then kept; setting Image later does not rebuild it.
        /// </summary>
        private Image           _imageFlipped;
        private readonly ResType _resType;
        private readonly string _resourceName;

        // A button state's indication keeps its label, colours and image place with its image.
        public string LabelText;
        public Color LabelColor;
        public Color BackingColor;
        public string StateName;
        public string Location;

        public ImageInfoItem()
        {
            // Same value as BogusHandle, so a default item counts as unregistered.
            _handle             = -1;
            _image              = null;
            _imageFlipped       = null;
            ImageHash           = null;
            _resType            = ResType.UNKNOWN;
            _resourceName       = null;
            GarbageCollectionTag = 0;
        }

        /// <summary>
        /// imgHash is stored as given; the overload below computes it from the image instead.
        /// </summary>
        public ImageInfoItem(int handle, string resourceName, Image image, bool flipped, ResType resType, string imgHash)
        {
            _handle     = handle;
            _image      = image;
            ImageHash   = imgHash;

            // FlipImage reads _image, so it has to run after _image is assigned.
            if (flipped)
            {
                FlipImage();
            }
            _resourceName = resourceName;
            _resType = resType;
            GarbageCollectionTag = 0;
        }    

        /// <summary>
        /// MakeImageHash runs before the item exists and gives an empty string for a null image.
        /// </summary>
        public ImageInfoItem(int handle, string resourceName, Image image, bool flipped, ResType resType)
            : this(handle, resourceName, image, flipped, resType, ImageLibrarian.MakeImageHash(image))
        {
        }

        [DefaultValue(BogusHandle)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Handle
        {
            get { return _handle; }
            // A handle already in the library brings its image with it.
            set
            {
                _handle = value;
                // An unknown handle gives null, which leaves the current image in place.
                Image libraryImage = ImageLibrarian.Instance.GetImage(value, false);
                if (libraryImage != null)
                {
                    _image = libraryImage;
                }
            }
        }

        [DefaultValue(null)]
        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image ImageFlipped
        {
            get { return _imageFlipped; }
        }

        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ImageHash { get; set; }

        [DefaultValue(ResType.UNKNOWN)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ResType ResType
        {
            get { return _resType; }
        }

        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ResourceName
        {
            get { return _resourceName; }
        }

        [DefaultValue(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int GarbageCollectionTag { get; set; }

        /// <summary>
        /// The copy is made at most once, and only if there is a source image. Rotate90FlipX turns
        /// the image 90 degrees clockwise and then mirrors it horizontally, so width and height
        /// swap: a 16x32 image gives a 32x16 copy.
        /// </summary>
        public void FlipImage()
        {
            if ( _imageFlipped == null && _image != null )
            {
                // RotateFlip changes the bitmap in place, so it works on a new Bitmap and the
                // original keeps its orientation.
                _imageFlipped = new Bitmap(_image);
                _imageFlipped.RotateFlip(RotateFlipType.Rotate90FlipX);
            }
        }
    }
}
