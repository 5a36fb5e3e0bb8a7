/*
 * A single registry, reached through Instance, that maps integer handles to image entries. It
 * builds entries on demand from embedded resources, files or image objects, and reuses an entry
 * when the name and kind, or the image's size and hash, already match. Handles come from a counter
 * that only rises until Clear. A marking pass (SetNextGarbageCollectionTag, then MarkItem for each
 * handle in use) selects what ToXml writes. FromXml reads entries back; when the library already
 * has items, it turns Integrating on so GetForwardingHandle can translate the file's handles into
 * the ones chosen here.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Security.Cryptography;
    using System.Xml;
    using Foundation.Interfaces;

    public class ImageLibrarian
    {
        private static readonly ImageLibrarian _Instance;
        private readonly ImageDictionary _dictionary;
        private readonly IntegrationList _integrationList;
        /// <summary>
        /// Last handle handed out. It starts at 0, so the first handle is 1.
        /// </summary>
        private int _lastHandle;
        private bool _integrating;
        /// <summary>
        /// Current pass number; ToXml writes only items whose tag equals it.
        /// </summary>
        private int _gcTag;

        private readonly static MD5 Md5;

        static ImageLibrarian()
        {
            Md5 = new MD5CryptoServiceProvider();

            _Instance = new ImageLibrarian();
        }
        
        public static ImageLibrarian Instance
        {
            get { return _Instance; }
        }

        private ImageLibrarian()
        {
            _dictionary = new ImageDictionary();
            _integrationList = new IntegrationList();
        }

        public event VoidFunctionDelegate Serializing
        {
            add {}
            remove {}
        }

        /// <summary>
        /// NextHandle is called before the outcome is known, so a failed or empty name still uses
        /// up a counter value: with _lastHandle at 4 and an empty name, the item gets BogusHandle
        /// and the next item gets 6. The item is not registered here, and a kind other than
        /// THIS_DLL or FILE with a name gives a handle but no image.
        /// </summary>
        public ImageInfoItem NewImageInfo( string resourceName, ResType resType, bool flipped )
        {
            int nextHandle = NextHandle();
            Image image = null;
            try
            {
                if (!String.IsNullOrEmpty(resourceName))
                {
                    if (resType == ResType.THIS_DLL)
                    {
                        // The name is resolved relative to the resfinder type's namespace in this
                        // assembly; an image this build does not carry gets a blank placeholder.
                        image = typeof(resfinder).Assembly.GetManifestResourceStream(typeof(resfinder), resourceName) != null
                            ? new Bitmap(typeof(resfinder), resourceName)
                            : new Bitmap(16, 16);
                    }
                    else if (resType == ResType.FILE)
                    {
                        // A GDI+ image loaded this way holds the file open until the image is
                        // disposed.
                        image = Image.FromFile(resourceName);
                    }
                }
                else
                {
                    nextHandle = ImageInfoItem.BogusHandle;
                }
            }
            catch ( Exception theException )
            {
                // Any load failure is shown in a message box and gives an unregistered item with
                // an empty name.
                nextHandle = ImageInfoItem.BogusHandle;
                resourceName = "";
                image = null;
                System.Windows.Forms.MessageBox.Show(theException.ToString());
            }

            return new ImageInfoItem(nextHandle, resourceName, image, flipped, resType);
        }
        
        private ImageInfoItem NewImageInfo(Image image, ResType resType, string imageHash)
        {
            int nextHandle = NextHandle();
            // Image objects have no name of their own, so the handle becomes one: handle 7 gives
            // "<<<7>>>".
            string resourceName = "<<<" + nextHandle + ">>>";
            return new ImageInfoItem(nextHandle, resourceName, image, false, resType, imageHash);
        }

        private int NextHandle()
        {
            return ++_lastHandle;
        }

        public void Clear()
        {
            // Handles start again at 1, while items held elsewhere keep their old handles.
            _lastHandle = 0;
            _dictionary.Clear();
            _integrationList.Clear();
            _gcTag = 0;
        }

        public void SetNextGarbageCollectionTag()
        {
            // Starts a new pass: if the tag goes from 3 to 4, items last marked at 3 are left out
            // of ToXml until MarkItem marks them again.
            _gcTag++;
        }

        public int GarbageCollectionTag
        {
            get { return _gcTag; }
        }

        public void MarkItem(int handle)
        {
            // The Hashtable indexer gives null for a missing key, so unknown handles are ignored.
            ImageInfoItem item = _dictionary[handle];
            if ( item != null )
            {
                item.GarbageCollectionTag = _gcTag;
            }
        }
        
        public bool Integrating
        {
            get { return _integrating; }
            set
            {
                _integrating = value;
                // Setting it either way empties the forwarding map, so earlier forwards are lost.
                _integrationList.Clear();
            }
        }

        /// <summary>
        /// Outside an import the handle is returned unchanged; during one it is translated from the
        /// file's handle to the handle the item has here.
        /// </summary>
        public int GetForwardingHandle(int handle)
        {
            if ( !_integrating )
            {
                return handle;
            }

            return _integrationList[handle];
        }

        public Image GetImage(int handle, bool getFlipped)
        {
            ImageInfoItem item = _dictionary[handle];
            if (item != null)
            {
                if ( getFlipped )
                {
                    // The rotated copy is built on the first flipped request and cached on the
                    // item.
                    item.FlipImage();
                    return item.ImageFlipped;
                }
                return item.Image;
            }
            return null;
        }
        
        /// <summary>
        /// A linear scan; Hashtable order is unspecified, so when two entries share a name and
        /// kind, which handle is returned is not fixed.
        /// </summary>
        public int LookupHandle(string resourceName, ResType resType)
        {
            foreach (DictionaryEntry entry in _dictionary)
            {
                ImageInfoItem item1 = (ImageInfoItem) entry.Value;
                if ( item1.ResourceName == resourceName && item1.ResType == resType )
                {
                    return item1.Handle;
                }
            }
            return ImageInfoItem.BogusHandle;
        }

        /// <summary>
        /// Compares each item's Handle instead of using the key; this agrees with the indexer
        /// because Add keys each item by its Handle at insertion.
        /// </summary>
        public ImageInfoItem LookupResource(int handle)
        {
            foreach (DictionaryEntry entry in _dictionary)
            {
                ImageInfoItem item1 = (ImageInfoItem) entry.Value;
                if ( item1.Handle == handle )
                {
                    return item1;
                }
            }
            return null;
        }

        public ImageInfoItem LookupResource(string resourceName, ResType resType)
        {
            foreach (DictionaryEntry entry in _dictionary)
            {
                ImageInfoItem item1 = (ImageInfoItem) entry.Value;
                if ( item1.ResourceName == resourceName && item1.ResType == resType )
                {
                    return item1;
                }
            }

            // An empty name or a failed load gives an unregistered BogusHandle item, so every
            // later call tries the load again.
            ImageInfoItem info = NewImageInfo(resourceName, resType, false);
            if ( info.Handle != ImageInfoItem.BogusHandle )
            {
                _dictionary.Add(info);
            }
            return info;
        }

        /// <summary>
        /// Matches only THIS_DLL or SPECIAL entries, so a FILE entry with the same name is passed
        /// over and a new THIS_DLL entry is made.
        /// </summary>
        public ImageInfoItem LookupResource(string resourceName)
        {
            foreach (DictionaryEntry entry in _dictionary)
            {
                ImageInfoItem item1 = (ImageInfoItem) entry.Value;
                if ( item1.ResourceName  == resourceName )
                {
                    if ( item1.ResType == ResType.THIS_DLL || item1.ResType == ResType.SPECIAL )
                    {
                        return item1;
                    }
                }
            }

            ImageInfoItem info = NewImageInfo(resourceName, ResType.THIS_DLL, false);
            if (info.Handle != ImageInfoItem.BogusHandle)
            {
                _dictionary.Add(info);
            }
            return info;
        }

        /*
         * Returns an existing image info which has the same image as the
         * one passed into this function, if one exists.
         */
        public ImageInfoItem LookupResource(Image image, ResType resType)
        {
            if (image == null)
            {
                // The placeholder for a null image is not registered.
                return new ImageInfoItem(ImageInfoItem.BogusHandle, null, null, false, ResType.UNKNOWN);
            }

            // Hashed once up front; the same hash is stored on a new entry if nothing matches.
            string newImageHash = MakeImageHash(image);

            foreach (DictionaryEntry entry in _dictionary)
            {
                ImageInfoItem item1 = (ImageInfoItem) entry.Value;

                // The same object matches whatever its kind.
                if (image == item1.Image)
                {
                    return item1;
                }

                // Kind and size are checked first, so stored images are hashed only when they are
                // same-size candidates, and that hash is cached on the item.
                if ( item1.ResType == resType && 
                     item1.Image != null && 
                     item1.Image.Height == image.Height && 
                     item1.Image.Width == image.Width )
                {
                    if (String.IsNullOrEmpty(item1.ImageHash))
                    {
                        item1.ImageHash = MakeImageHash(item1.Image);
                    }
                    // An empty new hash, from a failed save, never matches, so a new entry is
                    // made. Two separate 16x16 bitmaps that encode to the same bytes share one
                    // entry.
                    if (!String.IsNullOrEmpty(newImageHash) && item1.ImageHash.Equals(newImageHash))
                    {
                        return item1;
                    }
                }
            }

            ImageInfoItem info = NewImageInfo(image, resType, newImageHash);
            if (info.Handle != ImageInfoItem.BogusHandle)
            {
                _dictionary.Add(info);
            }
            return info;
        }

        /// <summary>
        /// The image is saved in its own RawFormat, those bytes are MD5-hashed, and the 16-byte
        /// digest is returned as 24 Base64 characters. The same pixels in a different format give a
        /// different hash.
        /// </summary>
        public static string MakeImageHash(Image image)
        {
            if (image == null)
            {
                return String.Empty;
            }

            byte[] hash;
            using (var ms = new MemoryStream())
            {
                try
                {
                    image.Save(ms, image.RawFormat);
                    var bytes = ms.ToArray();
                    hash = Md5.ComputeHash(bytes);
                }
                catch (Exception theException)
                {
                    System.Windows.Forms.MessageBox.Show(theException.ToString());
                    // A failure is shown in a message box and returns an empty string, which
                    // LookupResource(Image, ResType) treats as matching nothing.
                    return String.Empty;
                }
            }

            return Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Matches on name and kind only; the image is used just for a new entry, which is always
        /// registered.
        /// </summary>
        public ImageInfoItem LookupResource(string resourceName, Image image, ResType resType)
        {
            foreach (DictionaryEntry entry in _dictionary)
            {
                ImageInfoItem item1 = (ImageInfoItem) entry.Value;
                if (item1.ResourceName == resourceName && item1.ResType == resType)
                {
                    return item1;
                }
            }

            int nextHandle = NextHandle();
            ImageInfoItem info = new ImageInfoItem(nextHandle, resourceName, image, false, resType);
            _dictionary.Add(info);
            return info;
        }

        public Image LookupImage(string resourceName, ResType resType, bool getFlipped)
        {
            // A failed load gives an item with no image, so both branches then return null.
            ImageInfoItem info = LookupResource(resourceName, resType);
            if (getFlipped)
            {
                info.FlipImage();
                return info.ImageFlipped;
            }
            return info.Image;
        }
    
        /// <summary>
        /// Writes the items marked in the current garbage-collection pass as Image elements. Images
        /// of this assembly are written by name; the others carry their PNG data.
        /// </summary>
        public void ToXml(XmlWriter writer)
        {
            foreach (DictionaryEntry entry in _dictionary)
            {
                ImageInfoItem item = (ImageInfoItem) entry.Value;
                // New items carry tag 0 and _gcTag starts at 0, so before the first
                // SetNextGarbageCollectionTag every item is written.
                if (item.GarbageCollectionTag != _gcTag)
                {
                    continue;
                }
                writer.WriteStartElement("Image");
                writer.WriteAttributeString("Handle", item.Handle.ToString());
                writer.WriteAttributeString("ResType", item.ResType.ToString());
                if (item.ResourceName != null)
                {
                    writer.WriteAttributeString("ResourceName", item.ResourceName);
                }
                // THIS_DLL entries are written without data so FromXml reloads them by name; all
                // others are re-encoded as PNG, whatever their source format.
                if (item.ResType != ResType.THIS_DLL && item.Image != null)
                {
                    using (var ms = new MemoryStream())
                    {
                        item.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        writer.WriteString(Convert.ToBase64String(ms.ToArray()));
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the Image elements of the element the reader is on. Into an empty library the
        /// items keep their handles; into a filled one (an import) each is matched or added and
        /// its old handle forwarded to the new one.
        /// </summary>
        public void FromXml(XmlReader reader)
        {
            // Decided before any element is read: a library that is not empty means this is an
            // import.
            bool merge = _dictionary.Count > 0;
            if (merge)
            {
                // Turning integration on also clears any earlier forwarding map.
                Integrating = true;
            }
            if (reader.IsEmptyElement)
            {
                return;
            }
            int depth = reader.Depth;
            // Stops when the reader moves back up to the starting element's depth, that is, at its
            // end tag.
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.NodeType != XmlNodeType.Element || reader.Name != "Image")
                {
                    continue;
                }
                // Handle and ResType are required; int.Parse and Enum.Parse throw on missing or
                // malformed values.
                int handle = int.Parse(reader.GetAttribute("Handle"));
                ResType resType = (ResType) Enum.Parse(typeof(ResType), reader.GetAttribute("ResType"));
                string name = reader.GetAttribute("ResourceName");
                string data = reader.IsEmptyElement ? String.Empty : reader.ReadElementContentAsString();
                Image image = data.Length > 0 ? Image.FromStream(new MemoryStream(Convert.FromBase64String(data))) : null;

                ImageInfoItem item;
                if (merge)
                {
                    // Images with data are matched by reference or by size and hash, and named
                    // ones by name and kind. The old handle is then forwarded: if file handle 3
                    // matches handle 12 here, GetForwardingHandle(3) gives 12.
                    item = image != null ? LookupResource(image, resType) : LookupResource(name, resType);
                    _integrationList.Add(handle, item.Handle);
                }
                else
                {
                    if (image == null)
                    {
                        // Entries without data are reloaded by name; the NewImageInfo call also
                        // uses up a counter value.
                        image = NewImageInfo(name, resType, false).Image;
                    }
                    item = new ImageInfoItem(handle, name, image, false, resType);
                    _dictionary.Add(item);
                    // After loading handles 2 and 9, _lastHandle is at least 9, so the next new
                    // entry gets 10 or higher and cannot collide.
                    _lastHandle = Math.Max(_lastHandle, handle);
                }
            }
        }

        /// <summary>
        /// Hashtable-backed map from handle to item; adding a handle that already exists replaces
        /// its item, and a missing handle reads as null.
        /// </summary>
        private class ImageDictionary : DictionaryBase
        {
            public ImageDictionary()
            {
                Dictionary.Clear();
            }

            public void Add(ImageInfoItem item)
            {
                Dictionary[item.Handle] = item;
            }

            public ImageInfoItem this[int handle]
            {
                get { return (ImageInfoItem) Dictionary[handle]; }
            }
        }

        /// <summary>
        /// Maps handles from an imported file to the handles used here; a repeated old handle keeps
        /// only its latest target.
        /// </summary>
        private class IntegrationList : DictionaryBase
        {
            public IntegrationList()
            {
                Dictionary.Clear();
            }

            public void Add(int oldHandle, int newHandle)
            {
                Dictionary[oldHandle] = newHandle;
            }

            public int this[int oldHandle]
            {
                get { return (int) Dictionary[oldHandle]; }
            }
        }
    }
}
