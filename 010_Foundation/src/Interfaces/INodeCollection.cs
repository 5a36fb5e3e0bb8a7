using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Xml.Linq;
using Caliburn.Micro;
using Foundation;
namespace Foundation.Interfaces
{
    /// <summary>
    /// A container of venue items, such as a room or building, that can be enumerated and stored as
    /// XML.
    /// </summary>
    public interface INodeCollection : IVenueItem, ISimpleVenueItem, IHaveContainerType, INotifyPropertyChangedEx, IVisible, ICanCutAndCopy, INameable,
        IDisposable, ICanBeExported, IEnumerable, ILinqXml, IHaveDisplayName, IHaveKey<IVenueElementKey>
    {
        Size Size { get; set; }
        /// <summary>
        /// The union of the rectangles of every element in the collection.
        /// </summary>
        Rectangle ImageRectangle { get; } 
            // represents the rectangle that is a sum of the rectangles of all the elements contained in this collection
        double Scale { get; set; }
        int Count { get; }
        bool CanModifyCollection { get; }

        /// <summary>
        /// Returns a contained item via the gui address of the device, or null if that address can not be found.
        /// </summary>
        IVenueItem this[UInt16 address] { get; }
        void Add(IVenueItem item);
        void Insert (IVenueItem item, Point position);
        void Remove(IVenueItem item);
        /// <summary>
        /// Check this before Add or Insert to learn whether the item is allowed.
        /// </summary>
        bool CanAdd (IVenueItem item);
        bool Contains(IVenueElementKey key);
        bool Contains(IVenueItem findItem);
        bool Contains (UInt16 address);
        IVenueItem GetByElementKey(IVenueElementKey itemKey);
        IVenueItem GetByElementKey(XElement keyElem);
        IVenueItem FindByAddress(UInt16 address);
        /// <summary>
        /// Finds an item by its GUID block.
        /// </summary>
        IVenueItem FindByGUID(GUID_BLOCK_TYPE guid);

        void WriteContentXml(XElement element);
      
        /// <summary>
        /// When ignoreDevices is true, devices in the XML are skipped.
        /// </summary>
        void ReadContentXml(XElement element, Boolean ignoreDevices = false);

        List<IVenueDevice> AllVenueDevices { get; }

        /// <summary>
        /// Children in the order in which they must be deleted.
        /// </summary>
        List<IVenueItem> GetChildrenInDeletionOrder();

        Point ScrollPos { get; set; }

        IList Collection { get; }
        event NodeCollectionNameChangedHandler DisplayNameChanged;

        /// <summary>
        /// Iterates all children including nested and determines whether the items can be removed or not
        /// Ex: MEC devices, end stations, and the expansion IO-Boxes cannot be removed
        /// </summary>
        bool CanRemoveItems(IEnumerable<IVenueItem> venueItems);

        /// <summary>
        /// Children in ascending ID order; the next property gives descending order.
        /// </summary>
        IEnumerable IDOrderedCollection { get; }

        IEnumerable IdReverseOrderedCollection { get; }

        /// <summary>
        /// Not recursive; the name marks it as unsafe, so it should not be used while the
        /// collection is being changed.
        /// </summary>
        IEnumerator GetUnsafeNonRecursiveEnumerator();
    }
}
