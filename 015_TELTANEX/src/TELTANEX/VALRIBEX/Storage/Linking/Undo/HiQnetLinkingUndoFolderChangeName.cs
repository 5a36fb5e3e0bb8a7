/*
 * An undoable rename of a link folder: Execute applies the new name and Unexecute restores the old
 * one. Each run looks the folder up again by its key through the folder manager, sets the name and
 * raises a FolderChildRenamed event for that key. Both directions always report success.
 */
namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
	public class HiQnetLinkingUndoFolderChangeName : Foundation.ICommand
	{
		private Foundation.Interfaces.IHiQnetLinkServicePackage _hqLinkServicePackage;
		private Foundation.Interfaces.IVenueElementKey _hqFolderLinkKey;
		private string _oldName;
		private string _newName;

		public HiQnetLinkingUndoFolderChangeName (Foundation.Interfaces.IVenueElementKey linkFolderKey, string oldName, string newName, Foundation.Interfaces.IHiQnetLinkServicePackage hqLinkServicePackage)
		{
			this._hqFolderLinkKey = linkFolderKey;
			this._oldName = oldName;
			this._newName = newName;
			this._hqLinkServicePackage = hqLinkServicePackage;
		}

		public bool Execute ()
		{
			return this.ChangeNameTo(this._newName);
		}

		public bool Unexecute ()
		{
			return this.ChangeNameTo(this._oldName);
		}

		private bool ChangeNameTo (string name)
		{
			// The folder is resolved on every call rather than held, so the command acts on
			// whatever model the manager currently holds for the key.
			Foundation.Interfaces.IHiQnetLinkFolderModel iHiQnetLinkFolderModel = this._hqLinkServicePackage.HQLinkFolderManager.FindLinkFolder(this._hqFolderLinkKey);
			iHiQnetLinkFolderModel.Name = name;
			this._hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkFolderChanged(this._hqFolderLinkKey, Foundation.Interfaces.LinkFolderChangeType.FolderChildRenamed);
			return true;
		}
	}
}
