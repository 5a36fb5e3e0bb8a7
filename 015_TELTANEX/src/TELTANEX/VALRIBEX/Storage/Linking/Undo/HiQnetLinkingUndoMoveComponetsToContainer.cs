/*
 * An undoable move of a set of link objects and link folders, given by key, into one destination
 * folder. Each run resolves the keys through the link and folder managers. The first Execute
 * records every item's current parent folder, with null meaning no parent. Unexecute sends each
 * item back to its recorded parent. Items with no recorded parent are moved out of any folder.
 * Unexecute depends on the map filled by Execute, so Execute must run first.
 */
namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
	public class HiQnetLinkingUndoMoveComponetsToContainer : Foundation.ICommand, Foundation.ILoadContrioServer
	{
		private Foundation.Interfaces.IHiQnetLinkServicePackage _hqLinkServicePackage;
		private Foundation.Interfaces.IVenueElementKey _destinationKey;
		/// <summary>
		/// Maps each moved item's key to the parent folder it had at the first Execute; null means
		/// the item had no parent folder.
		/// </summary>
		private System.Collections.Generic.Dictionary<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IVenueElementKey> _componentKeyToOriginationKeys;
		private System.Collections.Generic.List<Foundation.Interfaces.IVenueElementKey> _linkObjectKeys;
		private System.Collections.Generic.List<Foundation.Interfaces.IVenueElementKey> _linkFolderKeys;
		/// <summary>
		/// Guards the recording step so a redo after an undo keeps the original parents and does
		/// not re-Add existing keys, which Dictionary.Add would reject.
		/// </summary>
		private bool _hasExecuted;

		public HiQnetLinkingUndoMoveComponetsToContainer (System.Collections.Generic.IEnumerable<Foundation.Interfaces.IVenueElementKey> linkObjectKeys, System.Collections.Generic.IEnumerable<Foundation.Interfaces.IVenueElementKey> linkFolderKeys, Foundation.Interfaces.IVenueElementKey destinationKey, Foundation.Interfaces.IHiQnetLinkServicePackage hqLinkServicePackage)
		{
			this._hqLinkServicePackage = hqLinkServicePackage;
			this._destinationKey = destinationKey;
			// The key sequences are copied into lists so later changes to the caller's collections
			// do not affect undo or redo.
			this._linkObjectKeys = System.Linq.Enumerable.ToList<Foundation.Interfaces.IVenueElementKey>(linkObjectKeys);
			this._linkFolderKeys = System.Linq.Enumerable.ToList<Foundation.Interfaces.IVenueElementKey>(linkFolderKeys);
			this._componentKeyToOriginationKeys = new System.Collections.Generic.Dictionary<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IVenueElementKey>();
			this._hasExecuted = false;
		}

		public bool Execute ()
		{
			System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkObject> list = new System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkObject>();
			System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkFolderModel> list2 = new System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkFolderModel>();
			bool result;
			// All keys are resolved before anything moves, so a missing link or folder leaves
			// every item where it was.
			if (!this.FindComponents(ref list, ref list2))
			{
				result = false;
			}
			else
			{
				if (!this._hasExecuted)
				{
					this._hasExecuted = true;
					foreach (Foundation.Interfaces.IHiQnetLinkObject current in list)
					{
						Foundation.Interfaces.IVenueElementKey value = this._hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(current.Key);
						// Keys must be distinct across both lists; a repeated key makes
						// Dictionary.Add throw.
						this._componentKeyToOriginationKeys.Add(current.Key, value);
					}
					foreach (Foundation.Interfaces.IHiQnetLinkFolderModel current2 in list2)
					{
						Foundation.Interfaces.IVenueElementKey value2 = this._hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(current2.Key);
						this._componentKeyToOriginationKeys.Add(current2.Key, value2);
					}
				}
				this.MoveComponentsToFolder(list, list2, this._destinationKey);
				result = true;
			}
			return result;
		}

		public bool Unexecute ()
		{
			System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkObject> list = new System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkObject>();
			System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkFolderModel> list2 = new System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkFolderModel>();
			bool result;
			if (!this.FindComponents(ref list, ref list2))
			{
				result = false;
			}
			else
			{
				// Items whose recorded parent is null are split off here and, through the Except
				// calls below, kept out of the grouping by parent folder.
				System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkObject> list3 = System.Linq.Enumerable.ToList<Foundation.Interfaces.IHiQnetLinkObject>(System.Linq.Enumerable.Where<Foundation.Interfaces.IHiQnetLinkObject>(list,
				(Foundation.Interfaces.IHiQnetLinkObject x) => this._componentKeyToOriginationKeys[x.Key] == null));
				System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkFolderModel> list4 = System.Linq.Enumerable.ToList<Foundation.Interfaces.IHiQnetLinkFolderModel>(System.Linq.Enumerable.Where<Foundation.Interfaces.IHiQnetLinkFolderModel>(list2,
				(Foundation.Interfaces.IHiQnetLinkFolderModel x) => this._componentKeyToOriginationKeys[x.Key] == null));
				list = System.Linq.Enumerable.ToList<Foundation.Interfaces.IHiQnetLinkObject>(System.Linq.Enumerable.Except<Foundation.Interfaces.IHiQnetLinkObject>(list, list3));
				list2 = System.Linq.Enumerable.ToList<Foundation.Interfaces.IHiQnetLinkFolderModel>(System.Linq.Enumerable.Except<Foundation.Interfaces.IHiQnetLinkFolderModel>(list2, list4));
				// Grouping is deferred, but its keys come from the stored map, so moving items
				// before the groups are enumerated does not change them.
				System.Collections.Generic.IEnumerable<System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkObject>> enumerable = System.Linq.Enumerable.GroupBy<Foundation.Interfaces.IHiQnetLinkObject, Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkObject>(list, (Foundation.Interfaces.IHiQnetLinkObject x) => this._componentKeyToOriginationKeys[x.Key], (Foundation.Interfaces.IHiQnetLinkObject y) => y);
				System.Collections.Generic.IEnumerable<System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkFolderModel>> enumerable2 = System.Linq.Enumerable.GroupBy<Foundation.Interfaces.IHiQnetLinkFolderModel, Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkFolderModel>(list2, (Foundation.Interfaces.IHiQnetLinkFolderModel x) => this._componentKeyToOriginationKeys[x.Key], (Foundation.Interfaces.IHiQnetLinkFolderModel y) => y);
				// A null folder key only takes each item out of its current folder, returning it
				// to having no parent.
				this.MoveComponentsToFolder(list3, list4, null);
				System.Collections.Generic.HashSet<Foundation.Interfaces.IVenueElementKey> hashSet = new System.Collections.Generic.HashSet<Foundation.Interfaces.IVenueElementKey>();
				using (System.Collections.Generic.IEnumerator<System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkObject>> enumerator = enumerable.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkObject> objectGroup = enumerator.Current;
						// Each object group is moved together with the folder group of the same
						// parent, if any, in one call. The hash set stops the second loop from
						// handling that parent again.
						if (!hashSet.Contains(objectGroup.Key))
						{
							// SingleOrDefault finds the folder group with the same parent key;
							// with none, an empty list is used so only the objects move.
							System.Collections.Generic.IEnumerable<Foundation.Interfaces.IHiQnetLinkFolderModel> folders = (System.Collections.Generic.IEnumerable<Foundation.Interfaces.IHiQnetLinkFolderModel>)System.Linq.Enumerable.SingleOrDefault<System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkFolderModel>>(enumerable2, (System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkFolderModel> x) => x.Key.Equals(objectGroup.Key)) ?? new System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkFolderModel>();
							this.MoveComponentsToFolder(objectGroup, folders, objectGroup.Key);
							hashSet.Add(objectGroup.Key);
						}
					}
				}
				using (System.Collections.Generic.IEnumerator<System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkFolderModel>> enumerator2 = enumerable2.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkFolderModel> folderGroup = enumerator2.Current;
						// Only parents that held folders but no objects reach this call. Example:
						// objects A and B and folder C came from F1, and folder D came from F2.
						// The first loop moves A, B and C to F1, and this loop skips F1 and moves
						// D to F2.
						if (!hashSet.Contains(folderGroup.Key))
						{
							System.Collections.Generic.IEnumerable<Foundation.Interfaces.IHiQnetLinkObject> objects = (System.Collections.Generic.IEnumerable<Foundation.Interfaces.IHiQnetLinkObject>)System.Linq.Enumerable.SingleOrDefault<System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkObject>>(enumerable, (System.Linq.IGrouping<Foundation.Interfaces.IVenueElementKey, Foundation.Interfaces.IHiQnetLinkObject> x) => x.Key.Equals(folderGroup.Key)) ?? new System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkObject>();
							this.MoveComponentsToFolder(objects, folderGroup, folderGroup.Key);
							hashSet.Add(folderGroup.Key);
						}
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Resolves link objects first, then folders. At the first key that cannot be found, it
		/// logs, stops and returns false, leaving the lists partly filled; both callers then
		/// discard them.
		/// </summary>
		private bool FindComponents (ref System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkObject> linkObjects, ref System.Collections.Generic.List<Foundation.Interfaces.IHiQnetLinkFolderModel> linkFolders)
		{
			bool result;
			using (System.Collections.Generic.IEnumerator<Foundation.Interfaces.IVenueElementKey> enumerator = this._linkObjectKeys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Foundation.Interfaces.IVenueElementKey current = enumerator.Current;
					Foundation.Interfaces.IHiQnetLinkObject iHiQnetLinkObject = this._hqLinkServicePackage.HQLinkManager.FindLink(current);
					if (iHiQnetLinkObject == null)
					{
						Foundation.TelnetLog.Fail("Could not find link object during move execute");
						result = false;
						return result;
					}
					linkObjects.Add(iHiQnetLinkObject);
				}
			}
			using (System.Collections.Generic.IEnumerator<Foundation.Interfaces.IVenueElementKey> enumerator2 = this._linkFolderKeys.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					Foundation.Interfaces.IVenueElementKey current2 = enumerator2.Current;
					Foundation.Interfaces.IHiQnetLinkFolderModel iHiQnetLinkFolderModel = this._hqLinkServicePackage.HQLinkFolderManager.FindLinkFolder(current2);
					if (iHiQnetLinkFolderModel == null)
					{
						Foundation.TelnetLog.Fail("Could not find link folder during move execute");
						result = false;
						return result;
					}
					linkFolders.Add(iHiQnetLinkFolderModel);
				}
			}
			result = true;
			return result;
		}

		private void MoveComponentsToFolder (System.Collections.Generic.IEnumerable<Foundation.Interfaces.IHiQnetLinkObject> linkObjects, System.Collections.Generic.IEnumerable<Foundation.Interfaces.IHiQnetLinkFolderModel> linkFolders, Foundation.Interfaces.IVenueElementKey folderKey)
		{
			foreach (Foundation.Interfaces.IHiQnetLinkObject current in linkObjects)
			{
				// An item is unregistered only if it currently has a parent folder.
				if (this._hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(current.Key) != null)
				{
					this._hqLinkServicePackage.HQLinkFolderManager.UnregisterChildToFolder(current.Key);
				}
				// A null folder key leaves the item without a parent; otherwise it is registered
				// under that folder.
				if (folderKey != null)
				{
					this._hqLinkServicePackage.HQLinkFolderManager.RegisterChildToFolder(current.Key, folderKey);
				}
				// Every item moved raises its own event: links get UniversalLinkChangeType, and
				// folders, handled after all links, get FolderMoved.
				this._hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(current.Key, Foundation.Interfaces.LinkChangeType.UniversalLinkChangeType);
			}
			foreach (Foundation.Interfaces.IHiQnetLinkFolderModel current2 in linkFolders)
			{
				if (this._hqLinkServicePackage.HQLinkFolderManager.FindParentFolder(current2.Key) != null)
				{
					this._hqLinkServicePackage.HQLinkFolderManager.UnregisterChildToFolder(current2.Key);
				}
				if (folderKey != null)
				{
					this._hqLinkServicePackage.HQLinkFolderManager.RegisterChildToFolder(current2.Key, folderKey);
				}
				this._hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkFolderChanged(current2.Key, Foundation.Interfaces.LinkFolderChangeType.FolderMoved);
			}
		}
	}
}
