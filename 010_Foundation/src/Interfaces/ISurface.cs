/*
 * Declares a Caliburn.Micro design surface screen. It combines the editing, deletion, ordering,
 * import/export, zoom, selection and clipboard contracts, and handles selection events and
 * mode-changed messages. It adds members for finding objects, drag and drop, z-order, context
 * menus and simple objects. Panning and zoom go through OffsetFromOrigin, OverrideZoom,
 * DefaultMinimumZoom and ViewPort, and FitContentToBoundingBox fits a given rectangle into view.
 */
using PMComponents;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Foundation.Events;
using Caliburn.Micro;
using Foundation.Interfaces.Events.Messages.Base;

namespace Foundation.Interfaces
{
    public interface ISurface : IScreen, IEdit, IDelete, IOrder, ISupportImportExport, IZoomSupport, IHaveSelectedItems, IClipboardCommands,
        IHandle<SelectionEvent>, IHandleModeChanged<IModeChangedMessage>, IHaveCustomMenu, IDisposable
    {
        IGridInfo GridInfo { get; }
        bool IsKioskModeActive { get; }
        /// <summary>
        /// Finds any object by key.
        /// </summary>
        ISurfaceObject Find<K>(K key) where K : IEquatable<K>;
        IEnumerable<Object> GetSelectedLeafItems();
        void FileLoaded();
        IEnumerable<ISurfaceObject> SurfaceObjects { get; }

        /// <summary>
        /// SelectOnly and UnselectOnly each have a single-item overload and a collection overload.
        /// </summary>
        void SelectOnly(IEnumerable<ISelectable> select);
        void SelectOnly(ISelectable select);
        void UnselectOnly(ISelectable unSelect);
        void UnselectOnly(IEnumerable<ISelectable> unSelect);
        void UnselectAll();

        /// <summary>
        /// Drag and drop arrives as three calls that each carry WPF DragEventArgs: enter, over and
        /// drop.
        /// </summary>
        void HandleDragEnter(DragEventArgs e);
        void HandleDragOver(DragEventArgs e);
        void HandleDrop(DragEventArgs e);
        void SendToBackCommand(IVisible visibleObject);
        void BringToFrontCommand(IVisible visibleObject);

        BindableCollection<IMenuItemViewModel> GetContextMenuItems();

        void InitializeZoomDragCanvas(Object zoomDragCanvas);
        Vector OffsetFromOrigin { get; set; }
        void ResetOffsetAndOverrideZoom();
        Rect Bounds { get; set; } // bounding box of surface contents
        double OverrideZoom { get; set; }
        double DefaultMinimumZoom { get; }
        
        Rect ViewPort { get; }

        void AddSimpleObject(IResizableModel model);

        List<IHandleClickOnBlankArea> ClickOnBlankAreaListeners { get; }

        /// <summary>
        /// When minimalZoomToFit is omitted, it defaults to false.
        /// </summary>
        void FitContentToBoundingBox(Rect boundingBox, bool minimalZoomToFit = false);
    }
}
