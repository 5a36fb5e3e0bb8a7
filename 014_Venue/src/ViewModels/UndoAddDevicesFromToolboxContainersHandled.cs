/*
 * Keeps undo and redo state for commands that add new venue objects to a layer at a drop point.
 * The abstract base holds the venue model, the undo-capable venue view model, the layer key and
 * the point. It removes whatever the last Execute created. One subclass adds a quantity of toolbox
 * devices; the other moves existing devices into a new container. Both record keys from each run
 * so that a repeated Execute hands the same keys back to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Utilities;
using EventLog;

using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;
using PMComponents;
using System.Runtime.CompilerServices;

namespace Venue.ViewModels
{
    public abstract class UndoNewDevicesAddingCreatesContainer : ICommand, ILoadContrioServer
    {
        protected IVenueModel _venueModel;
        /// <summary>
        /// Holds the objects created by the last Execute; null before the first run and again after
        /// Unexecute, which is what Handled reports.
        /// </summary>
        protected List<IVenueObject> _newViewModels = null;

        protected IVenueViewModelUndo _vvm;
        protected Point _dropPoint;
        protected IVenueElementKey _layerKey;

        public UndoNewDevicesAddingCreatesContainer(IVenueModel venueModel, IVenueViewModelUndo vvm, 
                                                    IVenueElementKey layerKey, Point dropPoint)
        {
            _venueModel = venueModel;
            _vvm = vvm;
            _layerKey = layerKey;
            _dropPoint = dropPoint;
        }

        public abstract bool Execute();

        public bool Handled
        {
            get { return _newViewModels != null; }
        }

        public bool Unexecute()
        {
            using (new WaitCursor())
            {
                // Busy state is set before removal starts, under the wait cursor held for the
                // whole undo.
                BusyState.SetBusy(); 

                if (_newViewModels != null)
                {
                    // Selection is cleared first, then the objects are removed last-created first,
                    // so a container created after its devices goes before them.
                    _vvm.UnselectOnly(_newViewModels);
                    for (int i = _newViewModels.Count - 1; i >= 0; i--)
                    {
                        _vvm.Remove(_newViewModels[i], true, true);
                    }
                    
                    // Clearing the list makes Handled false and turns a second Unexecute into a
                    // no-op that still returns true.
                    _newViewModels = null;
                }

                return true;
            }
        }
    }

    public class UndoAddDevicesFromToolbox : UndoNewDevicesAddingCreatesContainer
    {
        private QuantityItem<IProductInfo> _toolboxItem;
        private IDeviceCreationSettings _configurationData;

        #region Locally Private Variables

        private IList<IVenueElementKey> _keys;

        #endregion Locally Private Variables

        /// <summary>
        /// Each access asks the service locator again; nothing is cached in the command.
        /// </summary>
        protected static INodeAggregator NodeAggregator
        {
            get
            {
                return ServiceLocator.Instance.GetService<INodeAggregator>();
            }
        }

        protected static IProductFactory ProductFactory
        {
            get
            {
                return ServiceLocator.Instance.GetService<IProductFactory>();
            }
        }

        protected static INodeCollectionFactory NodeCollectionFactory
        {
            get
            {
                return ServiceLocator.Instance.GetService<INodeCollectionFactory>();
            }
        }

        public UndoAddDevicesFromToolbox(IVenueModel venueModel, IVenueViewModelUndo vvm, QuantityItem<IProductInfo> toolboxItem,
                                         Point dropPoint, IVenueElementKey layerKey, IDeviceCreationSettings configurationData = null) 
                                        : base(venueModel, vvm, layerKey, dropPoint)
        {
            // The command builds its own item from the caller's Data, Quantity and
            // StartNodeAddress, so reassigning those properties on the caller's item later does
            // not change what Execute adds or what ToString reports.
            _toolboxItem = new QuantityItem<IProductInfo>(toolboxItem.Data);
            _toolboxItem.Quantity = toolboxItem.Quantity;
            _toolboxItem.StartNodeAddress = toolboxItem.StartNodeAddress;
            _configurationData = configurationData;

            _keys = new List<IVenueElementKey>();

            if (_keys.Count == 0)
            {
                // One null key slot per unit: a Quantity of 3 gives three nulls, and Execute
                // replaces slot i with the key of the i-th created object.
                for (int i = 0; i < _toolboxItem.Quantity; i++)
                {
                    _keys.Add(null);
                }
            }
        }

        public override bool Execute()
        {
            if (_configurationData != null)
            {
                // The device-launch flag is switched off before adding, and the settings go by
                // ref, so the view model can replace the object this command keeps for the next
                // run.
                _configurationData.LaunchDevice = false;
            }

            // Event wiring, property change and contents change notices are suspended only while
            // the devices are created, and come back when the using block ends.
            using (new SuspendAction(SuspendAction.SuspendActionType.EventWiring |
                                     SuspendAction.SuspendActionType.PropertyChanging |
                                     SuspendAction.SuspendActionType.PropertyChanged |
                                     SuspendAction.SuspendActionType.ContentsChanged |
                                     SuspendAction.SuspendActionType.DuringDeserializationProcess))
            {
                _newViewModels = _vvm.DoAddDevicesFromToolbox(_toolboxItem, _dropPoint, _keys, _layerKey, ref _configurationData);
            }

            if (_newViewModels != null)
            {
                for (int i = 0; i < _newViewModels.Count; i++)
                {
                    // The keys are stored back into the same list that the next Execute passes in,
                    // so a redo after an undo supplies the keys from this run.
                    _keys[i] = _newViewModels[i].Key;
                }

                if (_vvm.IsMainActiveDocument)
                {
                    // Only the main active document takes the new selection; otherwise the devices
                    // are added without changing the selection.
                    _vvm.SelectOnly(_newViewModels.OfType<ISelectable>());
                }
            }

            return Handled;
        }

        public override string ToString()
        {
            // Produces the undo text, e.g. a Quantity of 3 gives "Add 3 of " followed by the
            // product's own ToString and " from toolbox".
            return "Add " + _toolboxItem.Quantity.ToString() + " of " + _toolboxItem.Data.ToString() + " from toolbox";
        }

#pragma warning disable 414
        /// <summary>
        /// Holds a parent key, name, XML and container type describing one added container.
        /// </summary>
        private class UndoAddCollectionData
        {
            public IVenueElementKey ParentKey;
            public string Name;
            public XElement Xml;
            public DeviceContainerType Type;

            public UndoAddCollectionData(IVenueElementKey parentKey, string name, XElement xml, DeviceContainerType type)
            {
                ParentKey = parentKey;
                Name = name;
                Xml = xml;
                Type = type;
            }
        }

        /// <summary>
        /// Holds a parent key, state text, CLR type and 16-bit address describing one added device.
        /// </summary>
        private class UndoAddDeviceData
        {
            public IVenueElementKey ParentKey;
            public string State;
            public Type Type;
            public ushort Address;

            public UndoAddDeviceData(IVenueElementKey parentKey, string state, Type type, ushort address)
            {
                ParentKey = parentKey;
                State = state;
                Type = type;
                Address = address;
            }
        }
#pragma warning restore 414
    }


    public class UndoMoveDevicesToNewContainer : UndoNewDevicesAddingCreatesContainer
    {
        private IVenueElementKey _rackKey = null;
        /// <summary>
        /// Only keys are kept, not the devices, so each Execute looks the devices up again in the
        /// venue model.
        /// </summary>
        private List<IVenueElementKey> _itemKeys = new List<IVenueElementKey>();

        public UndoMoveDevicesToNewContainer(IVenueModel venueModel, IVenueViewModelUndo vvm, IVenueElementKey layerKey,
                                          IList<IHaveKey<IVenueElementKey>> items, Point dropPoint) 
                                         : base(venueModel, vvm, layerKey, dropPoint)
        {
            foreach (IHaveKey<IVenueElementKey> item in items)
            {
                _itemKeys.Add(item.Key);
            }
        }

        public override bool Execute()
        {
            // The lookup is lazy: Find runs only when the view model enumerates the sequence
            // inside the move call.
            IEnumerable<IVenueItem> devices = _itemKeys.Select(key => _venueModel.Find(key)); 

            // The rack key is null on the first run; after that the key of the rack created
            // earlier is passed back in.
            IVenueObject rack = _vvm.DoMoveDevicesToNewContainer(devices, _dropPoint, _rackKey, _layerKey);
            if (rack != null)
            {
                _newViewModels = new List<IVenueObject> { rack };
                _rackKey = rack.Key;
            }

            // Returns true even when no rack came back; in that case the list stays as it was, and
            // Handled is false unless an earlier run set it.
            return true;
        }

        public override string ToString()
        {
            return "Move " + _itemKeys.Count.ToString() + " devices to new container";
        }
    }
}
