/*
 * Code-behind for a horizontal speaker array. It forwards mouse, drag-over and drop events to the
 * PMSpeakerArrayViewModel found in DataContext. It refreshes ControlCanvas when column sizes
 * change, and re-docks speakers when the dock panel resizes. On the parent's Loaded event the
 * canvas is handed to the view model. Dispose releases the canvas and the contained device view
 * models.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Utilities;
using Utilities.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using VM = PMComponents.ViewModels.PMSpeakerArrayViewModel;

namespace PMComponents.Views.PMSpeakerArray
{
    public partial class HorizontalArray : UserControl, IDisposable, IHaveControlCanvas
    {
        #region Private Fields
        private bool _disposed = false;
        #endregion

        #region Constructors

        public HorizontalArray()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Properties
        private VM ArrayViewModel
        {
            get { return DataContext as VM; }
        }
        #endregion

        #region UIComponents Event Handlers

        private void SpeakerArray_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            ArrayViewModel.PreviewMouseLeftButtonDown();
        }

        private void SpeakerArray_Drop( object sender, DragEventArgs e )
        {
            var dataObject = e.Data;

            // The payload is looked up using the DragDropWrapper type's full name as the format
            // key; data in any other format reaches DropItems as null.
            var dragDropWrapper =
                dataObject.GetData( typeof ( DragDropWrapper ).ToString() ) as DragDropWrapper;

            ArrayViewModel.DropItems( dragDropWrapper, e);
        }

        #endregion

        #region Public Methods
        public void RefreshView()
        {
            ControlCanvas.Refresh();
        }

        /// <summary>
        /// Matches the QueuedDelegateInvoker callback shape and ignores data. Because it runs
        /// later, it refreshes only if the DataContext is still a VM with a non-null Model and the
        /// canvas still exists.
        /// </summary>
        public void QueuedControlCanvasRefresh(object data)
        {
            VM context = DataContext as VM;
            if ((context != null) && (((VenueItemViewModel<INodeCollection>)context).Model != null) && (ControlCanvas != null))
            {
                ControlCanvas.Refresh();
            }
        }        

        /// <summary>
        /// The _disposed flag turns every call after the first into a no-op.
        /// </summary>
        public void Dispose()
        {
            if ( _disposed )
            {
                return;
            }

            if ( ControlCanvas != null )
            {
                ControlCanvas.Dispose();
            }

            // Each non-null contained device view model is cast to IDisposable and disposed.
            foreach (IVenueObject vm in ArrayViewModel.ContainedDeviceVMs)
            {
                if (vm != null)
                    ((IDisposable)vm).Dispose();
            }

            _disposed = true;
        }

        #endregion

        #region private methods

        private void SpeakerArray_DragOver( object sender, DragEventArgs e )
        {
            this.ArrayViewModel.SpeakerArrayDragOver(this, e);
        }

        private void ColumnSizeChanged( object sender, SizeChangedEventArgs e )
        {
            // We don't need this information, but it still resizes the DockPanel and the polylines don't get refreshed right away.  
            // spinning it off of our resized event is much quicker.
            if (e.HeightChanged || e.WidthChanged)
            {
                if (Foundation.ApplicationState.IsPerformanceManager)
                {
                    // In PM we want to avoid recursion where the device is being dragged out into the array,
                    // and we are adjusting the lines, needlessly calling Refresh over and over.
                    QueuedDelegateInvoker.Instance.QueueDelegate(QueuedControlCanvasRefresh, this, null);
                }
                else
                {
                    ControlCanvas.Refresh();
                }
            }
        }

        /// <summary>
        /// With more than one child, and an orientation other than Right, every child is docked
        /// Right, so the first child sits at the right edge and later ones line up to its left.
        /// With orientation Right the docking is left unchanged.
        /// </summary>
        private void SpeakerDockPanel_OnSizeChanged( object sender, SizeChangedEventArgs e )
        {
            var dockPanel = sender as DockPanel;
            if ( dockPanel == null )
            {
                return;
            }

            if ( dockPanel.Children.Count > 1 &&
                 ArrayViewModel.ArrayHouseOrientation != HouseOrientation.Right )
            {
                foreach ( UIElement child in dockPanel.Children )
                {
                    DockPanel.SetDock( child, System.Windows.Controls.Dock.Right );
                }
            }
        }

        /// <summary>
        /// The view model receives the canvas before ArrayBorder_SizeChanged runs, so that call can
        /// already use it.
        /// </summary>
        private void _parent_Loaded( object sender, RoutedEventArgs e )
        {
            ArrayViewModel.Controls = ControlCanvas;
            ArrayViewModel.ArrayBorder_SizeChanged( sender, e );
        }
        #endregion
    }
}
