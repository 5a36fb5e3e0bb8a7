/*
 * Handles device-file open/save, copy/cut/paste handling, an XML dump of venue devices, the
 * new-object context menu and a few device events for the venue surface. When items are pasted,
 * AddPastedItems counts Contrio servers that would break the venue limit. GetSupportedPastedItems
 * then prunes the pasted mementos in place, including nested collection mementos. One dialog
 * reports what was dropped, and the rest is pasted inside a batch suspension. The flags
 * _isCopiedOrCutFromSameSurface and _isCopiedOrCutAfterAppStart are set by Copy and Cut and partly
 * cleared by FileLoaded. A node whose type implements an interface named CANNOT_PASTE_INTERFACE
 * survives a paste only when both flags are true.
 */
#region using


using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Caliburn.Micro;
using Utilities;
using Utilities.Canvases;
using Utilities.Tools;
using Utilities.ViewModels;
using Foundation;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;
using Venue.Interfaces;
using Foundation.Interfaces.VELROVEL;
using TELTANEX.VALRIBEX.Storage;
using RALRAREX.Common;
using System.Reflection;
using System.Xml;
using System.Text.RegularExpressions;



#endregion


namespace Venue.ViewModels
{
    public partial class VenueViewModel : Surface<IVenueObject>, IVenueViewModel, IVenueViewModelUndo, ISearchCollection, ISearchSettings
    {
        #region Methods


        /// <summary>
        /// Hands every selected device's model, as an INode, to the device file handler. The cast
        /// to IHaveDataModel throws InvalidCastException for a selected device that does not
        /// implement it. A model that is not an INode arrives as null.
        /// </summary>
        public void OpenDeviceFile()
        {
            // Select is lazy, so the casts run only when the handler enumerates the sequence.
            IEnumerable<INode> devices = _selectedDevices.Select(device => (((IHaveDataModel<IVenueDevice>)device).Model as INode));
            _deviceFileHandler.OpenDeviceFile(devices);
        }

       
        /// <summary>
        /// Saves only the first selected device. First() throws InvalidOperationException when
        /// _selectedDevices is empty, so callers need at least one selected device.
        /// </summary>
        public void SaveDeviceFile()
        {
            IDeviceViewModel device = _selectedDevices.First();
            _deviceFileHandler.SaveDeviceFile(((IHaveDataModel<IVenueDevice>)device).Model as INode);
        }

        /// <summary>
        /// Adds the children of every selected VRack to _selectedDevices. They are added as they
        /// are, with no check against entries already in the selection.
        /// </summary>
        private void AddVRackDevices()
        {
            var selectedVRacks = _canvas.SelectedItems.OfType<VRackViewModel>();
            foreach (var vRack in selectedVRacks)
            {
                if (vRack.Children.Count() > 0)
                {
                    // The foreach casts each child to IDeviceViewModel, so a child of any other
                    // type throws InvalidCastException here.
                    foreach(IDeviceViewModel device in vRack.Children)
                    {
                        _selectedDevices.Add(device);
                    }
                }
            }
        }

        public override void Copy()
        {
            base.Copy();
            // The base copy runs first, then both paste flags are set so that restricted nodes
            // from this copy can be pasted back.
            ResetOnCutOrCopy();
        }

        public override void Cut()
        {
            base.Cut();
            // The flags change only if the user accepted the cut. A declined cut leaves the
            // previous flag state in place.
            if (SafeCutChecker.UserOkayWithLastCutOperation)
            {
                ResetOnCutOrCopy();
            }
        }

        public override void FileLoaded()
        {
            base.FileLoaded();
            // Only the same-surface flag is cleared; the after-app-start flag stays as it was.
            // After a file load, nodes implementing the CANNOT_PASTE_INTERFACE interface are
            // dropped from pastes until the next copy or cut.
            _isCopiedOrCutFromSameSurface = false;
        }

        public override void AddPastedItems(ICollection<ISerializable> models)
        {
            // With no user resources available, nothing is pasted and no dialog is shown.
            if(!UserObjectInterop.HaveAvailableUserResources())
            {
                return;
            }

            int invalidServerCount = 0;
            // Walks all pasted mementos, nested ones included, and counts each Contrio server the
            // helper rejects.
            var isServerRestricted = !ValidateContrioServerOnVenue(models, ref invalidServerCount);

            StringBuilder copyCutErrorMessage = new StringBuilder();
            // The count must be taken before GetSupportedPastedItems, because that call prunes the
            // same models collection in place. Rejected servers are subtracted so they do not also
            // raise the "some objects" message. Example: 5 nodes, 1 rejected server gives 4
            // expected; if only 3 survive pruning, the message is shown.
            var totalDevicesToBePasted = GetDeviceCount(models) - invalidServerCount;
            var serialzedCollection = GetSupportedPastedItems(models);
            
            bool isSomeDevicesRestrictedFromPasting = totalDevicesToBePasted > GetDeviceCount(serialzedCollection);

            if (isSomeDevicesRestrictedFromPasting)
            {
                copyCutErrorMessage.Append("Some of the objects contained in the device being copied cannot be pasted in this session of Audio Architect.");
            }

            if (isServerRestricted)
            {
                if (isSomeDevicesRestrictedFromPasting)
                {
                    // AppendLine puts the two messages on separate lines when both apply.
                    copyCutErrorMessage.AppendLine();
                }

                copyCutErrorMessage.Append("Maximum two Soundweb Contrio Servers are allowed on a venue.");
            }

            if (isSomeDevicesRestrictedFromPasting || isServerRestricted)
            {
                // Both reasons are reported in one OK dialog. Pasting then continues with whatever
                // survived pruning.
                new Dialog<Answer>(DialogType.OK, TeltaNexStrings.APP_NAME, copyCutErrorMessage.ToString(), Answer.OK);
            }

            // The suspension is disposed at the end of the using block, even if the base paste
            // throws.
            using (BatchProcessingSuspendAction suspension = new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.AddPastedItems))
            {
                // Building existence is captured before the paste. A paste that creates the first
                // building switches to ZonePaint, but only while the active layer item is the node
                // root.
                var doesAnyVenueBuildingExist = _nodeAggregator.DoesAnyVenueBuildingExist;
                base.AddPastedItems(serialzedCollection);
                if (!doesAnyVenueBuildingExist && _nodeAggregator.DoesAnyVenueBuildingExist && _layerConductor.ActiveItem == _nodeAggregator.Root)
                {
                    _stateMachine.ChangeMode(VenueModes.ZonePaint);
                }
            }

            // Runs after the paste so that any pasted London nodes are present when empty
            // configurations are compiled.
            SoundwebLondonNode.CompileEmptyConfigs();

            // The last surface item is taken as the pasted rack. If it is not a RackViewModel, or
            // no event aggregator is set, the method ends here.
            RackViewModel rack = _items.LastOrDefault() as RackViewModel;
            if (rack == null || _events == null)
                return;

            // Keeps only AKG4 device view models whose model is an IAKGHubNode and projects them
            // to those models.
            var velrovelHubs = rack.Items.Where(item => item is IAKG4DeviceViewModel && ((item as IAKG4DeviceViewModel).Model as IAKGHubNode) != null).Select(item => (item as IAKG4DeviceViewModel).Model);
            if (velrovelHubs != null)
            {
                // Only the first hub in the rack is announced through the event aggregator.
                var firstVELROVELHub = velrovelHubs.FirstOrDefault();

                var velrovelHubNode = firstVELROVELHub as IAKGHubNode;
                if (velrovelHubNode != null)
                    _events.Publish(new VELROVELDeviceViewModelCreated { Node = velrovelHubNode }, null);
            }
        }

        /// <summary>
        /// Resolves the node aggregator from IoC rather than using the _nodeAggregator field.
        /// Returns true when the root holds at least one venue device.
        /// </summary>
        private bool CanWriteConfigXml
        {
            get
            {
                var root = IoC.Get<INodeAggregator>();
                return root.Root.AllVenueDevices.Count > 0;
            }
        }

        /// <summary>
        /// Writes every venue device to AC2Config.xml in the default start directory, replacing any
        /// existing file. The nesting is Design, then Device, then VirtualDeviceInstance. Each
        /// virtual device holds its StateVariable elements followed by ProcessingObjectInstance
        /// elements, which hold their own StateVariable elements.
        /// </summary>
        private void WriteConfigXml()
        {
            // With a null encoding, XmlTextWriter writes UTF-8 and omits the encoding attribute
            // from the declaration.
            var wr = new XmlTextWriter(TeltaNexApplication.Preferences.DefaultStartDirectory + "/AC2Config.xml", null /* default encoding */);
            wr.Formatting = Formatting.Indented;
            wr.IndentChar = ' ';
            wr.Indentation = 3;
            wr.WriteStartElement("Design");
            wr.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            wr.WriteAttributeString("xsi:noNamespaceSchemaLocation", "../../../XMLSchemas/design.xsd");
            wr.WriteAttributeString("Version", "1");
            wr.WriteAttributeString("Name", "Venue Dump");
            var root = IoC.Get<INodeAggregator>();
            foreach (var dev in root.Root.AllVenueDevices)
            {
                // The as-cast yields null for a device that is not a storage Node, and the next
                // line would then throw NullReferenceException.
                var node = dev as TELTANEX.VALRIBEX.Storage.Node;
                wr.WriteStartElement("Device");
                wr.WriteAttributeString("ClassID", node.ClassID.ToString());
                wr.WriteAttributeString("Name", node.Name);
                wr.WriteAttributeString("NodeAddress", node.Address.ToString());

                foreach (VirtualDevice vd in node.VirtualDevices)
                {
                    // Only virtual devices whose Index is 0, 2 or 3 are written; all others are
                    // skipped entirely.
                    if (vd.Index == 0 || vd.Index == 2 || vd.Index == 3)
                    {
                        wr.WriteStartElement("VirtualDeviceInstance");
                        wr.WriteAttributeString("Name", vd.Name);
                        wr.WriteAttributeString("ClassID", vd.ClassID.ToString());
                        wr.WriteAttributeString("ID", vd.Index.ToString());
                        foreach (var sv in vd.StateVariables.IDOrderedCollection)
                        {
                            // State variables typed NullValue or Unknown are left out. Every other
                            // one becomes a StateVariable element.
                            if (sv.DataType != eSvValueTypes.NullValue && sv.DataType != eSvValueTypes.Unknown)
                            {
                                wr.WriteStartElement("StateVariable");

                                var isSpt = sv as ISupportExplorerGrouping;
                                // A grouped variable is named "Group:Name"; for example group
                                // "Input" and name "Gain" give "Input:Gain". An empty group falls
                                // back to the bare name.
                                if (isSpt != null && isSpt.Group != "")
                                {
                                    wr.WriteAttributeString("Name", isSpt.Group + ":" + sv.Name);
                                }
                                else
                                {
                                    wr.WriteAttributeString("Name", sv.Name);
                                }
                                wr.WriteAttributeString("ID", sv.ID.ToString());
                                wr.WriteAttributeString("ClassID", sv.ClassID.ToString());
                                if (sv.Min != null)
                                {
                                    // This overload takes a null namespace, which writes the same
                                    // unprefixed attribute as the two-argument form.
                                    wr.WriteAttributeString("MinString", null, sv.Min.ToString());
                                }
                                if (sv.Max != null)
                                {
                                    wr.WriteAttributeString("MaxString", null, sv.Max.ToString());
                                }
                                if (sv.DefaultValue != null)
                                {
                                    wr.WriteAttributeString("DefaultString", sv.DefaultValue.ToString());
                                }
                                // Sensor is written only when true, so its absence means false,
                                // just as absent Min, Max or Default mean null.
                                if (sv.IsSensor)
                                {
                                    wr.WriteAttributeString("Sensor", "true");
                                }
                                wr.WriteEndElement();
                            }
                        }
                        // Processing objects are written in address order, and their ID attribute
                        // holds the object address.
                        foreach (var obj in vd.Objects.AddressOrderedCollection)
                        {
                            wr.WriteStartElement("ProcessingObjectInstance");
                            wr.WriteAttributeString("Name", obj.Name);
                            wr.WriteAttributeString("ID", obj.Address.ToString());
                            wr.WriteAttributeString("ClassID", obj.ClassID.ToString());
                            foreach (var sv in obj.StateVariables.IDOrderedCollection)
                            {
                                if (sv.DataType != eSvValueTypes.NullValue && sv.DataType != eSvValueTypes.Unknown)
                                {
                                    wr.WriteStartElement("StateVariable");
                                    var isSpt = sv as ISupportExplorerGrouping;
                                    if (isSpt != null && isSpt.Group != "")
                                    {
                                        wr.WriteAttributeString("Name", isSpt.Group + ":" + sv.Name);
                                    }
                                    else
                                    {
                                        wr.WriteAttributeString("Name", sv.Name);
                                    }
                                    wr.WriteAttributeString("ID", sv.ID.ToString());
                                    wr.WriteAttributeString("ClassID", sv.ClassID.ToString());
                                    if (sv.Min != null)
                                    {
                                        wr.WriteAttributeString("MinString", null, sv.Min.ToString());
                                    }
                                    if (sv.Max != null)
                                    {
                                        wr.WriteAttributeString("MaxString", null, sv.Max.ToString());
                                    }
                                    if (sv.DefaultValue != null)
                                    {
                                        wr.WriteAttributeString("DefaultString", sv.DefaultValue.ToString());
                                    }
                                    if (sv.IsSensor)
                                    {
                                        wr.WriteAttributeString("Sensor", "true");
                                    }
                                    wr.WriteEndElement();
                                }
                            }
                            wr.WriteEndElement();
                        }
                        wr.WriteEndElement();
                    }
                }
                wr.WriteEndElement();
            }
            wr.WriteEndElement();
            // Close flushes the writer and releases the file; the root Design element is closed
            // just before it.
            wr.Close();
        }

        /// <summary>
        /// Returns true only for a ContrioServerDante or ContrioServerBLUlink memento that the
        /// server helper rejects. Both types make the same helper call, and every other node type
        /// returns false.
        /// </summary>
        private bool CheckContrioServerRestriction(INodeMemento nodeMemento)
        {
            if (nodeMemento.NodeType.Name.Equals("ContrioServerDante"))
            {
                return !VenueServerHelper.Instance.ValidateAndShowServerAddWarning(314, false);
            }
            else if (nodeMemento.NodeType.Name.Equals("ContrioServerBLUlink"))
            {
                return !VenueServerHelper.Instance.ValidateAndShowServerAddWarning(314, false);
            }
            else
            {
                return false;
            }            
        }

        /// <summary>
        /// Returns false if any pasted node, at any depth, is a rejected server, and adds one to
        /// invalidServerCount for each one. The helper is asked again during pruning, so the counts
        /// agree only if it answers the same way both times.
        /// </summary>
        private bool ValidateContrioServerOnVenue(ICollection<ISerializable> models, ref int invalidServerCount)
        {
            var result = true;
            foreach (var serializedPasted in models)
            {
                var collectionMemento = serializedPasted as ICollectionMemento;
                var nodeMemento = serializedPasted as INodeMemento;

                if (collectionMemento != null)
                {
                    // &= keeps a false result while the walk continues, so every rejected server
                    // is still counted.
                    result &= ValidateContrioServerOnVenue(collectionMemento, ref invalidServerCount);
                }
                else if (nodeMemento != null && CheckContrioServerRestriction(nodeMemento))
                {
                    result = false;
                    invalidServerCount = invalidServerCount + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Nested form of the check above, recursing through collection mementos with the same
        /// counting rule.
        /// </summary>
        private bool ValidateContrioServerOnVenue(ICollectionMemento collectionMemento, ref int invalidServerCount)
        {
            var result = true;
            foreach (var serialized in collectionMemento)
            {
                var collection = serialized as ICollectionMemento;
                var node = serialized as INodeMemento;

                if (collection != null)
                {
                    result &= ValidateContrioServerOnVenue(collection, ref invalidServerCount);
                }
                else if (node != null && CheckContrioServerRestriction(node))
                {
                    result = false;
                    invalidServerCount = invalidServerCount + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Prunes the models collection in place and returns that same instance. It walks backward
        /// so removals do not shift items still to be visited, and it stops early if the collection
        /// empties.
        /// </summary>
        private ICollection<ISerializable> GetSupportedPastedItems(ICollection<ISerializable> models)
        {
            var modelCount = models.Count;
            for (var index = modelCount - 1; index >= 0 && models.Count > 0; index--)
            {
                // ElementAt on an ICollection may scan from the start, so each step can cost time
                // linear in the collection size.
                var current = models.ElementAt(index);

                var collectionMemento = current as ICollectionMemento;
                var nodeMemento = current as INodeMemento;

                if (collectionMemento != null)
                {
                    RemoveUnsupportedPastedElement(models, collectionMemento);
                }
                else if (nodeMemento != null)
                {
                    RemoveUnsupportedPastedElement(models, nodeMemento);
                }
            }

            return models;
        }

        /// <summary>
        /// Walks a collection's children backward, recursing into nested collections. A node is
        /// removed if it is a restricted paste type while the flags are not both set, or if the
        /// server helper rejects it. When the collection becomes empty, it is removed from models
        /// or from its parent.
        /// </summary>
        private void RemoveUnsupportedPastedElement(ICollection<ISerializable> models, ICollectionMemento collectionMemento)
        {
            var collectionCount = collectionMemento.Count();
            for (var index = collectionCount - 1; index >= 0 && collectionMemento.Any(); index--)
            {
                var current = collectionMemento.ElementAt(index);

                var collectionMemento2 = current as ICollectionMemento;
                var nodeMemento = current as INodeMemento;

                if (collectionMemento2 != null)
                {
                    RemoveUnsupportedPastedElement(models, collectionMemento2);
                }
                else if (nodeMemento != null)
                {
                    bool isAllowedToBePasted = nodeMemento.NodeType.GetInterfaces().Any(x => x.Name.Equals(CANNOT_PASTE_INTERFACE));

                    if (isAllowedToBePasted)
                    {
                        // Removal happens when either flag is false, so only a copy or cut made on
                        // this surface after app start lets these nodes through.
                        if (!_isCopiedOrCutFromSameSurface || !_isCopiedOrCutAfterAppStart)
                        {
                            collectionMemento?.Remove(nodeMemento);
                            if (collectionMemento.Count() <= 0)
                            {
                                // Example: a top-level collection holding only a restricted node
                                // is emptied here and then removed from models. This lowers the
                                // count compared in AddPastedItems by one.
                                RemoveContainerOfRemovedDevice(models, collectionMemento);
                            }
                        }
                    }

                    // The server check runs even when the node was just removed by the rule above.
                    bool isServerRestricted = CheckContrioServerRestriction(nodeMemento);

                    if (isServerRestricted)
                    {
                        collectionMemento?.Remove(nodeMemento);
                        if (!collectionMemento.Any())
                        {
                            RemoveContainerOfRemovedDevice(models, collectionMemento);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A top-level collection is removed directly from models. Otherwise every top-level
        /// collection is searched for it. Only the matching container is removed; a parent left
        /// empty by that removal stays where it is.
        /// </summary>
        private void RemoveContainerOfRemovedDevice(ICollection<ISerializable> models, ICollectionMemento collection)
        {
            if (models.Contains(collection))
            {
                models.Remove(collection);
                return;
            }

            foreach (var serializedPasted in models)
            {
                var collectionMemento = serializedPasted as ICollectionMemento;
                if (collectionMemento != null)
                {
                    FindAndDeleteContainer(collectionMemento, collection);
                }
            }
        }

        /// <summary>
        /// Depth-first search that removes toBeSearchedCollection wherever it is a direct child. An
        /// empty collection ends its branch at once, and children are visited backward.
        /// </summary>
        private void FindAndDeleteContainer(ICollectionMemento searchedFromCollection, ICollectionMemento toBeSearchedCollection)
        {
            if(searchedFromCollection.Any() == false)
                return;
            if(searchedFromCollection.Contains(toBeSearchedCollection))
            {
                searchedFromCollection?.Remove(toBeSearchedCollection);
            }
            else
            {
                var collectionCount = searchedFromCollection.Count();
                for (var index = collectionCount - 1; index >= 0 && searchedFromCollection.Any(); index--)
                {
                    var current = searchedFromCollection.ElementAt(index);


                    var collectionMemento = current as ICollectionMemento;

                    if (collectionMemento != null)
                    {
                        FindAndDeleteContainer(collectionMemento, toBeSearchedCollection);
                    }
                }
            }
        }

        /// <summary>
        /// Top-level node form of the pruning rules. The Contains check keeps a node already
        /// removed by the first rule from being removed again.
        /// </summary>
        private void RemoveUnsupportedPastedElement(ICollection<ISerializable> models, INodeMemento nodeMemento)
        {
            bool isAllowedToBePasted = nodeMemento.NodeType.GetInterfaces().Any(x => x.Name.Equals(CANNOT_PASTE_INTERFACE));
            if(isAllowedToBePasted)
            {
                if(!_isCopiedOrCutFromSameSurface || !_isCopiedOrCutAfterAppStart)
                {
                    models.Remove(nodeMemento);
                }
            }
           
            bool isServerRestricted = CheckContrioServerRestriction(nodeMemento);
            if (isServerRestricted && models.Contains(nodeMemento))
            {
                models.Remove(nodeMemento);
            }
        }

        /// <summary>
        /// Counts INodeMemento leaves at any depth; collections add only their contents, and other
        /// items count zero. Example: [node, collection[node, collection[node]]] gives 3.
        /// </summary>
        private int GetDeviceCount(ICollection<ISerializable> serialzedCollection)
        {
            var deviceCount = 0;
            foreach (var serializedPasted in serialzedCollection)
            {
                var collectionMemento = serializedPasted as ICollectionMemento;
                var nodeMemento = serializedPasted as INodeMemento;

                // An item that is both a collection and a node memento is counted as a collection.
                if (collectionMemento != null)
                {
                    deviceCount += GetDeviceCount(collectionMemento);
                }
                else if (nodeMemento != null)
                {
                    deviceCount++;
                }
            }

            return deviceCount;
        }

        /// <summary>
        /// Nested form of the count, using the same rules.
        /// </summary>
        private int GetDeviceCount(ICollectionMemento collectionMemento)
        {
            var deviceCount = 0;
            foreach (var serialized in collectionMemento)
            {
                var collection = serialized as ICollectionMemento;
                var node = serialized as INodeMemento;

                if (collection != null)
                {
                    deviceCount += GetDeviceCount(collection);
                }
                else if (node != null)
                {
                    deviceCount++;
                }
            }

            return deviceCount;
        }

        private void ResetOnCutOrCopy()
        {
            _isCopiedOrCutFromSameSurface = true;
            _isCopiedOrCutAfterAppStart = true;
        }

        /// <summary>
        /// Categories are inserted in their source order, except the one named "VALRIBEX", which is
        /// skipped. A separator follows the inserted items; with no categories there is no
        /// separator, but the menu is still marked initialized.
        /// </summary>
        private void PopulateContextMenu(List<IProductExplorerItem> categoryItems)
        {
            if (categoryItems.Count > 0)
            {
                int counter = 0;
                for (int i = 0; i < categoryItems.Count; i++)
                {
                    IProductExplorerItem category = categoryItems[i];
                    if (category.DisplayName != "VALRIBEX")
                    {
                        MenuItemViewModel rootMenu = new MenuItemViewModel(category.DisplayName);
                        // Only children that are IProductExplorerItem become menu entries; any
                        // other child is ignored.
                        PopulateSubItems(category.Children.OfType<IProductExplorerItem>(), rootMenu);
                        // Inserting at counter keeps included categories contiguous even when a
                        // skipped category comes before them.
                        _newMenu.Items.Insert(counter, rootMenu);
                        counter++;
                    }
                }
                _newMenu.Items.Insert(counter, new SeparatorViewModel());
            }
            _isContextMenuInitialized = true;
        }

        /// <summary>
        /// Builds one menu item per product item, recursing into its children. Every item,
        /// including one that has children, runs CreateSurfaceObject with its Product as the
        /// parameter.
        /// </summary>
        private void PopulateSubItems(IEnumerable<IProductExplorerItem> types, MenuItemViewModel menu)
        {
            MenuItemViewModel menuItem;

            foreach (var type in types)
            {
                menuItem = new MenuItemViewModel(type.DisplayName);

                if (type.Children.Count > 0)
                {
                    PopulateSubItems(type.Children.OfType<IProductExplorerItem>().ToList(), menuItem);
                }
                menuItem.Command = new RelayCommand(CreateSurfaceObject);
                menuItem.CommandParameter = type.Product;
                menu.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Turns on the event-log info subscription for the given node.
        /// </summary>
        private static void EnableEventLogInfoSubscription(INode node)
        {
            node.UpdateEventLogInfoSubscriptionState(true);
        }

        #endregion


        #region event handlers


        /// <summary>
        /// Looks up the device by the message key. Only a device that is an IAKGHubDeviceViewModel
        /// gets the association state; unknown keys and other device types are ignored.
        /// </summary>
        public void Handle(DeviceAssociationChangedEvent message)
        {
           IDeviceViewModel device = FindDevice(message.Key);

            if (device != null)
            {
                if (device is IAKGHubDeviceViewModel velrovelHub)
                {
                    velrovelHub.IsHubAssociated = message.IsAssociated;
                }
            }
        }

        /// <summary>
        /// Applies the auto-locate state to each selected device whose model is an INode marked
        /// IsMatched. Devices that are not selected are left untouched.
        /// </summary>
        public void Handle(LocateStateChangedMessage message)
        {
            foreach(var item in _canvas.SelectedItems)
            {
                IDeviceViewModel viewModel = item as IDeviceViewModel;

                if (viewModel != null)
                {
                    INode device = viewModel.Model as INode;

                    if (device != null && device.IsMatched)
                    {
                        device.Locate(message.IsAutoLocateOn);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the association handler, this one matches IAKG4DeviceViewModel. A null lookup
        /// result fails the pattern, so nothing changes.
        /// </summary>
        public void Handle(HUBSelectionChangedEvent message)
        {
            IDeviceViewModel device = FindDevice(message.Key);
            if (device is IAKG4DeviceViewModel velrovelHub)
            {
                velrovelHub.IsHubSelected = message.IsHubSelected;
            }
        }


        #endregion

        
        
        #region Interface Members

        #region ISearchCollection

        /// <summary>
        /// Explicit interface members forward to the view model's own properties, so search code
        /// reads and writes the same state.
        /// </summary>
        ICollectionView ISearchCollection.CollectionView
        {
            get
            {
                return CollectionView;
            }
        }

        #endregion

        #region ISearchSettings

        string ISearchSettings.SearchContent
        {
            get
            {
                return SearchContent;
            }
            set
            {
                SearchContent = value;
            }
        }

        bool ISearchSettings.IsMatchCase
        {
            get
            {
                return IsMatchCase;
            }
            set
            {
                IsMatchCase = value;
            }
        }

        #endregion

        #region IVenueViewInfo

        /// <summary>
        /// The canvas size and scroll offsets are read-only through this interface and come from
        /// the view model's own properties.
        /// </summary>
        double IVenueViewInfo.CanvasHeight
        {
            get
            {
                return CanvasHeight;
            }
        }

        double IVenueViewInfo.CanvasWidth
        {
            get
            {
                return CanvasWidth;
            }
        }

        double IVenueViewInfo.ScrollX
        {
            get
            {
                return ScrollX;
            }
        }

        double IVenueViewInfo.ScrollY
        {
            get
            {
                return ScrollY;
            }
        }

        #endregion

        #endregion
    }
}
