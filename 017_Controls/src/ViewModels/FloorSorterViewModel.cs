/*
 * Runs a dialog for reordering a building's floors. The constructor seeds a generic sorter with
 * the non-historical floor order and names each key through the venue model. OK clears the cancel
 * flag before closing, so TryClose hands an UndoSortFloors command with the sorter's final order
 * to the Caretaker. Cancel, or any close that skips OK, leaves the flag set and records nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Controls.ViewModels
{
    public class FloorSorterViewModel : Screen
    {
        #region GenericSortingViewModel Exposure

        IGenericSortingViewModel<IVenueElementKey> _genericSortingViewModel;
        public IGenericSortingViewModel<IVenueElementKey> Sorter
        {
            get { return _genericSortingViewModel; }
            private set
            {
                _genericSortingViewModel = value;
            }
        }
        #endregion
        
        #region Temp Undo Action
        /// <summary>
        /// Undo command that snapshots the building's historical floor order when it is
        /// constructed, before Execute runs, so Unexecute can put that order back.
        /// </summary>
        private class UndoSortFloors : ICommand
        {
            IVenueModel _venueModel;
            IVenueElementKey _buildingKey;
            List<IVenueElementKey> _oldSorting; 
            List<IVenueElementKey> _newSorting;

            public UndoSortFloors(IVenueModel venueModel, IVenueElementKey buildingKey, List<IVenueElementKey> newSorting)
            {
                _venueModel = venueModel;
                _buildingKey = buildingKey;
                _newSorting = newSorting;

                // Take snapshot of current order for now
                _oldSorting = Building.GetHistoricalFloorOrder().ToList();
            }

            /// <summary>
            /// Finds the building by key again on every use instead of holding the model, and
            /// asserts when the key no longer resolves.
            /// </summary>
            IBuildingModel Building
            {
                get
                {
                    var building = _venueModel.Find(_buildingKey) as IBuildingModel;
                    TelnetLog.Assert(building != null, "Building could not be found for floor sorting");
                    return building;
                }
            }

            public bool Execute()
            {
                Building.SetFloorOrder(_newSorting);
                return true;
            }

            public bool Unexecute()
            {
                Building.SetFloorOrder(_oldSorting);
                return true;
            }
        }

        #endregion

        IBuildingModel _buildingModel;
        IVenueModel _venueModel;
        bool _cancelled;

        public FloorSorterViewModel(IBuildingModel buildingModel, IVenueModel venueModel)
        {
            // Starts as cancelled so a close that does not come through OK records no change.
            _cancelled = true;
            _buildingModel = buildingModel;
            _venueModel = venueModel;

	        var floors = _buildingModel.GetNonHistoricalFloorOrder();

			Sorter = IoC.Get<IControlFactory>().MakeGenericSorter(floors.ToList(), x =>
				{
					// The hard cast requires every floor key to resolve to an INameable element.
					var model = (INameable)venueModel.Find(x);
					return model.Name;
				});

            DisplayName = string.Format("{0} Floor Order", _buildingModel.Name);
        }

        public void OkButtonClicked()
        {
            // Must be cleared before TryClose, which reads it to decide whether to record the new
            // order.
            _cancelled = false;
            this.TryClose();
        }

        public void CancelButtonClicked()
        {
            _cancelled = true;
            this.TryClose();
        }

        public override void TryClose()
        {
            if(!_cancelled)
            {
                // ToList copies the lazily evaluated SortedItems, which fixes the order at close
                // time for the command.
                Caretaker.Instance.ExecuteAdd(new UndoSortFloors(_venueModel, _buildingModel.Key, Sorter.SortedItems.ToList()));
            }
            base.TryClose();
        }

        /// <summary>
        /// Provides customizations for this view from within the DialogOptions method on a window view model
        /// </summary>
        /// <returns>A list of options to use in the view</returns>
        public Dictionary<string, object> DialogOptions()
        {
            Dictionary<string, object> options = new Dictionary<string, object>();
            // These options fix the window size and keep the dialog off the taskbar.
            options.Add("ResizeMode", ResizeMode.NoResize);
            options.Add("ShowInTaskbar", false);

            // Use a custom image
            string iconUri = string.Format("pack://application:,,,/{0};component/Resources/LargeIcons/Options 32.png", "PMShell");
            // The pack URI resolves against the program assembly's resources.
            var image = new BitmapImage(new Uri(iconUri, UriKind.RelativeOrAbsolute));
            options.Add("Icon", image);
            return options;
        }
    }
}
