/*
 * Disposable gallery entry providing a WPF image, text with a listening sync, a key, menu actions
 * and its gallery handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace Foundation.Interfaces
{
    public interface IGalleryItemModel : IDisposable
    {
        ImageSource Image { get; }
        IListeningUnitSync<string> TextSync { get; }
        string Text { get; }
        string Key { get; }
        List<GalleryAction> GalleryMenuItems { get; }
        IGalleryHandle GalleryHandle { get; }
        /// <summary>
        /// The style is passed by ref, so an implementation can replace the caller's Style
        /// instance.
        /// </summary>
        void SetStyle(ref Style style);
    }
}
