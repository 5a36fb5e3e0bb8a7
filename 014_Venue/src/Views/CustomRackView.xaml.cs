using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using PMComponents.Views;
using Point = System.Windows.Point;
using Utilities;
using Venue.ViewModels;

namespace Venue.Views
{
    /// <summary>
    /// Interaction logic for CustomRackView.xaml
    /// </summary>
    public partial class CustomRackView : IDisposable
    {
        #region Private Members

        private Point _clickPoint;
        private bool _disposed;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Gets and sets the RackViewModel
        /// </summary>
        public CustomRackViewModel RackViewModel { get { return DataContext as CustomRackViewModel; } }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomRackView()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// Handles the <see cref="CustomRackView"/> element's Loaded event to assign the
        /// appropriate properties of the circuit container.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomRackView_Loaded(object sender, RoutedEventArgs e)
        {
            var racker = DataContext as IRackOrSpeakerCollectionViewModel;
            if (racker == null)
            {
                return;
            }

            // The circuit container needs the rack model and this view before its first Refresh
            // can draw anything. If the DataContext is not a rack view model, loading leaves the
            // container unset.
            ControlCanvas.ParentModel = racker.Model;
            ControlCanvas.ParentView = this;
            ControlCanvas.Refresh();

            // Circuiting is updated only after the canvas has its parent, so connections are drawn
            // against the loaded layout.
            racker.UpdateCircuiting();
            RackViewModel.OnRackLoaded(sender, e);
        }

        #endregion Event Handling

        #region Dispose

        /// <summary>
        /// Dispose method to clear references held by this view.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // The disposed flag makes repeated calls do nothing. The canvas is disposed only once.
            if (this.ControlCanvas != null)
            {
                ControlCanvas.Dispose();
            }

            _disposed = true;
        }

        #endregion Dsipose

        #region Device Setup

        /// <summary>
        /// A custom rack can add a space.
        /// </summary>
        public bool CanAddSpace
        {
            get
            {
                try
                {
                    // A custom rack never allows adding a space.
                    return false;
                }
                catch (Exception ex)
                {
                    EventLog.TeltaNexLog.Log(0, EventLog.logType.error, EventLog.logCategory.platform, EventLog.logPriority.high,
                        DateTime.Now, "CanAddSpace", ex.ToString());
                    return false;
                }

            }
        }

        /// <summary>
        /// A custom rack cannot remove a space.
        /// </summary>
        public bool CanRemoveSpace
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Sets up the view prior to display.
        /// </summary>
        public void Update()
        {
            this.UpdateLayout();
            this.ControlCanvas.Refresh();
        }

        /// <summary>
        /// Initiates the process for a space being dragged out.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VenueRack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _clickPoint = e.GetPosition(RackGrid);
            // The returned index is not used. Only the click point is kept for later handlers.
            RackViewModel.SpaceIndexFromPoint(_clickPoint);
        }

        /// <summary>
        /// Launches a context menu on right click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VenueRack_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _clickPoint = e.GetPosition(RackGrid);
        }

        /// <summary>
        /// Handles dropping onto the rack.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VenueRack_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Supports custom drag over.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VenueRack_DragOver(object sender, DragEventArgs e)
        {
            // Default to Copy.
            e.Effects = DragDropEffects.Copy;

            string text;
            var data = e.Data.GetData(typeof(DeviceToolboxItem));
            // The wrapper is looked up by the type's full name string, not by the type itself, so
            // it must have been stored under that key.
            var dragWrapper = e.Data.GetData(typeof(DragDropWrapper).ToString()) as DragDropWrapper;

            // If we are just moving a space then we can Move it.
            // to move an item this drag/drop operation was implemented in pm's base classes.
            if (dragWrapper != null)
            {
                foreach (var dragDropItem in dragWrapper.Items)
                {
                    // When the drag started from this rack, the items are being rearranged, so the
                    // effect becomes Move instead of Copy.
                    if (Equals(dragDropItem.SourceElement, this))
                    {
                        e.Effects = DragDropEffects.Move;
                        break;
                    }
                }
            }
            // If we aren't moving a space and no discovered device is dragged, a Crown amplifier
            // may only be dropped while the rack holds no amplifier channel yet.
            else if (!Utilities.TeltaNexCommon.DoesIObjectDataImplementInterface(e.Data, "Foundation.Interfaces.IDiscoveredDeviceModel", "VenueExp", out text))
            {
                // A toolbox amplifier is accepted only while the rack has no amplifier power
                // channel, so at most one amplifier can be added this way. The brand check ignores
                // case by upper-casing the brand.
                if (RackViewModel.Rack.AllNodes.FirstOrDefault(item => item.Category == DeviceCategory.AmplifierPowerChannel) == null &&
                    data != null)
                {
                    var toolboxItem = (DeviceToolboxItem) data;
                    if (toolboxItem.ProductInfo.Brand.ToUpper() == "CROWN" &&
                        toolboxItem.ProductInfo.Category == DeviceCategory.Amplifier)
                    {
                        e.Handled = true;
                        // The effect stays Copy here, which allows the drop.
                        return;
                    }
                }

                // Disallow drag and drop.
                e.Effects = DragDropEffects.None;
            }

            // Marked handled in every case so parent elements do not override the chosen effect.
            e.Handled = true;
        }

        /// <summary>
        /// Handles all drag/drop logic.
        /// </summary>
        /// <param name="wrapper"></param>
        /// <param name="e"></param>
        private void DropItems(DragDropWrapper wrapper, DragEventArgs e)
        {
        }

        /// <summary>
        /// Enables/Disables the control.
        /// </summary>
        /// <param name="enable">Bool used to specify enable or disable.</param>
        public void EnableElement(bool enable)
        {
            this.IsEnabled = enable;
        }

        /// <summary>
        /// Event method to handle changes to the RackGrid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _rackGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged || e.WidthChanged)
            {
                if (ApplicationState.IsPerformanceManager)
                {
                    // In Performance Manager, refreshes are queued, so a run of size changes does
                    // not redraw the canvas on every change.
                    QueuedDelegateInvoker.Instance.QueueDelegate(QueuedControlCanvasRefresh, this, null);
                }
                else
                {
                    ControlCanvas.Refresh();
                }
            }
        }

        /// <summary>
        /// Refreshes the control canvas
        /// </summary>
        public void QueuedControlCanvasRefresh(object data)
        {
            // The queued call may run after the DataContext, the rack or the canvas has gone, so
            // each of them is checked before refreshing.
            var dataContext = (DataContext as CustomRackViewModel);
            if (dataContext == null)
            {
                return;
            }

            var rackVm = dataContext;
            if (rackVm.Rack == null)
            {
                return;
            }

            if (ControlCanvas == null)
            {
                return;
            }

            ControlCanvas.Refresh();
        }

        #endregion Device Setup
    }
}
