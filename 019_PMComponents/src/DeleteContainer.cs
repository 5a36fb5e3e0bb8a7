using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Windows.Input;
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Storage.Models;
using Utilities;
using Utilities.ViewModels;

namespace PMComponents
{
    public class DeleteContainer : IDeleteContainer
    {
        private readonly IActiveDocumentTracker _activeDocumentTracker;
        private readonly IGroupingToolboxViewModel _groupingToolboxViewModel;
        IPMVenueViewModel _surface;


        //Dependancy Injection
        public DeleteContainer(
            IActiveDocumentTracker activeDocumentTracker,
            IGroupingToolboxViewModel groupingToolboxVM)
        {
            GuardClause.Confirm("DeleteContainer", activeDocumentTracker);

            _activeDocumentTracker = activeDocumentTracker;
            _groupingToolboxViewModel = groupingToolboxVM;
        }


        #region Public Methods

        public bool DeleteElementsWithGroups(List<IVenueObject> venueObjects, IPMVenueViewModel surface)
        {
            _surface = surface;
            List<IGroupingItemModel> affectedGroups = new List<IGroupingItemModel>();
            // While either deletion type is suspended, the tree refresh, the EQ search and the
            // confirmation are skipped; since affectedGroups is still empty, no group EQ is
            // cleared and only the objects are removed.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.VENUE_DEVICE_DELETION) 
                || SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.COLLECTION_ITEM_DELETE))
            {
                ClearGroupsAndObjects(affectedGroups, venueObjects);
                return true;
            }      

            // Clean up any groups that might have been animated
            _groupingToolboxViewModel.InitializeTree();    

            //Find any groups affected by the deletion.
            List<IBandpass> affectedBandpasses = FindAffectedEQGroupsAndBandpasses(venueObjects, affectedGroups);

            //Only check LAC and grouping dependencies if the item deleted is not a speaker.  LAC cannot be deleted if there is not a box behind it.  Also,
            //we want to check if the deletion will affect the groupings of any other objects.  If so, the verify will check for conflicts in LACs and/or groupings, if
            //groupings are affected by the deletion.
            if (venueObjects.Any(o => !(o is SpeakerCollectionBaseViewModel)) && affectedGroups.Any() && !GroupingToolboxViewModel.VerifyLacAndEqDeletions(true, false))
                return false;

            // User groups are cleared before the objects are removed.
            _groupingToolboxViewModel.ClearAffectedUserGroups(affectedBandpasses);
            ClearGroupsAndObjects(affectedGroups, venueObjects);
            return true;
        }

        private void ClearGroupsAndObjects(List<IGroupingItemModel> groups, IEnumerable<IVenueObject> objects)
        {
            EQTuningPanelViewModel tuningPanelVm = ServiceLocator.Instance.GetService<IEQTuningPanelViewModel>() as EQTuningPanelViewModel;

            // Without the EQ tuning panel view model, no group EQ is deleted; the objects are
            // removed all the same.
            if (tuningPanelVm != null)
            {
                foreach (IGroupingItemModel model in groups)
                {
                    tuningPanelVm.DeleteGroupEQ(model.GuidId);
                }
            }

            // Selected speaker arrays and distributed fills are expanded to all their aliases
            // before removal.
            RemoveElements(SelectAliasedElements(objects), false, true);
        }

        public void RemoveElements(List<IVenueObject> elements, bool addToUndo, bool removeAliases)
        {
            TelnetLog.Assert(elements != null);

            // An empty list returns before alias filtering, the suspend scope and circuiting
            // updates, so nothing is touched.
            if (elements.Count == 0)
                return;

            // Runs before the loop so a device whose aliased twin is also selected is removed only
            // once; its twin is then removed through RemoveDeviceFromAliases when removeAliases is
            // true.
            elements = RemoveAliasedDevicesFromList(elements);

            try
            {
                List<IVenueItem> affectedCollections = new List<IVenueItem>();

                // Deletions made while this scope is open, including the recursive calls for
                // folders and aliases, run with DELETION_OF_ELEMENTS suspended; disposal at the
                // end of the using block ends the suspension even when an exception is thrown.
                using (SuspendAction suspend = new SuspendAction(SuspendAction.SuspendActionType.DELETION_OF_ELEMENTS))
                {
                    foreach (IVenueObject vo in elements)
                    {
                        //Check if the VO has lost its parent, and if so, regain it from the surface
                        if (_surface == null &&
                            _activeDocumentTracker != null &&
                            _activeDocumentTracker.ActiveDocument != null)
                        {
                            _surface = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
                            TelnetLog.Assert(_surface != null);
                        }

                        // move device to AddToUndo
                        if ((vo is ICrownDRADETIADeviceViewModel) ||
                            (vo is IPassiveDeviceViewModel) ||
                            (vo is IPMProcessorDeviceViewModel))
                        {
                            IDeviceViewModel dvm = vo as IDeviceViewModel;

                            if (dvm.Model != null && dvm.Model.Parent != null)
                            {
                                GriddedNodeCollection parentNodeCollection = NodeCollectionManager.Instance.FindParentCollection(dvm.Model, dvm.Model.Parent as NodeCollection) as GriddedNodeCollection;

                                if (parentNodeCollection != null)
                                {
                                    // Recursive calls from RemoveDeviceFromAliases pass false
                                    // here, which stops an alias deletion from walking back to the
                                    // original device and its other aliases.
                                    if (removeAliases)
                                    {
                                        RemoveDeviceFromAliases(dvm.Model, parentNodeCollection);
                                    }
                                }

                                // get instance type
                                Assembly assembly = Assembly.GetAssembly(dvm.Model.GetType());
                                TelnetLog.Assert(assembly != (Assembly)null);

                                // Circuiting is not rebuilt per device; collections are gathered
                                // here and re-initialized once after every removal has finished.
                                if (parentNodeCollection is IInitializeCircuitAssociations)
                                {
                                    // A collection is added once for every deleted device it
                                    // holds, so it can appear several times and be re-initialized
                                    // more than once.
                                    affectedCollections.Add(parentNodeCollection);
                                }
                            }
                        }
                        else if (vo is ContainerViewModel)
                        {
                            ContainerViewModel folder = vo as ContainerViewModel;

                            _groupingToolboxViewModel.PurgeKey(vo.Key);
                            List<IVenueObject> venueObjects = GetDirectDescendants(folder);
                            if (venueObjects.Count > 0)
                            {
                                // Make sure to preserve aliased folders by not removing their devices.
                                RemoveElements(venueObjects, false, !IsCollectionAssociated(folder));
                            }

                            if (folder.Model is IInitializeCircuitAssociations)
                            {
                                // The folder itself is being deleted, so its collection is taken
                                // out of the update list; List.Remove drops only the first
                                // matching entry.
                                affectedCollections.Remove(folder.Model);
                            }
                        }
                        // Every element, whatever its type, is removed from the surface after its
                        // type-specific handling, so children and aliases are removed before their
                        // parent folder.
                        _surface.Remove(vo, true, true);
                    }
                }


                // Runs after the suspend scope has been disposed, so circuiting is rebuilt with
                // deletion no longer suspended.
                foreach (IVenueItem venueItem in affectedCollections)
                {
                    UpdateCircuitingForContainer(venueItem);
                }
            }
            catch (Exception exc)
            {
                TelnetLog.Assert(false);
                TeltaNexLog.Log(0, logType.Warning, logCategory.Warning,
                    logPriority.Information, DateTime.Now, "RemoveElements", exc.ToString());
            }
        }

        private void UpdateCircuitingForContainer(IVenueItem collection)
        {
            CircuitableGriddedNodeCollection node = collection as CircuitableGriddedNodeCollection;
            if (node != null)
            {
                // An array and all of its aliases share circuiting, so every one of them is
                // rebuilt, not just the array that lost a device.
                List<CircuitableGriddedNodeCollection> aliased = node.AliasedArraysPlusSelf;

                // Re-initialize circuiting of all aliased arrays.
                aliased.ForEach(x => x.ReInitializeCircuiting());
            }
            else
            {
                Rack rack = collection as Rack;
                if (rack != null)
                {
                    rack.ReInitializeCircuiting();
                }
            }
        }

        private bool IsCollectionAssociated(ContainerViewModel folder)
        {
            IHaveICircuits collectionWithCircuits = folder.Model as IHaveICircuits;
            if (collectionWithCircuits != null)
            {
                return collectionWithCircuits.GetCircuits().Any(circuit => circuit.HasAssociatedBandpass);
            }
            return false;
        }

        private List<IVenueObject> GetDirectDescendants(ContainerViewModel folder)
        {
            List<IVenueObject> deletedElements = new List<IVenueObject>();
            if (folder.Model != null)
            {
                // Children come in the order the model gives for deletion; children with no view
                // model on the surface are dropped.
                List<IVenueItem> children = folder.Model.GetChildrenInDeletionOrder();
                deletedElements.AddRange(
                    children
                    .Select(FindElement)
                    .Where(model => model != null));
            }
            return deletedElements;
        }

        private IVenueObject FindElement(IVenueItem item)
        {
            return _surface.Find(item.Key);
        }

        /// <summary>
        /// Removed devices that match on all alias arrays.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="collection"></param>
        internal void RemoveDeviceFromAliases(IVenueDevice device, NodeCollection collection)
        {
            Dictionary<string, IVenueElementKey> aliasedKeys = GetAliasedNodeElementKeys(device);
            
            foreach (KeyValuePair<string, IVenueElementKey> nodeKey in aliasedKeys)
            {
                IDeviceViewModel alias = GetDeviceViewModel(nodeKey.Value);
                RemoveElements(new List<IVenueObject> { alias }, false, false);
            }
        }

        /// <summary>
        /// Find all aliased node devices at same coordinate
        /// </summary>
        /// <param name="device"></param>
        private Dictionary<string, IVenueElementKey> GetAliasedNodeElementKeys(IVenueDevice device)
        {
            Dictionary<string, IVenueElementKey> aliasNodePaths = new Dictionary<string, IVenueElementKey>();
            CircuitableGriddedNodeCollection parentGrid = device.Parent as CircuitableGriddedNodeCollection;
            if (parentGrid == null)
            {
                return aliasNodePaths;
            }

            int row = 0, column = 0, collectionNumber = 0;
            // A device whose grid position cannot be found has no aliases to remove.
            if (!parentGrid.TryGetItemPosition(device, ref row, ref column, ref collectionNumber))
            {
                return aliasNodePaths;
            }

            IConfigByLAC colHelper = parentGrid.GetLacColumnHelper(column);

            // Aliases of the LAC column are matched by path, and the column's own grid is skipped
            // so the device being deleted is not listed as its own alias.
            foreach (IConfigByLAC aliasColHelper in colHelper.GetAliasedItemsAndSelf())
            {
                if (!aliasColHelper.Path.ToString().Equals(parentGrid.Key.ToString()))
                {
                    // The Point is built as (column, row), so x is the column and y the row.
                    IVenueDevice aliasDevice = aliasColHelper.GetDeviceAtPosition(new Point(column, row));
                    if (aliasDevice != null)
                    {
                        // Keyed by parent path; a second device with the same parent path would
                        // make Dictionary.Add throw.
                        aliasNodePaths.Add(aliasDevice.ParentPath, aliasDevice.Key);
                    }
                }
            }
            return aliasNodePaths;
        }

        private IDeviceViewModel GetDeviceViewModel(IVenueElementKey key)
        {
            return _surface.Find(key) as IDeviceViewModel;
        }

        /// <summary>
        /// Check for alias elements, and remove alias duplicates that do not have selected parents
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        private List<IVenueObject> RemoveAliasedDevicesFromList(List<IVenueObject> elements)
        {
            // Works on a copy so the loop over the original list is not disturbed by the removals.
            List<IVenueObject> elementList = elements.ToList();

            foreach (IVenueObject vo in elements.Where(e => e is IDeviceViewModel))
            {
                IDeviceViewModel device = (IDeviceViewModel)vo;
                // A device already dropped as another device's alias is skipped, so one of each
                // aliased pair stays in the list.
                if(!elementList.Contains(device))
                {
                    continue;
                }
                int column = 0, row = 0;
                var griddedCol = device.Model.Parent as IGriddedNodeCollection;
                ICompositable compositeCol = device.Model.Parent as ICompositable;

                if(compositeCol != null && griddedCol != null && griddedCol.TryGetItemPosition(device.Model.Key, ref column, ref row))
                {
                    foreach (IVenueItem aliasItem in Composite.GetAliasedItems(compositeCol).OfType<IVenueItem>().Where(x => x != device.Model.Parent && x is IGriddedNodeCollection))
                    {
                        // If the alias device is also in the selection, remove it from the list
                        IVenueObject aliasDevice = elements.Find(e => e == ((IGriddedNodeCollection)aliasItem).GetItemAtPosition(column, row));
                        if (aliasDevice != null)
                        {
                            elementList.Remove(aliasDevice);
                        }                       
                    }
                }
            }
            return elementList;
        }

        /// <summary>
        /// Find EQ groups affected by the deleted objects and the affected bandpasses
        /// </summary>
        /// <param name="deleteModels"></param>
        /// <param name="affectedGroups"></param>
        /// <returns></returns>
        private List<IBandpass> FindAffectedEQGroupsAndBandpasses(IEnumerable<IVenueObject> deleteModels, List<IGroupingItemModel> affectedGroups)
        {
            List<IBandpass> affectedBandpasses = new List<IBandpass>();

            //Check for device collections or rack deletions
            foreach (IVenueObject viewModel in deleteModels)
            {
                IRackOrSpeakerCollectionViewModel collectionViewModel = viewModel as IRackOrSpeakerCollectionViewModel;
                if (collectionViewModel != null)
                {
                    INodeCollection collection = collectionViewModel.Model;
                    PMRackModel rack = collection as PMRackModel;
                    ICircuitableContainerViewModel circuitableContainerViewModel = viewModel as ICircuitableContainerViewModel;
                    if (circuitableContainerViewModel != null)
                    {
                        List<ICircuitableContainerViewModel> aliases = circuitableContainerViewModel.GetAliasedViewModels();
                        foreach (ICircuitableContainerViewModel nodeCollectionViewModel in aliases)
                        {
                            CircuitableGriddedNodeCollection circuitNodeCollection = nodeCollectionViewModel.Model as CircuitableGriddedNodeCollection;

                            List<IGroupingItemModel> associatedGroups = GroupingToolboxViewModel.FindAllEQRelatedGroupsOfArrayKey(circuitNodeCollection);

                            foreach (IGroupingItemModel groupItemModel in associatedGroups)
                            {
                                // A group is added once, and only when a group EQ map exists for
                                // it; groups without a map are not counted as affected.
                                if (!affectedGroups.Contains(groupItemModel) &&
                                    EQTuningPanelViewModel.GroupEQMapExists(groupItemModel.GuidId))
                                {
                                    affectedBandpasses.AddRange(groupItemModel.Bandpasses);
                                    affectedGroups.Add(groupItemModel);
                                }
                            }
                        }
                    }
                    else if (rack != null)
                    {
                        List<IBandpass> associatedBandpasses = new List<IBandpass>();

                        // Only bandpasses of the rack's circuits that have an associated bandpass
                        // are kept; null associations are filtered out next.
                        rack.GetCircuits().ForEach(o => o.Bandpasses.ForEach(b => associatedBandpasses.Add(b.AssociatedBandpass)));
                        associatedBandpasses = associatedBandpasses.FindAll(o => o != null);

                        //affected bandpasses are the collection bandpasses intersected with bandpasses on selected groups
                        affectedBandpasses.AddRange(ExtractAffectedBandpassesAndGroups(associatedBandpasses, affectedGroups));
                    }
                }
                else
                {
                    //Check for crown or passive device deletions
                    IDeviceViewModel device = viewModel as IDeviceViewModel;

                    // Skips only this object when it is neither a device nor a collection;
                    // the remaining objects are still checked.
                    if (device == null)
                        continue;

                    CircuitableGriddedNodeCollection circuitableCollection = ((IVenueDevice)device.Model).Parent as CircuitableGriddedNodeCollection;
                    if (circuitableCollection != null)
                    {
                        List<IBandpass> associatedBandpasses = circuitableCollection.AllBandpasses;
                        //affected bandpasses are the collection bandpasses intersected with bandpasses on selected groups
                        affectedBandpasses.AddRange(ExtractAffectedBandpassesAndGroups(associatedBandpasses, affectedGroups));
                    }
                }
            }

            // The same bandpass can be found through several groups or aliases, so duplicates are
            // removed.
            return affectedBandpasses.Distinct().ToList();
        }

        private List<IBandpass> ExtractAffectedBandpassesAndGroups(List<IBandpass> bandpasses, List<IGroupingItemModel> affectedGroups)
        {
            List<IGroupingItemModel> bandpassGroups = new List<IGroupingItemModel>();
            List<IBandpass> affectedBandpasses = new List<IBandpass>();

            //find all groups associated with the collection bandpasses
            foreach (IBandpass b in bandpasses)
            {
                //only add affected groups if the group is completely contained during a selective-delete
                bandpassGroups.AddRange(GroupingToolboxViewModel.FindGroupsContainingBandpass(b, false));
            }

            //remove duplicates
            bandpassGroups = bandpassGroups.Distinct().ToList();

            //add groups to affected to groups with eq map if not already in the list
            CheckForAffectedGroup(bandpassGroups, affectedGroups);

            foreach (IGroupingItemModel group in bandpassGroups)
            {
                //affected bandpasses are the intersecting bandpasses between the groups and the collection
                IEnumerable<IBandpass> affected = group.Bandpasses.Intersect(bandpasses);
                affectedBandpasses.AddRange(affected);
            }

            return affectedBandpasses;
        }

        /// <summary>
        /// Check the Group for an EQMap File.  If there is an EQMap file associated with the group, add the group to the affect list</summary>
        /// <param name="groupsToCheck">List of groups to Check in the Tree</param>
        /// <param name="affectedGroups"></param>
        private void CheckForAffectedGroup(IEnumerable<IGroupingItemModel> groupsToCheck, List<IGroupingItemModel> affectedGroups)
        {
            foreach (IGroupingItemModel model in groupsToCheck)
            {
                // Groups are added only once, and only when an EQ map exists for their id.
                if (!affectedGroups.Contains(model) && EQTuningPanelViewModel.GroupEQMapExists(model.GuidId))
                {
                    affectedGroups.Add(model);
                }
            }
        }


        /// <summary>
        ///     Analyzes all speaker arrays in the given collection to 
        ///     determine if they are affiliated with any aliases
        /// </summary>
        /// <param name="viewModels"></param>
        public List<IVenueObject> SelectAliasedElements(IEnumerable<IVenueObject> viewModels)
        {
            List<IVenueObject> temp = new List<IVenueObject>();

            foreach (IVenueObject ivo in viewModels)
            {
                // Speaker Arrays
                PMSpeakerArrayViewModel spVM = ivo as PMSpeakerArrayViewModel;

                // Distributed Fills
                DistributedFillViewModel dfVM = ivo as DistributedFillViewModel;

                if (spVM != null)
                {
                    IEnumerable<PMSpeakerArrayViewModel> speakerArrays = spVM.GetAliasedViewModels().Select(x => x as PMSpeakerArrayViewModel);
                    // A view model that is already in the list is not added again, so an array
                    // selected along with its alias appears only once.
                    temp.AddRange(speakerArrays.Where(x => !temp.Contains(x)));
                }
                else if (dfVM != null)
                {
                    IEnumerable<DistributedFillViewModel> distFills = dfVM.GetAliasedViewModels().Select(x => x as DistributedFillViewModel);
                    temp.AddRange(distFills.Where(x => !temp.Contains(x)));
                }
                else
                {
                    // Objects that are neither speaker arrays nor distributed fills are kept as
                    // they are, without duplicate checks.
                    temp.Add(ivo);
                }
            }

            return temp;
        }
        #endregion

    }
}
