using System;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// IGalleryHandle is an Interface that was created with the sole purpose of seperating how 
    /// the UI Components communicate with the ApplicationLayer.  This interface is more UI savy with
    /// its naming scheme and allows us to decouple the Gallery Models (ie BuildRecallGalleryModel,
    /// ActivationModeGalleryModel) with the ApplicationLayer, such as the the Application Deciding
    /// how to Launch the UI components of the Application and how we handle communications.
    /// </summary>
    public interface IGalleryHandle : INeedInitialize, IDisposable
    {
        /// <summary>
        /// GalleryLabelSync gives listeners change tracking on top of the plain GalleryLabel
        /// string.
        /// </summary>
        IListeningUnitSync<string> GalleryLabelSync { get; }
        string GalleryLabel { get; set; }
        /// <summary>
        /// Opens the UI for this gallery; how it is shown is left to the application layer.
        /// </summary>
        void Launch();
        /// <summary>
        /// Identifies the form that the gallery launches.
        /// </summary>
        Utilities.FormId FormID { get; }
        /// <summary>
        /// UndoableDispose is a queue that disposes the handle without disposing its underlying gallery owner.
        /// </summary>
        void UndoableDispose();
    }
}
