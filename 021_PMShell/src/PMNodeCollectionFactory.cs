/*
 * Makes the PM container models (racks, virtual racks, speaker arrays and distributed fills) from
 * a container type, a name and an optional key. SpeakerContainers acts as a one-shot selector for
 * the Array case. Create reads it and resets it to None before choosing, so it must be set right
 * before each Array creation. ProductName is read only for virtual racks, and the room, building
 * and simple-object overloads throw NotImplementedException.
 */
using System;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Storage.Models;
using Guid = System.Guid;


namespace PMShell
{
    public class PMNodeCollectionFactory : IPMNodeCollectionFactory, INodeCollectionFactory
    {
        public SpeakerContainers SpeakerContainers { get; set; }
        public string ProductName { get; set; }

        /// <summary>
        /// The key is passed through unchanged and may be null.
        /// </summary>
        public INodeCollection Create(DeviceContainerType type, string name, IVenueElementKey key = null)
        {
            switch (type)
            {
                case DeviceContainerType.Rack:
                    // Racks ignore SpeakerContainers and leave its value set.
                    return new PMRackModel(name, null, key);
                case DeviceContainerType.Array:
                    var speakerContainer = SpeakerContainers;
                    // The reset happens before the switch, so even an unmatched value is used up.
                    // For example, after setting ArraySpeakerWallSideBySide, two Array calls give
                    // PMArrayModel(name, key, true) and then PMArrayModel(name, key).
                    SpeakerContainers = SpeakerContainers.None;
                    switch (speakerContainer)
                    {
                        case SpeakerContainers.ArraySpeakerWall: 
                            return new PMArrayModel(name, key);
                        case SpeakerContainers.ArraySpeakerWallSideBySide:
                            return new PMArrayModel(name, key, true);
                        case SpeakerContainers.ArraySpeakerWallSideBySideStacked:
                            return new PMArrayModel(name, key, true, true);
                        case SpeakerContainers.RoomSpeakerGrid:
                             // The grid is the side-by-side fill. Both rows set IsRotatated to
                             // false, and the monitor row also sets IsMonitor.
                             var dFill = new DistributedFill(name, key)
                             {
                                 IsSideBySide = true,
                             };
                            return dFill;
                        case SpeakerContainers.RoomSpeakerRow:
                            var dFill1 = new DistributedFill(name, key)
                            {
                                IsRotatated = false,
                            };
                            return dFill1;
                        case SpeakerContainers.RoomMonitorRow:
                            var dFill2 = new DistributedFill(name, key)
                            {
                                IsRotatated = false,
                                IsMonitor = true,
                            };
                            return dFill2;
                    }
                    // Reached for None or any selector value without a case, which gives a plain
                    // PMArrayModel.
                    return new PMArrayModel(name, key);
                case DeviceContainerType.Cluster:
                    // Cluster, None and unknown types log a failure and return null, so callers
                    // must handle a null collection.
                    TelnetLog.Fail("Cluster not implemented");
                    return null;
                // Gives the same model as the ArraySpeakerWallSideBySide selector, without reading
                // or resetting SpeakerContainers.
                case DeviceContainerType.SpeakerArraySideBySide:
                    return new PMArrayModel(name, key, true);
                // Gives the same fill as the RoomSpeakerRow selector, chosen directly by container
                // type.
                case DeviceContainerType.RoomSpeakerRow:
                    var dFill1r = new DistributedFill(name, key)
                    {
                        IsRotatated = false,
                    };
                    return dFill1r;
                case DeviceContainerType.VirtualRack:
                    return new PMVRackModel(name, ProductName, key);
                case DeviceContainerType.None:
                default:
                    TelnetLog.Fail("Unknown container type");
                    return null;

            }
        }

        public void Release(ISimpleVenueItem model) {
            PMCompositionRoot.Instance.Release(model);
        }

        public INodeCollection Create(RoomTypes type, string name, IVenueElementKey key = null)
        {
            throw new NotImplementedException();
        }

        public IRoomCollectionModel CreateRoomCollection(RoomTypes type, string name, IVenueElementKey key = null)
        {
            throw new NotImplementedException();
        }

        public IBuildingModel CreateBuilding(RoomTypes type, string name, int gridSize, IVenueElementKey key = null)
        {
            throw new NotImplementedException();
        }

        public IResizableModel Create(SimpleObjects type, int gridSize)
        {
            throw new NotImplementedException();
        }

        public IResizableModel Create(XElement elem) {
            throw new NotImplementedException();
        }
    }
}
