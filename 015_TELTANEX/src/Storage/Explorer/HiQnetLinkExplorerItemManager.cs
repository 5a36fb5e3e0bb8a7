/*
 * Keeps the explorer's link items in step with the HiQnet link model. It listens to the link
 * service's link, attachment, virtual-device and folder events, to file loads and to explorer item
 * additions, and creates, moves or destroys explorer items in response. Each link object and each
 * attached HiQnet thing is shown twice: once under its link folder or the links root, and once
 * under its host virtual device's item in the device tree. The two generated explorer keys for
 * each are kept per model key, while each folder gets a single item found by its folder model key.
 * The public Perform methods turn the explorer selection into calls on the link and folder
 * managers and change no explorer items themselves; items change only in the event, file-load,
 * item-added and teardown paths.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Explorer.ViewModels;

namespace Storage.Explorer
{
    /// <summary>
    /// Implements Caliburn.Micro's IHandle of ExplorerItemAddedMessage so device items appearing in
    /// the explorer get their link children; the subscription is made at the end of the constructor
    /// and removed in Dispose.
    /// </summary>
    public class HiQnetLinkExplorerItemManager : IHiQnetLinkExplorerItemManager, IHandle<ExplorerItemAddedMessage>, IDisposable, IHaveDefaultState, IDependency
    {
        /// <summary>
        /// The _explorer.
        /// </summary>
        private readonly IExplorer _explorer;

        /// <summary>
        /// The _node aggregator.
        /// </summary>
        private readonly INodeAggregator _nodeAggregator;

        /// <summary>
        /// The _window Governor.
        /// </summary>
        private readonly IWindowGovernor _windowGovernor;

        /// <summary>
        /// The _state Machine Governor.
        /// </summary>
        private readonly IStateMachine _stateMachine;

        /// <summary>
        /// The _vector key factory.
        /// </summary>
        private readonly IVenueElementKeyFactory _keyFactory;

        /// <summary>
        /// The _events.
        /// </summary>
        private readonly IEventAggregator _events;

        /// <summary>
        /// The hq link service package.
        /// </summary>
        private readonly IHiQnetLinkServicePackage _hqLinkServicePackage;

        /// <summary>
        /// The file Load Notifier.
        /// </summary>
        private readonly IFileLoadNotifier _fileLoadNotifier;

        /// <summary>
        /// The _hq link object map.
        /// </summary>
        private Dictionary<IVenueElementKey, ExplorerLinkItemKeyGroup> _hqLinkObjectMap;

        /// <summary>
        /// The _hq attached link hq thing map.
        /// </summary>
        private Dictionary<IVenueElementKey, ExplorerLinkItemKeyGroup> _hqLinkAttachedHQThingMap;

        /// <summary>
        /// The _hq link folder map.
        /// </summary>
        private HashSet<IVenueElementKey> _hqLinkFolderMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="HiQnetLinkExplorerItemManager"/> class.
        /// </summary>
        /// <param name="hqLinkServicePackage"> The hq link service package.</param>
        /// <param name="events">The events.</param>
        /// <param name="explorer">The explorer.</param>
        /// <param name="nodeAggregator">The node aggregator.</param>
        /// <param name="windowGovernor">The window Governor.</param>
        /// <param name="stateMachine">The state Machine Governor.</param>
        /// <param name="keyFactory">The vector key factory.</param>
        /// <param name="fileLoadNotifier">The file Load Notifier.</param>
        public HiQnetLinkExplorerItemManager(IHiQnetLinkServicePackage hqLinkServicePackage,
            IEventAggregator events,
            IExplorer explorer,
            INodeAggregator nodeAggregator,
            IWindowGovernor windowGovernor,
            IStateMachine stateMachine,
            IVenueElementKeyFactory keyFactory,
            IFileLoadNotifier fileLoadNotifier)
        {
            _hqLinkServicePackage = hqLinkServicePackage;
            _events = events;
            _explorer = explorer;
            _nodeAggregator = nodeAggregator;
            _windowGovernor = windowGovernor;
            _stateMachine = stateMachine;
            _keyFactory = keyFactory;
            _fileLoadNotifier = fileLoadNotifier;

            // _hqLinkObjectMap maps a link object's model key to the explorer keys of its
            // folder-tree copy and device-tree copy; entries are added just before the two items
            // are built and are what every later move or removal uses to find them.
            _hqLinkObjectMap = new Dictionary<IVenueElementKey, ExplorerLinkItemKeyGroup>();
            // _hqLinkAttachedHQThingMap does the same for attached HiQnet things, keyed by the
            // thing's model key, with one key per tree.
            _hqLinkAttachedHQThingMap = new Dictionary<IVenueElementKey, ExplorerLinkItemKeyGroup>();
            // _hqLinkFolderMap holds only the keys of folders whose explorer item was created
            // here; the folder items themselves are found in the explorer by that same folder key,
            // so no separate explorer key is stored.
            _hqLinkFolderMap = new HashSet<IVenueElementKey>();

            // The top of the link folder tree: links and groups in no group go under it.
            _explorer.AddItemToStore(new LinksRootExplorerItem(), TreeItemType.Folder, false, false);

            // The four link events share one handler that switches on the message type; every
            // handler attached here is detached in Dispose, so the two lists must be edited
            // together.
            _hqLinkServicePackage.HQLinkEventService.LinkAdded += OnLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkDeleted += OnLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkChangedHost += OnLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkChangedFolder += OnLinkChanged;
            // Attach and detach share one handler and are told apart by the message type.
            _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsAttached += OnLinkAttachmentsChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsDetached += OnLinkAttachmentsChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkVirtualDeviceDeleted += OnLinkVirtualDeviceChanged;
            // The three folder events likewise share OnLinkFolderChanged.
            _hqLinkServicePackage.HQLinkEventService.LinkFolderAdded += OnLinkFolderChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkFolderDeleted += OnLinkFolderChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkFolderChangedFolder += OnLinkFolderChanged;

            // On each file load the whole link tree is rebuilt from the models by
            // FileLoadPopulateAllLinking.
            _fileLoadNotifier.Subscribe(FileLoadPopulateAllLinking, int.MaxValue);

            // Registers with the Caliburn.Micro event aggregator so Handle receives
            // ExplorerItemAddedMessage.
            _events.Subscribe(this);
        }

        /// <summary>
        /// Called when [link folder changed].
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnLinkFolderChanged(HiQnetLinkFolderChangedMessage message)
        {
            // Added builds an item around the folder model and therefore needs the model; Deleted
            // works from the key alone; any unknown type is only logged.
            switch (message.Type)
            {
                case LinkFolderChangeType.Added:
                    // If the manager has no folder for the key, the event is logged as a failure
                    // and no item is created.
                    IHiQnetLinkFolderModel folderModel = _hqLinkServicePackage.HQLinkFolderManager.FindLinkFolder(message.LinkFolderKey);

                    if (folderModel == null)
                    {
                        TelnetLog.Fail("Could not find link folder for explorer item creation");
                        return;
                    }

                    CreateAndAddLinkFolderExplorerItems(folderModel);
                    break;
                case LinkFolderChangeType.Deleted:
                    RemoveAndDestroyLinkFolderExplorerItems(message.LinkFolderKey);
                    break;
                case LinkFolderChangeType.ChangedFolder:
                    ChangeLinkFolderExplorerParentFolder(message.LinkFolderKey);
                    break;
                default:
                    TelnetLog.Fail("Unknown case in link explorer factory");
                    break;
            }
        }

        /// <summary>
        /// Called when [link virtual device changed].
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnLinkVirtualDeviceChanged(HiQnetLinkVirtualDeviceChangedMessage message)
        {
            // Only deletion of a link virtual device is handled; any other type is logged as a
            // failure.
            switch (message.Type)
            {
                case LinkVirtualDeviceChangeType.Deleted:
                    // Every link object whose Parent key equals the deleted virtual device's key
                    // has both of its explorer copies and its attached things' copies destroyed.
                    IEnumerable<IHiQnetLinkObject> linkObjectsToDelete = _hqLinkServicePackage.HQLinkManager.GetAllLinkObjects();

                    // Where is lazy and runs as the loop advances; the loop changes
                    // _hqLinkObjectMap, not the manager's sequence being filtered.
                    linkObjectsToDelete =
                        linkObjectsToDelete.Where(x => x.Parent.Key.Equals(message.LinkVirtualDeviceKey));

                    foreach (var linkObjectKeyToDelete in linkObjectsToDelete.Select(x => x.Key))
                    {
                        RemoveAndDestroyLinkObjectExplorerItems(linkObjectKeyToDelete);
                    }
                    break;
                default:
                    TelnetLog.Fail("Unknown case in link explorer factory");
                    break;
            }
        }

        /// <summary>
        /// Called when [link hiqnet things changed].
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnLinkAttachmentsChanged(HiQnetLinkAttachedHiQnetThingsChangedMessage message)
        {
            // The link is looked up first for both attach and detach; if it is missing, neither is
            // processed.
            var linkObjectModel = _hqLinkServicePackage.HQLinkManager.FindLink(message.LinkKey);

            if (linkObjectModel == null)
            {
                TelnetLog.Fail("Received a bad message");
                return;
            }

            switch (message.Type)
            {
                case LinkHiQnetThingChangeType.Attached:
                    // The lookup for the attached keys is chosen by the link's
                    // SupportedHQThingType, not by each thing's own type: an SV link resolves keys
                    // through the state-variable manager, an object link through the object
                    // manager.
                    switch (linkObjectModel.SupportedHQThingType)
                    {
                        case HiQnetThingType.SV:
                            // Select is lazy, so each key is resolved as the loop reaches it; a
                            // key that resolves to null is logged and skipped while the remaining
                            // keys are still added.
                            var listAddStateVariableSources =
                                message.AffectedHiQnetThingKeys.Select(x => _hqLinkServicePackage.HQStateVariableManager.FindStateVariableByKey(x));

                            foreach (var stateVariableSourceToAdd in listAddStateVariableSources)
                            {
                                if (stateVariableSourceToAdd == null)
                                {
                                    TelnetLog.Fail("Could not find attached sv for explorer item creation");
                                    continue;
                                }

                                CreateAndAddLinkAttachedHiQnetThingExplorerItems(stateVariableSourceToAdd);
                            }
                            break;
                        case HiQnetThingType.Obj:
                            var listAddObjectSources =
                                message.AffectedHiQnetThingKeys.Select(x => _hqLinkServicePackage.HQObjectManager.FindObjectByKey(x));

                            foreach (var objectSourceToAdd in listAddObjectSources)
                            {
                                if (objectSourceToAdd == null)
                                {
                                    TelnetLog.Fail("Could not find attached object for explorer item creation");
                                    continue;
                                }

                                CreateAndAddLinkAttachedHiQnetThingExplorerItems(objectSourceToAdd);
                            }
                            break;
                        default:
                            // An unsupported link type logs and returns without adding anything.
                            TelnetLog.Fail("Unhanded hiqnet thing type");
                            return;
                    }
                    break;
                case LinkHiQnetThingChangeType.Detached:
                    // Detach needs no model lookup: each key's two copies are found through
                    // _hqLinkAttachedHQThingMap, and keys not tracked there are logged and
                    // skipped.
                    foreach (var hiQnetThingKeyToRemove in message.AffectedHiQnetThingKeys)
                    {
                        RemoveAndDestroyAttachedHiQnetThingExplorerItems(hiQnetThingKeyToRemove);
                    }
                    break;
                default:
                    TelnetLog.Fail("Unknown case in link explorer factory");
                    break;
            }
        }

        /// <summary>
        /// Called when [link changed].
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnLinkChanged(HiQnetLinkChangedMessage message)
        {
            switch (message.Type)
            {
                case LinkChangeType.Added:
                    // A new link gets its two explorer items, then items for any things already
                    // attached to it, and then the explorer pane is brought into view.
                    IHiQnetLinkObject linkModel = _hqLinkServicePackage.HQLinkManager.FindLink(message.LinkKey);

                    if (linkModel == null)
                    {
                        TelnetLog.Fail("Could not find link object for explorer item creation");
                        return;
                    }

                    PopulateHQLinkObject(linkModel);

                    BringExplorerIntoView();

                    break;
                case LinkChangeType.Deleted:
                    RemoveAndDestroyLinkObjectExplorerItems(message.LinkKey);
                    break;
                // ChangedHost moves only the device-tree copy; ChangedFolder moves only the
                // folder-tree copy.
                case LinkChangeType.ChangedHost:
                    ChangeLinkExplorerHostVD(message.LinkKey);
                    break;
                case LinkChangeType.ChangedFolder:
                    ChangeLinkObjectExplorerParentFolder(message.LinkKey);
                    break;
                default:
                    TelnetLog.Fail("Unknown case in link explorer factory");
                    break;
            }
        }

        /// <summary>
        /// Brings the explorer into view.
        /// </summary>
        private void BringExplorerIntoView()
        {
            // The pane is matched by reference to this manager's own explorer instance; the first
            // match is raised only if it is an IContentPane, otherwise nothing happens.
            IMobilePane explorerWindow = _windowGovernor.FindFirst(viewModel => ReferenceEquals(viewModel, _explorer));

            if (explorerWindow is IContentPane)
            {
                (explorerWindow as IContentPane).BringIntoView();
            }
        }

        /// <summary>
        /// Creates and adds link folder explorer items.
        /// </summary>
        /// <param name="model">The model.</param>
        private void CreateAndAddLinkFolderExplorerItems(IHiQnetLinkFolderModel model)
        {
            // While the FolderClick suspend action is active, no folder item is created and the
            // key is not added to _hqLinkFolderMap.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.FolderClick))
            {
                return;
            }

            // A null parent key is turned into the links root by FindLinkContainerExplorerItem.
            var parentFolderKey = _hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(model.Key);

            ILinkContainerExplorerItem parentFolder = FindLinkContainerExplorerItem(parentFolderKey);

            // The parent item must already exist in the explorer, which is why file loading
            // creates folders parent-first.
            var folderItem = new HiQnetLinkFolderExplorerItem(model, parentFolder, this,
                _hqLinkServicePackage, _stateMachine);

            // No explorer key is generated for folders: the item is later found by the model key,
            // and only that key is recorded.
            _explorer.AddItemToStore(folderItem, TreeItemType.Folder, false, true);
            _hqLinkFolderMap.Add(model.Key);

            // The folder root is expanded after each addition.
            _explorer.FindRootByType(TreeItemType.Folder).Expand();
        }

        /// <summary>
        /// Creates the and add link object explorer items.
        /// </summary>
        /// <param name="model">The model.</param>
        private void CreateAndAddLinkObjectExplorerItems(IHiQnetLinkObject model)
        {
            // Creation is skipped while the FolderClick suspend action is active.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.FolderClick))
            {
                return;
            }

            // Both the file-load path and the device-added path call this for the links they
            // populate, so this guard stops a second pair of items for a link that already has
            // one; the duplicate call is logged.
            if (_hqLinkObjectMap.ContainsKey(model.Key))
            {
                TelnetLog.Fail("Explorer item has already been created for link object");
                return;
            }

            var parentFolderKey = _hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(model.Key);

            // Two parents are needed: the link folder or links root for the folder-tree copy, and
            // the host virtual device's item under its device for the device-tree copy.
            ILinkContainerExplorerItem folderExplorerItemParent = FindLinkContainerExplorerItem(parentFolderKey);
            ILinkContainerExplorerItem linkExplorerItemParent =
                FindLinkVirtualDeviceExplorerItem(model.Parent.Key);

            // Only the device-tree parent is checked; if it is missing nothing is created or
            // registered, so the attached things of this link will be refused as well.
            if (linkExplorerItemParent != null)
            {
                // Each copy gets its own fresh explorer key, kept in the key group so that moves
                // and removals can find the exact copy later.
                var rootItemKey = _keyFactory.MakeNewKey(VenueElementKeyType.Explorer);
                var venueItemKey = _keyFactory.MakeNewKey(VenueElementKeyType.Explorer);

                // The key group is registered before the items are built and added.
                _hqLinkObjectMap.Add(model.Key, new ExplorerLinkItemKeyGroup(rootItemKey, venueItemKey));

                var explorerItemRootTree = new HiQnetLinkObjectExplorerItem(model, folderExplorerItemParent,
                    rootItemKey, _hqLinkServicePackage, this, _nodeAggregator, _windowGovernor, _stateMachine);
                var explorerItemVenueTree = new HiQnetLinkObjectExplorerItem(model, linkExplorerItemParent,
                    venueItemKey, _hqLinkServicePackage, this, _nodeAggregator, _windowGovernor, _stateMachine);

                _explorer.AddItemToStore(explorerItemRootTree, TreeItemType.Folder, false, true);
                _explorer.AddItemToStore(explorerItemVenueTree, TreeItemType.Folder, false, true);

                _explorer.FindRootByType(TreeItemType.Folder).Expand();
            }
            else
            {
                TelnetLog.Fail("Could not find the link explorer parents for new link object explorer item");
                return;
            }
        }

        /// <summary>
        /// Creates and adds link hiqnet thing explorer items.
        /// </summary>
        /// <param name="model">The model.</param>
        private void CreateAndAddLinkAttachedHiQnetThingExplorerItems(IHiQnetThing model)
        {
            // Creation is skipped while the FolderClick suspend action is active.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.FolderClick))
            {
                return;
            }

            // An attached thing already tracked is logged and left alone.
            if (_hqLinkAttachedHQThingMap.ContainsKey(model.Key))
            {
                TelnetLog.Fail("Explorer item has already been created for link attached hiqnet thing");
                return;
            }

            // The owning link's model key must already be in _hqLinkObjectMap, so a link's items
            // have to exist before its attached things; PopulateHQLinkObject keeps that order.
            var parentLinkObject = _hqLinkServicePackage.HQLinkManager.FindLinkForAttachedHQThing(model.Key);

            if (parentLinkObject == null || !_hqLinkObjectMap.ContainsKey(parentLinkObject))
            {
                TelnetLog.Fail("Explorer Link object is not ready for explorer attached hiqnet things");
                return;
            }

            // The link's two copies are found by its stored keys, so each attached copy goes under
            // the matching copy: folder-tree under folder-tree, device-tree under device-tree.
            var folderExplorerItemParent =
                _explorer.FindItemByKey(_hqLinkObjectMap[parentLinkObject].RootTreeKey, TreeItemType.Folder)
                    as IHiQnetLinkObjectExplorerItem;
            var linkExplorerItemParent =
                _explorer.FindItemByKey(_hqLinkObjectMap[parentLinkObject].VenueTreeKey, TreeItemType.Folder)
                    as IHiQnetLinkObjectExplorerItem;

            if (folderExplorerItemParent != null && linkExplorerItemParent != null)
            {
                var rootItemKey = _keyFactory.MakeNewKey(VenueElementKeyType.Explorer);
                var venueItemKey = _keyFactory.MakeNewKey(VenueElementKeyType.Explorer);

                // The map entry is added before the type switch.
                _hqLinkAttachedHQThingMap.Add(model.Key, new ExplorerLinkItemKeyGroup(rootItemKey, venueItemKey));

                IHiQnetLinkAttachedHiQnetThingExplorerItem explorerItemRootTree;
                IHiQnetLinkAttachedHiQnetThingExplorerItem explorerItemVenueTree;

                // The thing's own type chooses the item class, and the model is cast with as to
                // the interface that class takes.
                switch (model.HiQnetThingType)
                {
                    case HiQnetThingType.SV:
                        explorerItemRootTree = new HiQnetLinkAttachedSVExplorerItem(model as IDeviceStateVariable,
                            folderExplorerItemParent,
                            rootItemKey,
                            _stateMachine, this);
                        explorerItemVenueTree = new HiQnetLinkAttachedSVExplorerItem(model as IDeviceStateVariable,
                            linkExplorerItemParent,
                            venueItemKey,
                            _stateMachine, this);
                        break;
                    case HiQnetThingType.Obj:
                        explorerItemRootTree = new HiQnetLinkAttachedObjectExplorerItem(model as IHiQnetObject,
                            folderExplorerItemParent,
                            rootItemKey,
                            _stateMachine, this);
                        explorerItemVenueTree = new HiQnetLinkAttachedObjectExplorerItem(model as IHiQnetObject,
                            linkExplorerItemParent,
                            venueItemKey,
                            _stateMachine, this);
                        break;
                    default:
                        TelnetLog.Fail("Unhanded hiqnet thing type");
                        return;
                }

                _explorer.AddItemToStore(explorerItemRootTree, TreeItemType.Folder, false, true);
                _explorer.AddItemToStore(explorerItemVenueTree, TreeItemType.Folder, false, true);
            }
            else
            {
                TelnetLog.Fail("Could not find the link explorer parents for new attached hiqnet thing explorer item");
                return;
            }
        }

        /// <summary>
        /// Removes the and destroy link folder explorer item.
        /// </summary>
        /// <param name="linkFolderKey">The link folder key.</param>
        private void RemoveAndDestroyLinkFolderExplorerItems(IVenueElementKey linkFolderKey)
        {
            // The folder item is found by the folder model key and taken out of the store before
            // it is disposed; its child items are not touched here.
            var foundExplorerItem = _explorer.FindItemByKey(linkFolderKey, TreeItemType.Folder) as IHiQnetLinkFolderExplorerItem;

            if (foundExplorerItem != null)
            {
                _explorer.RemoveItemFromStore(foundExplorerItem, TreeItemType.Folder, false, false);

                foundExplorerItem.Dispose();
            }
            else
            {
                TelnetLog.Fail("Count not find root link folder explorer item for destruction");
            }

            // The key leaves the set whether or not an item was found.
            _hqLinkFolderMap.Remove(linkFolderKey);
        }

        /// <summary>
        /// Removes the and destroy link explorer item.
        /// </summary>
        /// <param name="hqLinkObjectKey">The hq link object key.</param>
        private void RemoveAndDestroyLinkObjectExplorerItems(IVenueElementKey hqLinkObjectKey)
        {
            // An untracked key is logged and ignored, so a repeated deletion for the same link
            // changes nothing beyond the log entry.
            if (!_hqLinkObjectMap.ContainsKey(hqLinkObjectKey))
            {
                TelnetLog.Fail("Link object explorer item is not registered in the lookup. This could be because it was never created or has already been destroyed");
                return;
            }

            // Attached things are destroyed first, while the link model can still be found, so
            // their items leave before the link items that parent them. Example: a link with two
            // attached SVs has four attached items removed (two per tree), then its two link
            // items.
            var hqLinkObject = _hqLinkServicePackage.HQLinkManager.FindLink(hqLinkObjectKey);

            if (hqLinkObject != null)
            {
                foreach (var attachedHQThing in hqLinkObject.LinkControl.GetHQThings())
                {
                    RemoveAndDestroyAttachedHiQnetThingExplorerItems(attachedHQThing.Key);
                }
            }
            else
            {
                // Without the model the attached things cannot be listed, so only the link's own
                // items are removed.
                TelnetLog.Fail("Could not find link object in manager. Not all attached hiqnet thing explorer items were cleaned up properly.");
            }

            // Both copies are located through the stored keys, and each is removed and disposed on
            // its own, so one missing copy does not stop the other.
            var foundExplorerItemRootTree = _explorer.FindItemByKey(_hqLinkObjectMap[hqLinkObjectKey].RootTreeKey, TreeItemType.Folder) as IHiQnetLinkObjectExplorerItem;
            var foundExplorerItemVenueTree = _explorer.FindItemByKey(_hqLinkObjectMap[hqLinkObjectKey].VenueTreeKey, TreeItemType.Folder) as IHiQnetLinkObjectExplorerItem;

            if (foundExplorerItemRootTree != null)
            {
                _explorer.RemoveItemFromStore(foundExplorerItemRootTree, TreeItemType.Folder, false, false);

                foundExplorerItemRootTree.Dispose();
            }
            else
            {
                TelnetLog.Fail("Count not find root link object explorer item for destruction");
            }

            if (foundExplorerItemVenueTree != null)
            {
                _explorer.RemoveItemFromStore(foundExplorerItemVenueTree, TreeItemType.Folder, false, false);

                foundExplorerItemVenueTree.Dispose();
            }
            else
            {
                TelnetLog.Fail("Count not find vd link object explorer item for destruction");
            }

            // The map entry is dropped even when a copy was not found.
            _hqLinkObjectMap.Remove(hqLinkObjectKey);
        }

        /// <summary>
        /// Removes the and destroy attacheds the hi qnet thing explorer items.
        /// </summary>
        /// <param name="attachedHQThingKey">The attached hq thing key.</param>
        private void RemoveAndDestroyAttachedHiQnetThingExplorerItems(IVenueElementKey attachedHQThingKey)
        {
            // An untracked key is logged and ignored.
            if (!_hqLinkAttachedHQThingMap.ContainsKey(attachedHQThingKey))
            {
                TelnetLog.Fail("Link attached hiqnet thing explorer item is not registered in the lookup. This could be because it was never created or has already been destroyed");
                return;
            }

            // Both copies are found through the stored keys and handled separately, as for link
            // objects.
            var foundExplorerItemRootTree = _explorer.FindItemByKey(_hqLinkAttachedHQThingMap[attachedHQThingKey].RootTreeKey, TreeItemType.Folder) as IHiQnetLinkAttachedHiQnetThingExplorerItem;
            var foundExplorerItemVenueTree = _explorer.FindItemByKey(_hqLinkAttachedHQThingMap[attachedHQThingKey].VenueTreeKey, TreeItemType.Folder) as IHiQnetLinkAttachedHiQnetThingExplorerItem;

            if (foundExplorerItemRootTree != null)
            {
                _explorer.RemoveItemFromStore(foundExplorerItemRootTree, TreeItemType.Folder, false,
                    false);

                foundExplorerItemRootTree.Dispose();
            }
            else
            {
                TelnetLog.Fail("Count not find root link attached hiqnet thing explorer item for destruction");
            }

            if (foundExplorerItemVenueTree != null)
            {
                _explorer.RemoveItemFromStore(foundExplorerItemVenueTree, TreeItemType.Folder, false,
                    false);

                foundExplorerItemVenueTree.Dispose();
            }
            else
            {
                TelnetLog.Fail("Count not find vd link attached hiqnet thing explorer item for destruction");
            }

            // The map entry is dropped even when a copy was not found.
            _hqLinkAttachedHQThingMap.Remove(attachedHQThingKey);
        }

        /// <summary>
        /// Changes the link object explorer parent folder.
        /// </summary>
        /// <param name="hqLinkObjectKey">The hq link object key.</param>
        private void ChangeLinkObjectExplorerParentFolder(IVenueElementKey hqLinkObjectKey)
        {
            // Skipped while the LinkStoreQuickClip suspend action is active, a different suspend
            // type from the one the creation methods check.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.LinkStoreQuickClip))
            {
                return;
            }

            if (!_hqLinkObjectMap.ContainsKey(hqLinkObjectKey))
            {
                TelnetLog.Fail("Link object explorer item is not registered in the lookup. This could be because it was never created or has been destroyed");
                return;
            }

            // The new parent folder is read from the folder manager; a null key gives the links
            // root.
            var parentFolderKey = _hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(hqLinkObjectKey);

            ILinkContainerExplorerItem folderExplorerItemParent = FindLinkContainerExplorerItem(parentFolderKey);

            // Only the folder-tree copy moves; the device-tree copy stays under its virtual
            // device.
            var explorerItemRootTree =
                _explorer.FindItemByKey(_hqLinkObjectMap[hqLinkObjectKey].RootTreeKey, TreeItemType.Folder) as
                    IHiQnetLinkObjectExplorerItem;

            MoveExplorerItemToNewParent(explorerItemRootTree, folderExplorerItemParent);

            _explorer.FindRootByType(TreeItemType.Folder).Expand();
        }

        /// <summary>
        /// Changes the link folder explorer parent folder.
        /// </summary>
        /// <param name="hqLinkFolderKey">The hq link folder key.</param>
        private void ChangeLinkFolderExplorerParentFolder(IVenueElementKey hqLinkFolderKey)
        {
            // Skipped while the FolderClick suspend action is active.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.FolderClick))
            {
                return;
            }

            var parentLinkFolderKey = _hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(hqLinkFolderKey);

            ILinkContainerExplorerItem parentFolder = FindLinkContainerExplorerItem(parentLinkFolderKey);

            // The folder item is found by its model key and moved under the item of its new parent
            // folder.
            var folderItem =
                _explorer.FindItemByKey(hqLinkFolderKey, TreeItemType.Folder) as IHiQnetLinkFolderExplorerItem;

            MoveExplorerItemToNewParent(folderItem, parentFolder);

            _explorer.FindRootByType(TreeItemType.Folder).Expand();
        }

        /// <summary>
        /// Changes the link explorer host vd.
        /// </summary>
        /// <param name="hqLinkObjectKey">The hq link object key.</param>
        private void ChangeLinkExplorerHostVD(IVenueElementKey hqLinkObjectKey)
        {
            // Unlike the two folder moves, this method checks no suspend action.
            if (!_hqLinkObjectMap.ContainsKey(hqLinkObjectKey))
            {
                TelnetLog.Fail("Link object explorer item is not registered in the lookup. This could be because it was never created or has been destroyed");
                return;
            }

            var hqLinkObjectModel = _hqLinkServicePackage.HQLinkManager.FindLink(hqLinkObjectKey);
            if(hqLinkObjectModel == null)
            {
                TelnetLog.Fail("Could not find link object in manager. Explorer items could not be moved.");
                return;
            }

            // The new host is read from the model's Parent, and only the device-tree copy moves
            // under that virtual device's item.
            IHiQnetLinkVirtualDeviceExplorerItem linkExplorerItemParent =
                FindLinkVirtualDeviceExplorerItem(hqLinkObjectModel.Parent.Key);

            var explorerItemVenueTree =
                _explorer.FindItemByKey(_hqLinkObjectMap[hqLinkObjectKey].VenueTreeKey, TreeItemType.Folder) as
                    IHiQnetLinkObjectExplorerItem;

            MoveExplorerItemToNewParent(explorerItemVenueTree, linkExplorerItemParent);
        }

        /// <summary>
        /// Moves the explorer item to new parent.
        /// </summary>
        /// <param name="itemToMove">The item to move.</param>
        /// <param name="newParent">The new parent.</param>
        private void MoveExplorerItemToNewParent(ITreeViewItem itemToMove, ITreeViewItem newParent)
        {
            // The item is taken out of its old parent's Children and added to the new parent's,
            // with Parent updated in between; both the item's parent and the new parent must be
            // non-null here.
            var oldParent = itemToMove.Parent;

            oldParent.Children.Remove(itemToMove);

            itemToMove.Parent = newParent;
            newParent.Children.Add(itemToMove);

            // On each side, the ancestor to collapse starts at the parent's parent, or at the
            // parent itself when it has none, and climbs while it has no children, for at most 100
            // steps. Example: a link is the only child of folder A under the links root; after it
            // moves out, the start is the root, which still holds A, so the root is collapsed.
            int searchDepth = 0;
            ITreeViewItem itemToCollapseOld = oldParent.Parent ?? oldParent;

            while (!itemToCollapseOld.Children.Any() && searchDepth < 100)
            {
                itemToCollapseOld = itemToCollapseOld.Parent;
                searchDepth++;
            }

            searchDepth = 0;
            ITreeViewItem itemToCollapseNew = newParent.Parent ?? newParent;

            while (!itemToCollapseNew.Children.Any() && searchDepth < 100)
            {
                itemToCollapseNew = itemToCollapseNew.Parent;
                searchDepth++;
            }

            // Both chosen ancestors are collapsed and refreshed;
            // ChangeLinkObjectExplorerParentFolder and ChangeLinkFolderExplorerParentFolder expand
            // the folder root again afterwards.
            itemToCollapseOld.IsExpanded = false;
            itemToCollapseOld.Refresh();

            itemToCollapseNew.IsExpanded = false;
            itemToCollapseNew.Refresh();
        }

        private void PopulateHQLinkVirtualDevice(IHiQnetLinkVirtualDevice hqLinkVirtualDevice)
        {
            // A null virtual device is logged and nothing is populated.
            if (hqLinkVirtualDevice == null)
            {
                TelnetLog.Fail("Could not find link virtual device. Cannot populate children");
                return;
            }

            // Each link hosted by the virtual device is populated together with its attached
            // things.
            foreach (IHiQnetLinkObject model in hqLinkVirtualDevice.LinkModels)
            {
                PopulateHQLinkObject(model);
            }
        }

        private void PopulateHQLinkObject(IHiQnetLinkObject hqLinkObject)
        {
            // Link items come first because creating an attached item needs the link's key group
            // in _hqLinkObjectMap; if the link items could not be made, every attached thing below
            // is logged and skipped.
            CreateAndAddLinkObjectExplorerItems(hqLinkObject);

            foreach (var linkHQThing in hqLinkObject.LinkControl.GetHQThings())
            {
                CreateAndAddLinkAttachedHiQnetThingExplorerItems(linkHQThing);
            }
        }

        /// <summary>
        /// Finds the link virtual device explorer item.
        /// </summary>
        /// <param name="virtualDeviceKey">The virtual device key.</param>
        /// <returns>Returns the link virtual device explorer item.</returns>
        private IHiQnetLinkVirtualDeviceExplorerItem FindLinkVirtualDeviceExplorerItem(IVenueElementKey virtualDeviceKey)
        {
            // The search has three steps: the link virtual device model, then its node's device
            // item in the device tree, then the child of that device item whose ID equals the
            // virtual device key; the first two failures are logged and return null.
            var virtualDevice = _hqLinkServicePackage.HQLinkManager.FindLinkVD(virtualDeviceKey);

            if (virtualDevice == null)
            {
                TelnetLog.Fail("Could not find link virtual device.");
                return null;
            }
            
            var parentDevice = _explorer.FindItemByKey(virtualDevice.INode.Key, TreeItemType.Device);

            if (parentDevice == null)
            {
                TelnetLog.Fail("Could not find device for link virtual device.");
                return null;
            }

            // Returns null without logging when no child of the device item matches.
            return parentDevice.Children.OfType<IHiQnetLinkVirtualDeviceExplorerItem>().FirstOrDefault(x => x.ID.Equals(virtualDeviceKey));
        }

        /// <summary>
        /// Finds the link container explorer item.
        /// </summary>
        /// <param name="containerKey">The container key.</param>
        /// <returns>Returns the link container explorer item.</returns>
        private ILinkContainerExplorerItem FindLinkContainerExplorerItem(IVenueElementKey containerKey)
        {
            ILinkContainerExplorerItem foundItem;

            // A null key means the links root; any other key is looked up as a folder-tree item
            // with that key.
            if (containerKey == null)
            {
                foundItem = _explorer.FindRootByType(TreeItemType.Folder) as ILinkContainerExplorerItem;
            }
            else
            {
                foundItem = _explorer.FindItemByKey(containerKey, TreeItemType.Folder) as ILinkContainerExplorerItem;
            }

            // The assertion reports a missing container, but null is still returned to the caller.
            TelnetLog.Assert(foundItem != null, "Could not find the container item for the given key");
            return foundItem;
        }

        /// <summary>
        /// Handles the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Handle(ExplorerItemAddedMessage message)
        {
            // Device additions are ignored while the LinkStoreQuickClip suspend action is active.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.LinkStoreQuickClip))
            {
                return;
            }

            if (message == null)
            {
                return;
            }

            // Only device items matter; every other kind of explorer addition is ignored.
            var deviceItem = message.Item as IDeviceExplorerItem;
            if (deviceItem == null)
            {
                return;
            }

            // Models marked IAmFakeCanHostHiQnetLinks are skipped before the host check, whatever
            // else they implement.
            var fakeHostHiQnetLinks = deviceItem.Model as IAmFakeCanHostHiQnetLinks;
            if (fakeHostHiQnetLinks != null)
            {
                return;
            }

            var hostHiQnetLinks = deviceItem.Model as ICanHostHiQnetLinks;
            if (hostHiQnetLinks == null)
            {
                return;
            }

            // The device's linking virtual device is populated; a null result is logged in
            // PopulateHQLinkVirtualDevice.
            var virtualDevice = hostHiQnetLinks.GetLinkingVirtualDevice();

            PopulateHQLinkVirtualDevice(virtualDevice);
        }

        /// <summary>
        /// Performs the create folder and move on selected explorer items.
        /// </summary>
        public void PerformCreateFolderAndMoveOnSelectedExplorerItems()
        {
            // Attached-thing selections are ignored here; a new folder is requested only when at
            // least one link or folder is selected, and the folder manager receives the selected
            // models.
            LinkExplorerItemPackage items = GetSelectedLinkExplorerItems();

            if (items.LinkObjectItems.Any() || items.LinkFolderItems.Any())
            {
                _hqLinkServicePackage.HQLinkFolderManager.CreateNewFolder(items.LinkObjectItems.Select(x => x.Model as IHiQnetLinkObject),
                                                                      items.LinkFolderItems.Select(x => x.Model as IHiQnetLinkFolderModel));
            }
        }

        /// <summary>
        /// Performs the delete on selected explorer items.
        /// </summary>
        public void PerformDeleteOnSelectedExplorerItems()
        {
            // Only one kind of selection is acted on per call, in this order: folders, then links,
            // then attached things. Example: with a folder and a link both selected, only the
            // folder is deleted.
            LinkExplorerItemPackage items = GetSelectedLinkExplorerItems();

            // Auto-compositing stays on only for the duration of the delete calls; the finally
            // block below switches it off again on every exit path.
            Caretaker.Instance.IsAutoCompositing = true;
            try
            {

            if (items.LinkFolderItems.Any())
            {
                //Filter out folders that are ineligible for delete command
                IEnumerable<HierachicalHiQnetLinkFolderData> totalFolderTree = _hqLinkServicePackage.HQLinkFolderManager.BuildHierarchicalFolderTrees();

                List<IHiQnetLinkFolderExplorerItem> selectedFolderItems = items.LinkFolderItems.ToList();

                List<HierachicalHiQnetLinkFolderData> selectedFolderDataList = new List<HierachicalHiQnetLinkFolderData>();

                // Each selected folder is searched for first as a root tree and then among that
                // root's descendants, stopping at the first tree that holds it.
                foreach (var folderExplorerItem in selectedFolderItems)
                {
                    HierachicalHiQnetLinkFolderData foundData = null;
                    foreach (HierachicalHiQnetLinkFolderData folderData in totalFolderTree)
                    {
                        if (folderData.FolderKey.Equals(folderExplorerItem.ID))
                        {
                            foundData = folderData;
                            break;
                        }

                        foundData = folderData.FindDescendantFolderData(folderExplorerItem.ID);

                        if (foundData != null)
                        {
                            break;
                        }
                    }

                    if (foundData == null)
                    {
                        TelnetLog.Fail("Could not find folder in tree");
                        // A single selected folder missing from the hierarchy aborts the whole
                        // delete, so none of the selected folders are removed.
                        return;
                    }

                    selectedFolderDataList.Add(foundData);
                }

                // A selected folder is dropped when ContainsDescendant on any selected folder's
                // data returns true for its key. Example: selecting folder A and its child B
                // deletes only A.
                HashSet<IVenueElementKey> inelegibleFoldersForDeleteCommand = new HashSet<IVenueElementKey>();

                foreach (var selectedFolderData in selectedFolderDataList)
                {
                    //Show if there is any folder that contains any folders selected
                    if (selectedFolderDataList.Any(x => x.ContainsDescendant(selectedFolderData.FolderKey)))
                    {
                        inelegibleFoldersForDeleteCommand.Add(selectedFolderData.FolderKey);
                    }
                }

                // Filtering is by the explorer item ID, which for folders is the folder key.
                selectedFolderItems.RemoveAll(x => inelegibleFoldersForDeleteCommand.Contains(x.ID));
                
                foreach (var selectedFolderItem in selectedFolderItems)
                {
                    // Folders are deleted through the folder manager; this class removes folder
                    // items only in OnLinkFolderChanged or during a full teardown.
                    _hqLinkServicePackage.HQLinkFolderManager.DeleteFolder(selectedFolderItem.ID);
                }
            }
            else if (items.LinkObjectItems.Any())
            {
                //delete link items and their children in a top down order
                foreach (var linkObjectItem in items.LinkObjectItems)
                {
                    // The selection was de-duplicated by ModelKey, so selecting both copies of one
                    // link calls DeleteLink once.
                    _hqLinkServicePackage.HQLinkManager.DeleteLink(linkObjectItem.ModelKey);
                }
            }
            else if (items.AttachedHiQnetThingItems.Any())
            {
                foreach (var attachedHQThingItem in items.AttachedHiQnetThingItems)
                {
                    // Each attached thing is detached once by its model key, even if both of its
                    // copies were selected.
                    _hqLinkServicePackage.HQLinkManager.DetachHQThingFromLink(attachedHQThingItem.ModelKey);
                }
            }

            }
            finally
            {
                Caretaker.Instance.IsAutoCompositing = false;
            }
        }

        /// <summary>
        /// Links and folders can be moved; attached things are ignored. The folder manager receives
        /// the selected models and the chosen container key.
        /// </summary>
        public void PerformMoveOnSelectedLinkExplorerItemsToFolder()
        {
            LinkExplorerItemPackage selectedItems = GetSelectedLinkExplorerItems();

            if (selectedItems.LinkObjectItems.Any() || selectedItems.LinkFolderItems.Any())
            {
                //filter the list of link folders so that the selected ones are not eligible targets (can't move a folder into its selves)
                var foldersFilteringMovingValues = _hqLinkServicePackage.HQLinkFolderManager.GetAllLinkFolders().ToList();

                // Selected folders are never offered as targets, so no folder can be moved into
                // itself.
                foldersFilteringMovingValues.RemoveAll(x => selectedItems.LinkFolderItems.Any(y => y.ID.Equals(x.Key)));

                List<ITreeViewItem> foldersToShowInDialog = new List<ITreeViewItem>();

                // The links root is always the first choice in the dialog.
                foldersToShowInDialog.Add(_explorer.FindRootByType(TreeItemType.Folder));

                foreach (var folderValues in foldersFilteringMovingValues)
                {
                    IHiQnetLinkFolderExplorerItem foundItem = _explorer.FindItemByKey(folderValues.Key, TreeItemType.Folder) as IHiQnetLinkFolderExplorerItem;
                    if (foundItem == null)
                    {
                        continue;
                    }

                    // A folder is offered only if it is valid for every selected folder; with no
                    // folders selected, All on the empty list is true, so every remaining folder
                    // with an explorer item is offered.
                    if (selectedItems.LinkFolderItems.All(x => FoldersBiDirectionallyValidMoveContainer(foundItem, x)))
                    {
                        foldersToShowInDialog.Add(foundItem);
                    }
                }

                MoveLinkDialogViewModel viewModel = new MoveLinkDialogViewModel(foldersToShowInDialog);

                _windowGovernor.ShowDialog(viewModel, null, MoveLinkDialogViewModel.DialogOptions());

                if (!viewModel.IsCancelled && viewModel.SelectedFolder != null)
                {
                    IHiQnetLinkFolderExplorerItem linkFolderExplorerItem = viewModel.SelectedFolder as IHiQnetLinkFolderExplorerItem;

                    // Choosing the links root, which is not a link folder item, leaves the key
                    // null, the same value FindLinkContainerExplorerItem treats as the root.
                    IVenueElementKey parentFolderKey = null;

                    if (linkFolderExplorerItem != null)
                    {
                        parentFolderKey = linkFolderExplorerItem.ID;
                    }

                    _hqLinkServicePackage.HQLinkFolderManager.MoveLinkComponentsToContainer(selectedItems.LinkObjectItems.Select(x => x.Model as IHiQnetLinkObject),
                                                               selectedItems.LinkFolderItems.Select(x => x.Model as IHiQnetLinkFolderModel),
                                                               parentFolderKey);
                }
            }
        }

        /// <summary>
        /// Determines if folder A is a bi-directional valid target for folder B.
        /// Ex. A new folder can't go into its immediate parent. New folders can also not go into an item that is being moved
        /// </summary>
        private bool FoldersBiDirectionallyValidMoveContainer(IHiQnetLinkFolderExplorerItem targetFolder, IHiQnetLinkFolderExplorerItem movingFolder)
        {
            // isValid1 rules out the moving folder's current immediate parent, since moving there
            // changes nothing; isValid2 rules out any folder inside the moving folder. Example:
            // with root, A, B nested in that order, moving A may not target B, and moving B may
            // not target A.
            bool isValid1 = true;
            bool isValid2 = true;

            var immediateParentFolder = movingFolder.Parent as IHiQnetLinkFolderExplorerItem;
            if (immediateParentFolder != null && targetFolder.ID.Equals(immediateParentFolder.ID))
            {
                isValid1 = false;
            }

            var treeIterator = targetFolder;
            IHiQnetLinkFolderExplorerItem parentFolder;

            // Climbs from the target through parents that are link folder items, stopping at the
            // first parent that is not one or as soon as the moving folder is met.
            do
            {
                parentFolder = treeIterator.Parent as IHiQnetLinkFolderExplorerItem;

                if (parentFolder != null)
                {
                    if (movingFolder.ID.Equals(parentFolder.ID))
                    {
                        isValid2 = false;
                    }
                    else
                    {
                        treeIterator = parentFolder;
                    }
                }

            } while (parentFolder != null && isValid2 != false);

            return isValid2 && isValid1;
        }

        /// <summary>
        /// Determines whether [is link object explorer item attached to root] [the specified explorer item key].
        /// </summary>
        /// <param name="explorerItemKey">The explorer item key.</param>
        /// <returns>Returns whether the link is attached to the root explorer item.</returns>
        public bool IsLinkObjectExplorerItemAttachedToRoot(IVenueElementKey explorerItemKey)
        {
            // True only when the key belongs to the folder-tree copy of a tracked link;
            // device-tree copies and untracked keys give false. Every entry is scanned.
            return
                _hqLinkObjectMap.Any(
                    x => x.Value.RootTreeKey.Equals(explorerItemKey));
        }

        /// <summary>
        /// Gets the selected link explorer items.
        /// </summary>
        /// <returns>Returns the selected link explorer items.</returns>
        private LinkExplorerItemPackage GetSelectedLinkExplorerItems()
        {
            List<ITreeViewItem> selectedItems = _explorer.SelectedItems.ToList();

            List<IHiQnetLinkObjectExplorerItem> linkObjectExplorerItems = new List<IHiQnetLinkObjectExplorerItem>();
            List<IHiQnetLinkAttachedHiQnetThingExplorerItem> attachedHQThingExplorerItems = new List<IHiQnetLinkAttachedHiQnetThingExplorerItem>();
            List<IHiQnetLinkFolderExplorerItem> linkFolderExplorerItems = new List<IHiQnetLinkFolderExplorerItem>();

            foreach (var selectedItem in selectedItems)
            {
                // Folders are checked first, then links, then attached things; any other selected
                // item is dropped.
                if (selectedItem is IHiQnetLinkFolderExplorerItem)
                {
                    linkFolderExplorerItems.Add(selectedItem as IHiQnetLinkFolderExplorerItem);
                }
                else if (selectedItem is IHiQnetLinkObjectExplorerItem)
                {
                    IHiQnetLinkObjectExplorerItem objectItem = selectedItem as IHiQnetLinkObjectExplorerItem;
                    // Links and attached things each appear twice in the explorer, so copies are
                    // de-duplicated by ModelKey, and selecting both copies of one link yields one
                    // entry; folders have a single item and are not de-duplicated.
                    if (!linkObjectExplorerItems.Any(x => x.ModelKey.Equals(objectItem.ModelKey)))
                    {
                        linkObjectExplorerItems.Add(objectItem);
                    }
                }
                else if (selectedItem is IHiQnetLinkAttachedHiQnetThingExplorerItem)
                {
                    IHiQnetLinkAttachedHiQnetThingExplorerItem attachedHQThingItem = selectedItem as IHiQnetLinkAttachedHiQnetThingExplorerItem;
                    if (!attachedHQThingExplorerItems.Any(x => x.ModelKey.Equals(attachedHQThingItem.ModelKey)))
                    {
                        attachedHQThingExplorerItems.Add(attachedHQThingItem);
                    }
                }
            }

            return new LinkExplorerItemPackage(linkObjectExplorerItems, attachedHQThingExplorerItems, linkFolderExplorerItems);
        }

        /// <summary>
        /// Files the load populate all linking.
        /// </summary>
        private void FileLoadPopulateAllLinking()
        {
            // A file load first tears down all tracked items, so a second load does not leave
            // stale items behind.
            RevertToDefault();

            // Folders are built before links, and each tree parent-first through the recursion, so
            // every container exists when a child folder or a link looks it up.
            IEnumerable<HierachicalHiQnetLinkFolderData> rootLinkFolders = _hqLinkServicePackage.HQLinkFolderManager.BuildHierarchicalFolderTrees();

            foreach (var linkFolderTree in rootLinkFolders)
            {
                FileLoadRecursivelyPopulateFolderData(linkFolderTree);
            }

            // Every link object is populated with its attached things; links whose device item is
            // not yet in the explorer are logged and skipped here, and Handle populates a device's
            // links when its item is added.
            IEnumerable<IHiQnetLinkObject> rootLinkObjects = _hqLinkServicePackage.HQLinkManager.GetAllLinkObjects();

            foreach (var rootLinkObject in rootLinkObjects)
            {
                PopulateHQLinkObject(rootLinkObject);
            }
        }

        /// <summary>
        /// Files the load recursively populate folder data.
        /// </summary>
        /// <param name="folderData">The folder data.</param>
        private void FileLoadRecursivelyPopulateFolderData(HierachicalHiQnetLinkFolderData folderData)
        {
            // A folder missing from the manager is logged and its whole subtree is skipped,
            // because the recursion into children runs only after creation.
            IHiQnetLinkFolderModel folderToCreateExplorerItemFor = _hqLinkServicePackage.HQLinkFolderManager.FindLinkFolder(folderData.FolderKey);

            if (folderToCreateExplorerItemFor == null)
            {
                TelnetLog.Fail("Failure to load folder data. Could not find folder.");
                return;
            }

            CreateAndAddLinkFolderExplorerItems(folderToCreateExplorerItemFor);

            foreach (var childFolder in folderData.ChildFolders)
            {
                FileLoadRecursivelyPopulateFolderData(childFolder);
            }
        }

        /// <summary>
        /// Destroys all tracked items.
        /// </summary>
        private void DestroyAllTrackedItems()
        {
            // Keys are copied with ToList because the remove methods change the collections being
            // walked. Attached things go first, then links, then folders, so children leave before
            // their containers.
            foreach (IVenueElementKey attachedHQThingKey in _hqLinkAttachedHQThingMap.Keys.ToList())
            {
                RemoveAndDestroyAttachedHiQnetThingExplorerItems(attachedHQThingKey);
            }

            foreach (IVenueElementKey hqLinkObjectKey in _hqLinkObjectMap.Keys.ToList())
            {
                RemoveAndDestroyLinkObjectExplorerItems(hqLinkObjectKey);
            }

            foreach (IVenueElementKey hqLinkFolderKey in _hqLinkFolderMap.ToList())
            {
                RemoveAndDestroyLinkFolderExplorerItems(hqLinkFolderKey);
            }
        }

        /// <summary>
        /// Reverts to default.
        /// </summary>
        public void RevertToDefault()
        {
            // The two assertions report leftover attached-thing and link entries, but teardown
            // goes on regardless: whatever is still tracked is destroyed below.
            TelnetLog.Assert(!_hqLinkAttachedHQThingMap.Any(), "Not all attached hiqnet thing explorer items were cleaned up.");
            TelnetLog.Assert(!_hqLinkObjectMap.Any(), "Not all link object explorer items were cleaned up.");

            DestroyAllTrackedItems();

            // Clearing afterwards leaves all three collections empty.
            _hqLinkAttachedHQThingMap.Clear();
            _hqLinkObjectMap.Clear();
            _hqLinkFolderMap.Clear();
        }
        
        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            // Tracked items are destroyed before the handlers are detached.
            RevertToDefault();

            // Detaches the same handlers that the constructor attached.
            _hqLinkServicePackage.HQLinkEventService.LinkAdded  -= OnLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkDeleted -= OnLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkChangedHost -= OnLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkChangedFolder -= OnLinkChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsAttached -= OnLinkAttachmentsChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkHiQnetThingsDetached -= OnLinkAttachmentsChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkVirtualDeviceDeleted -= OnLinkVirtualDeviceChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkFolderAdded -= OnLinkFolderChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkFolderDeleted -= OnLinkFolderChanged;
            _hqLinkServicePackage.HQLinkEventService.LinkFolderChangedFolder -= OnLinkFolderChanged;

            _fileLoadNotifier.Unsubscribe(FileLoadPopulateAllLinking);

            _events.Unsubscribe(this);
        }

        /// <summary>
        /// The explorer link item key group.
        /// </summary>
        private class ExplorerLinkItemKeyGroup
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ExplorerLinkItemKeyGroup"/> class.
            /// </summary>
            /// <param name="rootTreeKey">The root tree key.</param>
            /// <param name="venueTreeKey">The venue tree key.</param>
            public ExplorerLinkItemKeyGroup(IVenueElementKey rootTreeKey, IVenueElementKey venueTreeKey)
            {
                // Pairs the generated explorer keys of an item's folder-tree copy (RootTreeKey)
                // and device-tree copy (VenueTreeKey); both are set only here.
                RootTreeKey = rootTreeKey;
                VenueTreeKey = venueTreeKey;
            }

            /// <summary>
            /// Gets the root tree explorer item key.
            /// </summary>
            public IVenueElementKey RootTreeKey { get; private set; }
            /// <summary>
            /// Gets the vd tree explorer item key.
            /// </summary>
            public IVenueElementKey VenueTreeKey { get; private set; }
        }

        /// <summary>
        /// The link explorer item package.
        /// </summary>
        public class LinkExplorerItemPackage
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="LinkExplorerItemPackage"/> class.
            /// </summary>
            /// <param name="linkObjectItems">The link object items.</param>
            /// <param name="attachedHQThingItems">The attached HQ thing items.</param>
            /// <param name="linkFolderItems">The link folder items.</param>
            public LinkExplorerItemPackage(IEnumerable<IHiQnetLinkObjectExplorerItem> linkObjectItems, IEnumerable<IHiQnetLinkAttachedHiQnetThingExplorerItem> attachedHQThingItems, 
                IEnumerable<IHiQnetLinkFolderExplorerItem> linkFolderItems)
            {
                // Null inputs become empty lists so callers can call Any on each property without
                // null checks; GetSelectedLinkExplorerItems always passes three new lists.
                LinkObjectItems = linkObjectItems ?? new List<IHiQnetLinkObjectExplorerItem>();
                AttachedHiQnetThingItems = attachedHQThingItems ?? new List<IHiQnetLinkAttachedHiQnetThingExplorerItem>();
                LinkFolderItems = linkFolderItems ?? new List<IHiQnetLinkFolderExplorerItem>();
            }

            /// <summary>
            /// Gets the link object items.
            /// </summary>
            public IEnumerable<IHiQnetLinkObjectExplorerItem> LinkObjectItems { get; private set; }
            /// <summary>
            /// Gets the attached hiqnet thing link items.
            /// </summary>
            public IEnumerable<IHiQnetLinkAttachedHiQnetThingExplorerItem> AttachedHiQnetThingItems { get; private set; }
            /// <summary>
            /// Gets the link folder items.
            /// </summary>
            public IEnumerable<IHiQnetLinkFolderExplorerItem> LinkFolderItems { get; private set; }
        }
    }
}
