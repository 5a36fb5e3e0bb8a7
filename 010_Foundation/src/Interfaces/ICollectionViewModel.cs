using System.Collections.Generic;
using System.Drawing;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A type of view model that has searchable children.
    /// </summary>
    public interface ICollectionViewModel : IVenueObject, IHaveDataModel<INodeCollection>, ISupportCollectionSearch, IHandleDrop
    {
        /// <summary>
        /// Collection of elements being displayed and toggled in this collection.
        /// </summary>
        BindableCollection<IVenueObject> Items { get; }

        /// <summary>
        /// Call CanAdd before adding items.
        /// </summary>
        void Add(IVenueObject item);

        bool CanAdd(List<IVenueObject> items);

        bool CanAdd(IVenueObject item);

        bool CanAdd(IBasicDeviceInfo deviceInfo);

        bool CanAdd(QuantityItem<IProductInfo> products);

        void Remove(IVenueObject item);

        void Insert(IVenueObject item, int index);
        
        /// <summary>
        /// creationSettings is passed by ref, so the call may change it; index is an optional drop
        /// point.
        /// </summary>
        bool AddProducts(QuantityItem<IProductInfo> products, bool needUndo, ref IDeviceCreationSettings creationSettings, Point? index = null);

        /// <summary>
        /// The optional point gives the target position.
        /// </summary>
        bool MoveDevices(IEnumerable<IHaveKey<IVenueElementKey>> items, Point? index = null);

        /// <summary>
        /// result carries the caller's state and is passed through.
        /// </summary>
        bool AddDiscoveredDevice(Point? index, bool result, IDiscoveredDeviceModel device);

        void ResetContextMenu();
    }
}
