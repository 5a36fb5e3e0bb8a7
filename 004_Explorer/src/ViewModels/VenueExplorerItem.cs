/*
 * Abstract base for explorer items that wrap a keyed, nameable venue model; the item's key and
 * display name come straight from the model. Icons are brushes cached by image key in a static
 * dictionary. Subclasses supply the GDI image for a key through GDIImageHook, and
 * SetIconBrushFromTreeViewImage converts it to a brush only on a cache miss.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Utilities;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Foundation;
using System.Windows.Threading;
using Drawing = System.Drawing;
using System.Windows.Controls;
using Foundation.Interfaces;
using System.Windows.Resources;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;


namespace Explorer.ViewModels
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Similar classes")]
    public abstract class VenueExplorerItem<T, IMAGEKEY> : ExplorerItemViewModel<IVenueElementKey, T>, IVenueExplorerItem
                    where T: IHaveKey<IVenueElementKey>, INameable
    {
        #region Type Specific Interesting Icon Management Crap

        /// <summary>
        /// Static fields are per closed generic type, so each T and IMAGEKEY pairing has its own
        /// cache shared by all its items.
        /// </summary>
        protected static Dictionary<IMAGEKEY, Brush> _iconBrushes = new Dictionary<IMAGEKEY, Brush>();
        protected Brush _iconBrush = null;

        protected void SetIconBrushFromTreeViewImage(IMAGEKEY treeViewImage)
        {
            if (_iconBrushes.ContainsKey(treeViewImage))
                _iconBrush = _iconBrushes[treeViewImage];
            else
            {
                // On a miss the subclass hook supplies the image; if it returns null, _iconBrush
                // is left as it was and nothing is cached, so the next call asks the hook again.
                Drawing.Image image = GDIImageHook(treeViewImage);

                if (image != null)
                {
                    ImageSource imageSource = ImageHelpers.ImageSourceFromGdiImage(image);

                    _iconBrush = new ImageBrush(imageSource);
                    _iconBrushes[treeViewImage] = _iconBrush;
                }
            }
        }

        protected abstract Drawing.Image GDIImageHook(IMAGEKEY treeViewImage);
        #endregion Type Specific Interesting Icon Management Crap

        #region Non-Virtual Item Requisites

        public VenueExplorerItem(T model, IVenueExplorerItem parent)
            : base(model, parent)
        {
            // Do nothing.
        }


        protected override IVenueElementKey CreateUniqueId()
        {
            return _model.Key;
        }


        public override string DisplayName
        {
            get { return _model.Name; }
            set
            {
                // When editing is not allowed the new name is dropped without notification.
                if (CanEditName)
                {
                    _model.Name = value;
                    NotifyOfPropertyChange(() => DisplayName);
                }
            }
        }

        #endregion Non-Virtual Item Requisites

        public override string ToString()
        {
            // Shows the key followed by the name, joined by a colon and a space.
            return String.Format(@"{0}: {1}", _id, DisplayName);
        }
    }
}
