/*
 * Wraps adding or removing one master-panel gallery item as a reversible command. The isAdd flag
 * picks the direction Execute takes, and Unexecute runs the opposite one. Both directions edit the
 * outer gallery view model's key-to-handle map, its MasterPanelGallery collection and its gallery
 * list, then refresh its add/remove menu items.
 */
using System.Collections.Generic;
using System.Windows;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;

namespace ControlPanels
{
    public class UndoAddRemoveMCPGalleryItem : ICommand
    {
        private IGalleryItemModel _galleryItem;
        private MasterPanelGalleryViewModel _outerClass;
        private bool _isAdd;
        private IGalleryHandle _handle;

        public UndoAddRemoveMCPGalleryItem(MasterPanelGalleryViewModel outerClass, IGalleryHandle handle, IGalleryItemModel galleryItem, bool isAdd)
        {
            this._outerClass = outerClass;
            this._galleryItem = galleryItem;
            this._isAdd = isAdd;
            this._handle = handle;
        }

        public bool Execute()
        {
            // The menu refresh follows every change so the items track the gallery. Both AddItem
            // and RemoveItem return true, which is passed through.
            var result = _isAdd ? AddItem() : RemoveItem();
            _outerClass.UpdateAddorRemoveMenuItems();
            return result;
        }

        public bool Unexecute()
        {
            var result = _isAdd ? RemoveItem() : AddItem();
            _outerClass.UpdateAddorRemoveMenuItems();
            return result;
        }

        private bool AddItem()
        {
            _outerClass._keyToViewModelMap.Add(_galleryItem.Key, _handle);
            _outerClass.MasterPanelGallery.Add(_galleryItem);
            _outerClass.AddGalleryItem(_galleryItem);
            return true; ;
        }

        private bool RemoveItem()
        {
            // Unlike AddItem, removal also closes the panel in the presenter, looked up by the
            // item's Text rather than by its Key.
            _outerClass._keyToViewModelMap.Remove(_galleryItem.Key);
            _outerClass.MasterPanelGallery.Remove(_galleryItem);
            _outerClass._masterPanelPresenter.RemovePanel(_galleryItem.Text);
            _outerClass.RemoveGalleryItem(_galleryItem);
            return true; ;
        }
    }
}
