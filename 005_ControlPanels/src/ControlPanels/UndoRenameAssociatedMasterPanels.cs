/*
 * Renames a master panel's gallery item as an undoable command. It changes the handle's
 * GalleryLabel and tells the gallery view model to rename the item.
 */
using Foundation;
using System.Windows;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;

namespace ControlPanels
{
    public class UndoRenameAssociatedMasterPanels : ICommand
    {
        private string _oldPanelName;
        private string _newPanelName;
        private IGalleryItemModel _galleryItemModel;
        private MasterPanelGalleryViewModel _outerClass;

        public UndoRenameAssociatedMasterPanels(MasterPanelGalleryViewModel outerClass, string newPanelName, IGalleryItemModel galleryItemModel)
        {
            this._outerClass = outerClass;
            this._newPanelName = newPanelName;
            this._galleryItemModel = galleryItemModel;
        }

        public bool Execute()
        {
            // The old label is read here rather than in the constructor. Unexecute reuses it, so
            // it relies on an earlier Execute.
            _oldPanelName = _galleryItemModel.GalleryHandle.GalleryLabel;
            _galleryItemModel.GalleryHandle.GalleryLabel = _newPanelName;
            _outerClass.RenameGalleryItem(_oldPanelName, _newPanelName, _galleryItemModel);
            return true;
        }

        public bool Unexecute()
        {
            _galleryItemModel.GalleryHandle.GalleryLabel = _oldPanelName;
            _outerClass.RenameGalleryItem(_newPanelName, _oldPanelName, _galleryItemModel);
            return true;
        }
    }
}
