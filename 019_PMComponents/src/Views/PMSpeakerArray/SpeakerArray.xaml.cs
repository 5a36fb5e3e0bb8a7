/*
 * Code-behind for a speaker array view whose DataContext is expected to be a
 * PMSpeakerArrayViewModel. Mouse, drag-over, drop and load events are forwarded to that view
 * model, while the view itself refreshes ControlCanvas. On load the canvas is handed to the view
 * model as its Controls, and Dispose also disposes each contained device view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PMComponents.Interfaces;
using Foundation.Interfaces;
using PMComponents.ViewModels;
using Storage;

namespace PMComponents.Views.PMSpeakerArray
{
    /// <summary>
    /// Interaction logic for VerticalArray.xaml
    /// </summary>
    public partial class VerticalArray : UserControl, IDisposable, IHaveControlCanvas
    {
        private bool _disposed;
        /// <summary>
        /// Re-read from DataContext on every access; it is null when the DataContext is of any
        /// other type.
        /// </summary>
        private PMSpeakerArrayViewModel ArrayViewModel
        {
            get { return DataContext as PMSpeakerArrayViewModel; }
        }

        public VerticalArray()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            // Returns early on repeated calls, so the canvas and the device view models are
            // disposed at most once.
            if (_disposed)
                return;

            if (ControlCanvas != null)
                ControlCanvas.Dispose();

            foreach (IVenueObject dvm in ArrayViewModel.ContainedDeviceVMs)
            {
                if (dvm != null)
                    dvm.Dispose();
            }

            _disposed = true;
        }

        private void SpeakerArray_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ArrayViewModel.PreviewMouseLeftButtonDown();
        }

        private void SpeakerArray_Drop(object sender, DragEventArgs e)
        {
            var data = e.Data;
            // Looks up the payload under the wrapper type's full name. The as-cast yields null
            // when the data is absent or of another type, and that null is passed on to the view
            // model.
            var dragDropWrapper = data.GetData(typeof(DragDropWrapper).ToString()) as DragDropWrapper;
            ArrayViewModel.DropItems(dragDropWrapper, e);
        }

        public void RefreshView()
        {
            ControlCanvas.Refresh();
        }

        public void QueuedControlCanvasRefresh(object data)
        {
            var arrayViewModel = DataContext as PMSpeakerArrayViewModel;
            // Unlike RefreshView, this skips the refresh when the view model, its model or the
            // canvas is missing.
            if(arrayViewModel != null && arrayViewModel.Model != null && ControlCanvas != null)
                ControlCanvas.Refresh();
        }

        private void SpeakerArray_DragOver(object sender, DragEventArgs e)
        {
            ArrayViewModel.SpeakerArrayDragOver(this, e);
        }

        private void ColumnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(e.HeightChanged || e.WidthChanged)
                ControlCanvas.Refresh();
        }

        private void _parent_Loaded(object sender, RoutedEventArgs e)
        {
            // The canvas is given to the view model before the size handler runs.
            ArrayViewModel.Controls = ControlCanvas;
            ArrayViewModel.ArrayBorder_SizeChanged(sender, e);
        }
    }
}
