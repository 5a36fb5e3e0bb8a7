/*
 * A discovered-device node for one device family. It exposes the device's address, a sortable
 * address key, class name, container position text, a firmware-update flag and a locating flag. It
 * handles device-state messages by looking up the node in the discovery manager's online list by
 * key. It raises IsLocating only when that node's address equals this item's address. The
 * collection manager supplies product info and the firmware check.
 */
using System.Linq;
using System.Text;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace Explorer.ViewModels
{
    public class PMDiscoveredDeviceExplorerItem : DiscoveredDeviceExplorerItem, IHandle<ExplorerItemDeviceStateChangedMessage>
    {
        private readonly IPMNodeCollectionManager _pmNCM;
        private readonly IDiscoveryManager _discoveryManager;

        public PMDiscoveredDeviceExplorerItem(IDiscoveredDeviceModel model, IVenueExplorerItem parent,
                                              IEventAggregator eventAggregator,
                                              IPMNodeCollectionManager pmNCM,
                                              ILocateDiscoveredDevices locateHelper, IDiscoveryManager discoveryManager) 
                                              : base(model, parent, eventAggregator, locateHelper)
        {
            // Only the collection manager goes through the guard; the discovery manager is stored
            // as given.
            GuardClause.Confirm("PMDiscovered Device Explorer Item C'tor", pmNCM);
            _pmNCM = pmNCM;
            _discoveryManager = discoveryManager;
        }

        public void Handle(ExplorerItemDeviceStateChangedMessage message)
        {
            // When no online node has the message's key, node is null and nothing is raised.
            var node = _discoveryManager.OnlineNodeList.Where(x => x.Key == message.Key).FirstOrDefault();
            if (node != null && node.NodeAddress == this.Address)
            {
                NotifyOfPropertyChange("IsLocating");
            }
        }

        public ushort Address
        {
            get
            {
                return this._model.Address;
            }
        }

        public string SortableAddress
        {
            get
            {
                if (_model != null)
                {
                    // The address is zero-padded to six digits, so 42 becomes "D000042". Because
                    // every key then has the same length, sorting the strings gives the same order
                    // as sorting the numbers.
                    return "D" + _model.Address.ToString("D6");
                }
                return string.Empty;
            }
        }

        public string ClassName
        {
            get
            {
                return _model.ClassName;
            }
        }

        public string ContainerInfo
        {
            get
            {
                // A device with no venue data, or with container id 0, shows no container text.
                if (_model.VenueData == null || _model.VenueData.ContainerId == 0)
                {
                    return string.Empty;
                }
                var row = _model.VenueData.ContainerPosition.Y;
                var column = _model.VenueData.ContainerPosition.X;
                var info = new StringBuilder();
                info.Append(_model.VenueData.ContainerName);
                // For class IDs in the application's special list, a row above zero shows the
                // gridded position. Otherwise the column is shown counting from 1, so column 0
                // gives "Name : 1".
                if (TeltaNexApplication.DPDAClassIDs.Contains(_model.ClassID))
                {
                    // DPDA and valet
                    info.Append((" : "));
                    info.Append(row > 0 ? _model.VenueData.GriddedNodePosition.ToString() : (column + 1).ToString());
                }
                else
                {
                    var containerType = _model.VenueData.ContainerType;
                    // An unknown container type is looked up from the product info for the class
                    // name. If that lookup fails, the type stays Unknown and only the container
                    // name is shown.
                    if (containerType == DeviceContainerType.Unknown)
                    {
                        var prodInfo = _pmNCM.GetProdInfoFromClassName(ClassName);
                        if (prodInfo != null && prodInfo.DeviceInfo != null)
                        {
                            containerType = prodInfo.DeviceInfo.ContainerType;
                        }
                    }
                    switch (containerType)
                    {
                        case DeviceContainerType.NonGridWallPlate:
                        case DeviceContainerType.Valet:
                            info.Append((" : "));
                            // Wall plate and valet containers show the column as stored. The table
                            // types below add 1 to it.
                            info.Append(column.ToString());
                            break;
                        case DeviceContainerType.TableCenter:
                        case DeviceContainerType.TableLeft:
                        case DeviceContainerType.TableRight:
                            info.Append((" : "));
                            info.Append((column + 1).ToString());
                            break;
                    }
                }
                return info.ToString();
            }
        }

        public bool IsFirmwareUpdateReq
        {
            get
            {
                // Asks the collection manager every time the property is read; no result is
                // cached.
                return _pmNCM.IsFirmwareUpdateRequired(Address);
            }
        }

        public bool IsLocating
        {
            get
            {
                return _model.IsLocating;
            }
        }
    }
}
