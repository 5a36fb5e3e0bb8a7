/*
 * Code-behind for the distributed fill area that passes mouse, drag-over and drop events to the
 * DistributedFillViewModel taken from DataContext. When the parent loads, the control canvas is
 * handed to the view model, and later size changes refresh the canvas. Dispose releases the canvas
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PMComponents.ViewModels;
using PMComponents.Interfaces;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for DistributedFillView.xaml
    /// </summary>
    public sealed partial class DistributedFillView : IDisposable, IHaveControlCanvas
    {
        bool _disposed = false;
        public DistributedFillViewModel DFViewModel
        {
            // This is null when DataContext is not a DistributedFillViewModel, and then every
            // handler that uses it throws NullReferenceException.
            get { return this.DataContext as DistributedFillViewModel; }
        }

        public DistributedFillView()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            if(_disposed) { return; }
            // The disposed flag makes a second call a no-op, so the canvas is disposed at most
            // once.
            if (ControlCanvas != null) { ControlCanvas.Dispose(); }
            _disposed = true;
        }

        #region Internal Events

        private void DistributedFill_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DFViewModel.PreviewMouseLeftButtonDown();
        }

        private void DistributedFill_DragOver(object sender, DragEventArgs e)
        {
            DFViewModel.DragOver(this, e);
        }

        private void DistributedFill_Drop(object sender, DragEventArgs e)
        {
            IDataObject idata = e.Data;
            // The drag payload is looked up by the wrapper type's full name, so the drag source
            // must register it under that same key. Otherwise the wrapper is null and null is
            // passed on to DropItems.
            var wrapper = idata.GetData(typeof(DragDropWrapper).ToString()) as DragDropWrapper;
            DFViewModel.DropItems(wrapper, e);
        }

        #endregion

        #region Public Methods

        public void RefreshView()
        {
            // UpdateLayout runs first so the canvas refreshes against the current layout.
            UpdateLayout();
            this.ControlCanvas.Refresh();
        }
        #endregion

        private void _devices_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged || e.WidthChanged)
            {
                ControlCanvas.Refresh();
            }
        }

        private void _parent_Loaded(object sender, RoutedEventArgs e)
        {
            // The canvas is handed over before the size handler runs, so the view model has its
            // controls when it first lays them out.
            DFViewModel.Controls = ControlCanvas;
            DFViewModel.ArrayBorder_SizeChanged(sender, e);
        }
    }
}
