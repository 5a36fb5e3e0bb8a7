using System;
using System.Windows;
using System.Windows.Controls;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Factories;
using TELTANEX.VALRIBEX.Storage;
using PMComponents;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using PMComponents.Views;
using Utilities;
using Venue.ViewModels;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace Venue.Views
{
    /// <summary>
    /// Interaction logic for FixedRackView.xaml.
    /// </summary>
    public partial class PMVRackView : IDisposable
    {
        #region Enums

        /// <summary>
        /// Enumerated types for use by GetElementFromGrid
        /// </summary>
        public enum RackColumnType
        {
            LeftBorder,
            Space,
            RightBorder,
            DeviceAddress,
            DeviceName
        }

        #endregion

        #region Constants

        /// <summary>
        /// Grid rows are one higher than space indices, so space 0 sits in grid row 1.
        /// </summary>
        public const int GridOffset = 1;

        #endregion

        #region Private Members

        // track disposal
        private bool _disposed;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PMVRackView()
        {
            InitializeComponent();
            // The Loaded handler is attached in code so that Dispose can detach it.
            Loaded += PMVRackView_Loaded;
        }

        /// <summary>
        /// Handles the <see cref="PMVRackView"/> element's Loaded event to assign the
        /// appropriate properties of the circuit container.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PMVRackView_Loaded(object sender, RoutedEventArgs e)
        {
            var racker = DataContext as IRackOrSpeakerCollectionViewModel;
            if (racker == null)
            {
                return;
            }

            ccv.ParentModel = racker.Model;
            ccv.ParentView = this;
            ccv.Refresh();

            racker.UpdateCircuiting();
        }

        #endregion Constructor

        #region Device Setup

        /// <summary>
        /// Handles the drag over event to disallow a drop on this object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VrackDragOver(object sender, DragEventArgs e)
        {
            // This rack accepts no drops of any kind.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the wiring modes drop down opening and closing; no adjustment is made.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _wiringModes_DropDownOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gets the number of spaces under view.
        /// </summary>
        protected int NumViewSpaces
        {
            get
            {
                return RackGrid.RowDefinitions.Count;
            }
        }

        /// <summary>
        /// Returns the visual element that matches the given grid coordinates.
        /// </summary>
        /// <param name="gridRow">The row of the grid to match</param>
        /// <param name="columnType">The column of the grid to match</param>
        /// <returns>The visual element and null if it does not exist</returns>
        /// <remarks>
        /// Mostly used by RackElementView sub-classes to acquire their related controls
        /// </remarks>
        public UIElement GetElementFromGrid(int gridRow, RackColumnType columnType)
        {
            foreach (UIElement element in RackGrid.Children)
            {
                // This is a linear scan over all grid children. Columns match the RackColumnType
                // order, so Space is column 1. When several children share a cell, the first one
                // found wins.
                if ((Grid.GetRow(element) == gridRow) && (Grid.GetColumn(element) == (int)columnType))
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the PMVDeivceView within a specified space index.
        /// </summary>
        /// <param name="spaceIndex">The associated space index</param>
        /// <returns>IPMVenueDeviceView and null if invalid space.</returns>
        public IDeviceView GetVenueDeviceFromSpace(int spaceIndex)
        {
            // For example, space index 2 is looked up in grid row 3. Anything other than a Border,
            // or a border whose child is not a device view, gives null.
            var border = GetElementFromGrid(spaceIndex + GridOffset, RackColumnType.Space) as Border;
            if (border == null)
            {
                return null;
            }

            var view = border.Child as IDeviceView;

            return view;
        }

        /// <summary>
        /// Dispose method to clear references held by this view.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            if (ccv != null)
            {
                // The parent links are cleared before disposing, and the field is set to null, so
                // a second call or a late Loaded event cannot reach the disposed container.
                ccv.ParentModel = null;
                ccv.ParentView = null;
                ccv.Dispose();
                ccv = null;
            }

            Loaded -= PMVRackView_Loaded;

            _disposed = true;
        }

        #endregion Device Setup
    }
}
