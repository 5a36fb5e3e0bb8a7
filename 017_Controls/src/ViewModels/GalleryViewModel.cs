/*
 * Keeps a gallery of item models, pairing each with a string sync seeded from the item's gallery
 * label, and raises added, removed and renamed events for subscribers. The dictionary is both the
 * membership set and the owner of each sync: adding creates and stores one, and removing detaches
 * and discards it. A label change reported by a sync flows through FirePanelNameChangedEvent into
 * RenameGalleryItem, which raises the rename event. Derived classes also get helpers to grant the
 * current user panel rights and to have the designer factory release a designer when the grim
 * reaper calls back for a handle.
 */
using Foundation;
using Foundation.Interfaces;
using System.Collections.Generic;
using Caliburn.Micro;
using Utilities;

namespace Controls.ViewModels
{
    public class GalleryViewModel : PropertyChangedBase
    {
        #region Private Members

        /// <summary>
        /// Keyed by item model with one sync per model; the presence of a key is what marks a model
        /// as already in the gallery.
        /// </summary>
        private readonly Dictionary<IGalleryItemModel, UnitSync<string>> _textSyncs = new Dictionary<IGalleryItemModel, UnitSync<string>>();
        #endregion

        protected readonly IPanelDesignerFactory _panelDesignerFactory;
        private readonly IGrimReaper _grimReaper;

        protected ICreateLinkToPanel _createLinkToPanelInstance;

        #region Events

        public event GalleryItemAddedDelegate GalleryItemAdded;
        public event GalleryItemRemovedDelegate GalleryItemRemoved;
        public event GalleryItemRenamedDelegate GalleryItemRenamed;

        #endregion

        public GalleryViewModel(IPanelDesignerFactory panelDesignerFactory,
            IGrimReaper grimReaper,
            ICreateLinkToPanel createLinkToPanel)
        {
            _panelDesignerFactory = panelDesignerFactory;
            _grimReaper = grimReaper;
            _createLinkToPanelInstance = createLinkToPanel;
        }

        public virtual void AddGalleryItem(IGalleryItemModel galleryItemModel)
        {
            // Only add this if it is not already in the gallery.
            if (!_textSyncs.ContainsKey(galleryItemModel))
            {

                // The model is stored as the Tag so that the ValueChanged callback can tell which
                // item was renamed.
                UnitSync<string> textSync = new
                    UnitSync<string>(new SyncSettings<string>
                    {
                        InitialValue = galleryItemModel.GalleryHandle.GalleryLabel,
                        ValueChanged = FirePanelNameChangedEvent,
                        Tag = galleryItemModel
                    });

                _textSyncs.Add(galleryItemModel, textSync);
                
                // Broadcast the change to the subscribers.
                if (GalleryItemAdded != null)
                {
                    GalleryItemAdded(galleryItemModel);

                    // Connect up the sync to the model's sync
                    if (galleryItemModel.GalleryHandle.GalleryLabelSync != null)
                    {
                        textSync.ListenTo(galleryItemModel.GalleryHandle.GalleryLabelSync);
                    }
                }
            }
        }

        /// <summary>
        /// Grants both access and modify rights, keyed by the handle's FormID as a string; with no
        /// current session nothing is granted.
        /// </summary>
        protected static void GrantAccessPermissionsToCurrentUser(IGalleryHandle handle)
        {
            ISession accessProvider = AccessControlProvider.Manager.CurrentSessionAccessor;
            if (accessProvider != null)
            {
                accessProvider.CurrentUser.CustomPanel.SetCustomPanelAccess(handle.FormID.ToString(), true);
                accessProvider.CurrentUser.CustomPanel.SetCustomPanelModify(handle.FormID.ToString(), true);
            }
        }

        /// <summary>
        /// Callback handed to the grim reaper; a handle that is not an IGalleryHandle reaches
        /// Release as null.
        /// </summary>
        protected void ReapDoomedDesigner(object handle)
        {
            _panelDesignerFactory.Release(handle as IGalleryHandle);
        }

        protected void SubscribeToGrimReaper(IGalleryHandle handle)
        {
            // Registers ReapDoomedDesigner as this handle's callback, so the designer factory
            // releases the handle's designer when the reaper invokes it.
            _grimReaper.SubscribeForFuneralInvitation(handle, ReapDoomedDesigner);
        }

        /// <summary>
        /// Unknown models are ignored, because TryGetValue leaves oldSync null and nothing is
        /// raised.
        /// </summary>
        public virtual void RemoveGalleryItem(IGalleryItemModel galleryItemModel)
        {
            UnitSync<string> oldSync = null;
            _textSyncs.TryGetValue(galleryItemModel, out oldSync);

            if (oldSync != null)
            {
                // Send the event before removing the sync - we want the receiver to be able to deal
                // with the sync.
                if (GalleryItemRemoved != null)
                {
                    GalleryItemRemoved(galleryItemModel);

                    // Disconnect the sync
                    if (galleryItemModel.GalleryHandle.GalleryLabelSync != null)
                    {
                        oldSync.StopListeningTo(galleryItemModel.GalleryHandle.GalleryLabelSync);
                    }
                }

                // The entry is dropped whether or not anyone subscribed, so the same model can be
                // added again later.
                _textSyncs.Remove(galleryItemModel);
            }
        }

        public virtual void RenameGalleryItem(string oldPanelName, string newPanelName, IGalleryItemModel galleryItemModel)
        {
            // Broadcast the change to the subscribers.
            if (GalleryItemRenamed != null)
                GalleryItemRenamed(oldPanelName, newPanelName, galleryItemModel);
        }

        /// <summary>
        /// Matches the sync's ValueChanged signature; the tag is the model stored in
        /// AddGalleryItem, turned back into a model for the rename event.
        /// </summary>
        private void FirePanelNameChangedEvent(string oldValue, string newValue, object tag)
        {
            RenameGalleryItem(oldValue, newValue, tag as IGalleryItemModel);
        }
    }
}
