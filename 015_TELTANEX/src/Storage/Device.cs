/*
 * Models one device placed in a venue: it takes its model details from an IProductInfo, keeps a
 * key, a display name and a parent node collection, and writes and reads itself as XML. Product
 * images are loaded once into a static cache keyed by product name and shared by every device of
 * that product. The image properties read that cache under its lock and create WPF conversions
 * lazily. Names pass through SetName, which checks length and backslashes and can raise
 * NameChanged. BlankDevice reuses all of this with its own XML element name and a name that is
 * always empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

using Foundation;
using Foundation.Interfaces;

using Foundation.Interfaces.Storage;
using EventLog;

using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
namespace Storage
{
  public class Device : BaseModel, IDeviceWithBitmaps, IVenueDevice, IBasicDeviceInfo, ICanCutAndCopy, ICanBeExported, IStreamXml, ILinqXml, IHaveVenueData
  {
    protected IVenueElementKey _key = null;
    private NodeCollection _parent = null;
    private string _name;
    public event Foundation.Interfaces.Storage.NameChangedHandler NameChanged;
    private readonly UInt16 CLASSID = 8001;
    protected Point _locationHint = new Point(0, 0);
    /// <summary>
    /// Placeholder product info, so members that read productInfo work before a real one is
    /// assigned; the XML-only constructor deserializes device info into this object.
    /// </summary>
    protected IProductInfo productInfo = new ProductInfo(string.Empty, 0, string.Empty);

    #region Init
    /// <summary>
    /// The name starts as the model, then SetName replaces it with the product name unless the two
    /// match; NameChanged is raised here, but no handler can be attached yet.
    /// </summary>
    public Device(UInt16 address, bool online, IQMessaging msg, IProductInfo pi)
    {
      ProductInfo = pi;
      _name = productInfo.DeviceInfo.Model;
      Key = KeyFactory.MakeNewKey(VenueElementKeyType.Device);
      SetName(ProductInfo.ProductName, false);
    }

    /// <summary>
    /// Everything comes from the reader. If deserialization fails, FromXml logs the error, and the
    /// device can be left with placeholder product info and no key.
    /// </summary>
    public Device(UInt16 address, bool online, IQMessaging msg, XmlTextReader r)
    {
      FromXml(r);
    }

    /// <summary>
    /// The XML constructor runs first, so images are cached under the placeholder's product name;
    /// assigning pi then caches images for the real product.
    /// </summary>
    public Device(UInt16 address, bool online, IQMessaging msg, XmlTextReader r, IProductInfo pi) : this(address, online, msg, r)
    {
      ProductInfo = pi;
    }

    public virtual void Dispose()
    {
      productInfo = null;
      _parent = null;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Exact, case-sensitive match of the product name against five model names.
    /// </summary>
    public bool IsSubwoofer
    {
      get { return ClassName.Equals("VT4880") || ClassName.Equals("VT4880A") || ClassName.Equals("VT4881A") || ClassName.Equals("VT4882") || ClassName.Equals("VT4883"); }
    }

    protected virtual string DEVICE_STRING
    {
      get { return "device"; }
    }

    public string ClassName
    {
      get { return ProductInfo.ProductName; }
    }

    public UInt16 ClassId
    {
      get { return CLASSID; }
    }

    public ushort Order
    {
      get { return ProductInfo.Order; }
    }

    public IProductInfo ProductInfo
    {
      get { return productInfo; }
      // A null value is ignored, so productInfo is never cleared here; each assignment also makes
      // sure the image cache holds an entry for the new product name.
      set
      {
        if (value == null)
          return;
        productInfo = value;

        CacheProductImages();
      }
    }

    public bool DimBluLinkDevice
    {
      get; set;
    }
    #endregion

    #region Handle Images

    /// <summary>
    /// The first device of a product fills the shared entry, and later calls for the same name do
    /// nothing, so image files are read once per product name. The generic speaker image is only a
    /// fallback, because an existing venue view file overwrites both the system and wire images.
    /// </summary>
    private void CacheProductImages()
    {
      // The dictionary is static and shared by all devices, so every read and write of it takes
      // this lock.
      lock (_imageCache)
      {
        if (!_imageCache.ContainsKey(productInfo.ProductName))
        {
          var cache = new Node.ImageCacher();
          if (productInfo.IsGeneric)
          {
            var generic = productInfo.DeviceInfo.GenericSpeaker;
            BitmapSource bitmap = new BitmapImage(generic.ImagePath);
            var gdibitmap = Utilities.ImageHelpers.GdiBitmapFromWpfBitmap(bitmap);
            cache.system = gdibitmap;
            cache.wire = gdibitmap;
          }
          if (File.Exists(productInfo.VenueViewImage))
          {
            cache.system = Image.FromFile(productInfo.VenueViewImage);
            cache.wire = Image.FromFile(productInfo.VenueViewImage);
          }
          if (File.Exists(productInfo.TreeViewImage))
          {
            cache.tree = Image.FromFile(productInfo.TreeViewImage);
          }

          if (!string.IsNullOrEmpty(productInfo.AlternateImage) && File.Exists(productInfo.AlternateImage))
          {
            cache.alternate = Image.FromFile(productInfo.AlternateImage);
          }
          _imageCache.Add(productInfo.ProductName, cache);
        }
      }
    }

    [Browsable(false)]
    public Image ItemImage
    {
      get
      {
        lock (_imageCache)
        {
          if (productInfo != null && _imageCache.ContainsKey(productInfo.ProductName))
          {
            var item = _imageCache[productInfo.ProductName];
            // A missing system image is replaced once by a blank 200 by 50 bitmap stored in the
            // entry, so later reads and ItemWidth/ItemHeight see the same size. With no entry at
            // all, a new blank bitmap is returned on each read.
            if (item.system == null)
              item.system = new Bitmap(200, 50);

            return item.system;
          }
          else
            return new Bitmap(200, 50);
        }
      }
    }

    [Browsable(false)]
    public ImageSource ItemBitmapSource
    {
      get
      {
        lock (_imageCache)
        {
          if (productInfo != null && _imageCache.ContainsKey(productInfo.ProductName))
          {
            var item = _imageCache[productInfo.ProductName];
            // The WPF conversion is done once per entry and then frozen, which makes it read-only
            // and usable from threads other than the one that created it.
            if (item.system != null && item.systemBitmapSource == null)
            {
              item.systemBitmapSource = Utilities.ImageHelpers.ImageSourceFromGdiImage(item.system);
              item.systemBitmapSource.Freeze();
            }
            return item.systemBitmapSource;
          }
          else
            return null;
        }
      }
    }

    [Browsable(false)]
    public Image ItemAlternateImage
    {
      get
      {
        lock (_imageCache)
        {
          if (productInfo != null && _imageCache.ContainsKey(productInfo.ProductName))
          {
            var item = _imageCache[productInfo.ProductName];
            return item.alternate;
          }
          else
            return null;
        }
      }
    }

    [Browsable(false)]
    public ImageSource ItemAlternateBitmapSource
    {
      get
      {
        lock (_imageCache)
        {
          if (productInfo != null && _imageCache.ContainsKey(productInfo.ProductName))
          {
            var item = _imageCache[productInfo.ProductName];
            if (item.alternate != null && item.alternateBitmapSource == null)
            {
              item.alternateBitmapSource = Utilities.ImageHelpers.ImageSourceFromGdiImage(item.alternate);
              item.alternateBitmapSource.Freeze();
            }
            return item.alternateBitmapSource;
          }
          else
            return null;
        }
      }
    }

    [Browsable(false)]
    public ImageSource ItemRotatedBitmapSource
    {
      get
      {
        lock (_imageCache)
        {
          if (productInfo != null && _imageCache.ContainsKey(productInfo.ProductName))
          {
            var item = _imageCache[productInfo.ProductName];
            // A new rotated bitmap is built on every read and replaces the one stored in the
            // entry.
            TransformedBitmap scaledBitmapImage = new TransformedBitmap();
            scaledBitmapImage.BeginInit();
            // Reading ItemBitmapSource makes sure systemBitmapSource exists before it becomes the
            // source. The nested lock is the same object, and Monitor locks are re-entrant, so
            // this does not deadlock.
            var source = ItemBitmapSource;
            scaledBitmapImage.Source = item.systemBitmapSource as BitmapSource;
            // A positive WPF angle turns clockwise, so a 200 by 50 image becomes 50 by 200.
            RotateTransform transform = new RotateTransform(90);
            scaledBitmapImage.Transform = transform;
            scaledBitmapImage.EndInit();
            item.rotatedBitmapSource = scaledBitmapImage;
            item.rotatedBitmapSource.Freeze();
            return item.rotatedBitmapSource;
          }
          else
            return null;
        }
      }
    }
    #endregion

    #region Location
    [Browsable(false)]
    public string Path
    {
      get
      {
        // No separator is inserted, so any separator between the parent part and the name must
        // come from Parent.Path; FolderPath joins its parts the same way.
        return ParentPath + Name;
      }
    }

    [Browsable(false)]
    public string ParentPath
    {
      get
      {
        if (Parent == null)
          return string.Empty;
        return Parent.Path;
      }
    }

    [Browsable(false)]
    public string FolderPath
    {
      get
      {
        if (_parent == null)
          return string.Empty;
        return Parent.FolderPath + Name;
      }
    }
    #endregion

    #region Name
    [Browsable(false)]
    public virtual string Name
    {
      get { return _name; }
      set
      {
        SetName(value, false);
      }
    }
    #endregion

    [Browsable(false)]
    public Point LocationHint
    {
      get { return _locationHint; }
      set
      {
        _locationHint = value;
        NotifyOfPropertyChange("LocationHint");
      }
    }

    [Browsable(false)]
    public int ItemWidth
    {
      get
      {
        return ItemImage.Width;
      }
    }

    [Browsable(false)]
    public int ItemHeight
    {
      get
      {
        return ItemImage.Height;
      }
    }

    /// <summary>
    /// for now, videos have parents. This means you can't move them. If this class maintains a ref to the parent
    /// the model will have to be changed to uniquely identify that this is where it wants to go.
    /// so here it is.
    /// </summary>
    [Browsable(false)]
    public IVenueItem Parent
    {
      get { return _parent; }
      set
      {
        // Setting the same parent does nothing. A non-null value that is not a NodeCollection is
        // silently ignored, while null detaches the device. ParentChanged is raised only after the
        // new parent is stored.
        if (_parent == value)
          return;

        NodeCollection newParent = value as NodeCollection;
        if (value != null && newParent == null)
          return;

        // keep a copy for the event handler
        var oldkey = Key;

        _parent = newParent;
        if (ParentChanged != null)
          ParentChanged(this, oldkey);
      }
    }

    public event ParentChangedHandler ParentChanged;

    /// <summary>
    /// A name containing a backslash is treated as a folder path and passed through
    /// NodeCollectionManager.GetName before being set.
    /// </summary>
    internal void InitializeName(string name)
    {
      if (name.Contains("\\"))
      {
        SetNameFromPath(name);
        return;
      }
      SetName(name, false);
    }

    /// <summary>
    /// The checks run in order. An unchanged, null or empty name is ignored, so this method can
    /// never clear a name. A name over 60 characters throws. A name containing a backslash is
    /// rejected with an error dialog unless its only backslashes are leading ones. When noEvent is
    /// true, the name changes without raising NameChanged.
    /// </summary>
    internal void SetName(string name, bool noEvent)
    {
      // same name, do nothing
      if (Name == name || string.IsNullOrEmpty(name))
        return;

      var oldName = Name;

      if (name.Length > 60)
        throw new Exception("A device name attribute can not exceed " + 60 + " characters in length.");

      // Leading backslashes are trimmed only for the check. "\Amp1" passes and is stored with its
      // backslash, while "\Rack\Amp1" or "\" shows the dialog and keeps the old name.
      if (name.Contains("\\"))
      {
        string newName = name.TrimStart(new char[] { '\\' });
        int badChar = newName.IndexOf("\\");
        if (newName.Length == 0 || badChar != -1)
        {
          new Utilities.Dialog<Utilities.Answer>(Utilities.DialogType.ERROR, Foundation.TeltaNexStrings.APP_NAME, "A device name can not contain the '\\' character.", new Utilities.Answer[] { Utilities.Answer.OK });
          return;
        }
      }

      // ok we are good
      _name = name;

      if (!noEvent && NameChanged != null)
        NameChanged(this, oldName, name);
    }

    #region NameFromPath

    public void SetNameFromPath(string folderPath)
    {
      SetNameFromPath(folderPath, false);
    }

    public void SetNameFromPath(string folderPath, bool noEvent)
    {
      SetName(NodeCollectionManager.GetName(folderPath), noEvent);
    }
    #endregion

    #region Key
    public IVenueElementKey Key
    {
      get { return _key; }
      private set { _key = value; }
    }
    #endregion

    #region IIqDevice Members
    public DeviceCategory Category
    {
      get { return productInfo.DeviceInfo.Category; }
    }

    public DeviceContainerType ContainerType
    {
      get { return productInfo.DeviceInfo.ContainerType; }
      set { productInfo.DeviceInfo.ContainerType = value; }
    }

    public string ExecutablePath
    {
      get { return productInfo.DeviceInfo.ExecutablePath; }
    }

    public bool IsRackType
    {
      get { return ContainerType == DeviceContainerType.RackPanel || ContainerType == DeviceContainerType.RackChassis; }
    }

    public int NumberOfChannels
    {
      get { return productInfo.DeviceInfo.NumberOfChannels; }
    }

    public double RackWidthUnits
    {
      get { return productInfo.DeviceInfo.RackWidthUnits; }
    }

    public double RackHeightUnits
    {
      get { return productInfo.DeviceInfo.RackHeightUnits; }
    }

    public bool AllowsNameChange
    {
      get
      {
        return productInfo.DeviceInfo.AllowsNameChange;
      }
    }

    public bool HasAvb
    {
      get { return productInfo.DeviceInfo.HasAvb; }
    }

    public bool HasAvbPool
    {
      get { return productInfo.DeviceInfo.HasAvbPool; }
    }

    public bool HasScheduler
    {
      get { return productInfo.DeviceInfo.HasScheduler; }
    }

    public bool HasMediaPlayer
    {
      get { return productInfo.DeviceInfo.HasMediaPlayer; }
    }

    public bool IsUsb
    {
      get { return productInfo.DeviceInfo.IsUsb; }
    }

    public string Brand
    {
      get { return productInfo.DeviceInfo.Brand; }
    }

    public string Family
    {
      get { return productInfo.DeviceInfo.Family; }
    }

    public string Model
    {
      get { return productInfo.DeviceInfo.Model; }
    }

    public bool SupportsDeviceFiles()
    {
      return false;
    }

    public bool SupportsMute()
    {
      return false;
    }

    public bool SupportsCustomMonitorPanel()
    {
      return false;
    }

    public bool Online
    {
      get { return false; }
      set { }
    }

    public void SetKey(IVenueElementKey key)
    {
      Key = key;
    }
    #endregion

    #region ICanCutCopy
    public virtual bool CanCutAndCopy
    {
      get { return true; }
    }
    #endregion

    #region IReadonly
    public virtual bool IsReadonly
    {
      // The device is read-only whenever the Offline.Locked mode is not active, or whenever its
      // parent is a PMVRackModel; CanMove is derived from this value.
      get { return !StateMachine.IsInMode(Offline.Locked) || Parent is Models.PMVRackModel; }
    }
    #endregion

    #region ICanMove
    public virtual bool CanMove
    {
      get { return !IsReadonly; }
    }
    #endregion

    #region IStreamXml
    public void ToXml(XmlTextWriter w)
    {
      ToXml().WriteTo(w);
    }

    public virtual XElement ToXml()
    {
      // The element name comes from DEVICE_STRING, so BlankDevice writes its own tag. GroupPath
      // stores FolderPath, and the device info is written as a nested element.
      XElement data = new XElement(DEVICE_STRING,
        new XAttribute("Name", Name),
       new XAttribute("id", Key.ToXmlAttributeString()),
       new XAttribute("ClassName", ClassName),
       new XAttribute("GroupPath", FolderPath),
       productInfo.DeviceInfo.ToXml(),
       new XAttribute("ZOrderIndex", _zOrderIndex.ToString())
      );

      return data;

    }

    public void FromXml(XmlTextReader r)
    {
      // When the reader sits on a wrapping NODE element, one Read moves it on, so ReadSubtree
      // loads the inner element and its children rather than the wrapper.
      if (r.Name != DEVICE_STRING && r.Name == "NODE")
      {
        r.Read();
      }

      try
      {
        XElement dataElement = XElement.Load(r.ReadSubtree());
        FromXml(dataElement);

        CacheProductImages();
      }
      catch (Exception ex)
      {
        // Errors are logged and swallowed, so a bad element leaves a partly loaded device instead
        // of failing the caller.
        Foundation.ExceptionTracker.Send(ex);
        TeltaNexLog.Log(ex);
      }
    }

    /// <summary>
    /// Name is assigned through its setter, so SetName's checks apply and NameChanged can be raised
    /// while loading.
    /// </summary>
    public virtual void FromXml(XElement dataElement)
    {
      Foundation.TelnetLog.Assert(dataElement != null);
      if (dataElement == null)
        return;

      Foundation.TelnetLog.Assert(dataElement != null);
      if (dataElement == null)
        return;


      XAttribute nameAttr = dataElement.Attribute("Name");
      if (nameAttr != null)
        Name = nameAttr.Value;

      IDeserializationCoordinator coordinator = Utilities.DeserializationGlobalService.Coordinator;
      // When a copy is being created, a fresh key is made so the copy does not share the source's
      // id. Otherwise the id attribute must be present, and its key is reused.
      if (coordinator.CreatingCopy)
      {
        Key = KeyFactory.MakeNewKey(VenueElementKeyType.Device);
      }
      else
      {
        string keyStr = dataElement.Attribute("id").Value;
        Key = KeyFactory.MakeKeyFromString(keyStr, VenueElementKeyType.Device);
      }

      XElement deviceInfo = dataElement.Element("deviceInfo");
      if (deviceInfo != null)
        productInfo.DeviceInfo.FromXml(deviceInfo);

      // A missing attribute leaves _zOrderIndex unchanged, but a value that does not parse sets it
      // to 0, because TryParse always assigns its out argument.
      XAttribute zOrderIndex = dataElement.Attribute("ZOrderIndex");
      if (zOrderIndex != null)
        int.TryParse(zOrderIndex.Value, out _zOrderIndex);
    }
    #endregion

    public void VenueDataChanged()
    {
    }


    #region ICanBeExported
    public bool CanBeExported
    {
      get { return true; }
    }
    #endregion

    [Browsable(false)]
    public VenueData VenueData
    {
      // Built anew from the device's current state on every read.
      get { return VenueDataHelpers.Populate(this); }
    }

    /// <summary>
    /// Static, with one entry per product name, shared by every Device and BlankDevice instance.
    /// </summary>
    private static Dictionary<string, Node.ImageCacher> _imageCache = new Dictionary<string, Node.ImageCacher>();
  }



  /// <summary>
  /// Blank device is a type of device that is based on an empty hiqnet object, and not any product info but uses HiQnet Object Address Space.
  /// </summary>
  public class BlankDevice : Device, IBlankDevice, INonHiQnetDevice
  {
    public BlankDevice(UInt16 address, bool online, IQMessaging messaging, XmlTextReader r)
      :
      base(address, online, messaging, r)
    {

    }

    public BlankDevice(UInt16 address, bool online, IQMessaging messaging, IProductInfo pi)
      :
      base(address, online, messaging, pi)
    {
      ProductInfo = pi;
    }

    public BlankDevice(UInt16 address, bool online, IQMessaging msg, XmlTextReader r, IProductInfo pi)
      :
      base(address, online, msg, r)
    {
      ProductInfo = pi;
    }

    #region Properties

    /// <summary>
    /// Gives blank devices their own XML element name, used by ToXml and by the reader check in
    /// FromXml.
    /// </summary>
    protected override string DEVICE_STRING
    {
      get { return "blankDevice"; }
    }

    [Browsable(false)]
    public override string Name
    {
      // Always empty, and assignments are ignored, so Path equals ParentPath and the XML Name
      // attribute is empty.
      get
      {
        return "";
      }
      set
      {
      }
    }
    #endregion Properties
  }
}
