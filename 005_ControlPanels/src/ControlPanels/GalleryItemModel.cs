/*
 * Wraps a gallery handle as one gallery entry whose label lives in a UnitSync that starts from the
 * handle's label and, when the handle has a label sync, is linked to it in both directions. Every
 * value change re-raises Text, and IsValidLabel serves as the sync's guard for proposed labels.
 * Dispose undoes the link made in the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// One gallery entry: its image, its label (kept in step with the panel's label and checked
    /// by the gallery before a rename), its key and the actions its menu offers.
    /// </summary>
    public class GalleryItemModel : PropertyChangedBase, IGalleryItemModel
    {
        private readonly IStringValidation _validation;
        private readonly UnitSync<string> _textSync;

        public GalleryItemModel(ImageSource image, IGalleryHandle handle, string key, IStringValidation validation)
        {
            Image = image;
            GalleryHandle = handle;
            Key = key;
            _validation = validation;
            GalleryMenuItems = new List<GalleryAction>();

            // Tag is this item, so the sync's callbacks receive it; the ValueChanged handler
            // ignores its arguments and only re-raises Text, which reads the sync's current value.
            _textSync = new UnitSync<string>(new SyncSettings<string>
            {
                InitialValue = handle.GalleryLabel,
                ValueChanged = (oldValue, newValue, tag) => NotifyOfPropertyChange(() => Text),
                GuardCondition = IsValidLabel,
                Tag = this
            });
            // Without a label sync on the handle, the label stays the one copied here.
            if (handle.GalleryLabelSync != null)
                _textSync.ListenAndBroadcastTo(handle.GalleryLabelSync);
        }

        public ImageSource Image { get; private set; }
        public IListeningUnitSync<string> TextSync { get { return _textSync; } }
        public string Text { get { return _textSync.Value; } }
        public string Key { get; private set; }
        public List<GalleryAction> GalleryMenuItems { get; private set; }
        public IGalleryHandle GalleryHandle { get; private set; }

        /// <summary>
        /// The item keeps the style the gallery gives it.
        /// </summary>
        public virtual void SetStyle(ref Style style)
        {
        }

        public void Dispose()
        {
            // Mirrors the constructor's check, so only a sync linked there is unlinked.
            if (GalleryHandle.GalleryLabelSync != null)
            {
                _textSync.StopListeningTo(GalleryHandle.GalleryLabelSync);
                _textSync.StopBroadcastingTo(GalleryHandle.GalleryLabelSync);
            }
        }

        private bool IsValidLabel(string newLabel, object tag, out bool isGlobal)
        {
            // This guard never reports a global change.
            isGlobal = false;
            // A null validation accepts every label; otherwise only a Valid status from comparing
            // the current Text with the proposed label lets it through.
            return _validation == null || _validation.Validate(Text, newLabel) == StringValidationStatus.Valid;
        }
    }
}
