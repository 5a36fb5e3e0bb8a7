/*
 * Presents room color settings as two editable lists for a preferences view: the device fault and
 * warning colors, and one entry for each error-state logic color. The constructor clones the
 * settings object it receives. Every item template reads and writes through getter and setter
 * delegates bound to that clone, so the original is left alone until SaveVenuePreferences hands
 * the clone to Declone on it. ResetToDefault reverts the clone and then has each template raise a
 * change for Color, because the templates keep no copy of the color and the view would not refresh
 * otherwise. Editing a row opens a modal color chooser for that item.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Caliburn.Micro;
using Controls;
using Foundation.Extensions;
using Foundation.Interfaces;
using Utilities;

namespace Venue
{
    [UseView("RoomColorSettingsView")]
    public class RoomColorSettingsViewModel : ViewAware, IRoomColorSettingsViewModel
    {
        #region BackingFields
        /// <summary>
        /// The settings object received from the caller; it is only written through Declone when
        /// preferences are saved.
        /// </summary>
        private readonly IRoomColorSettings _roomColorSettingsOriginal;
        /// <summary>
        /// Working copy that every item delegate reads and writes.
        /// </summary>
        private readonly IRoomColorSettings _roomColorSettingsClone;
        private ObservableCollection<RoomColorSettingsItemTemplate> _deviceErrorColors;
        private ObservableCollection<RoomColorSettingsItemTemplate> _errorStateColors;
        #endregion

        public RoomColorSettingsViewModel(IRoomColorSettings roomColorSettings)
        {
            _roomColorSettingsOriginal = roomColorSettings;
            _roomColorSettingsClone = roomColorSettings.Clone() as IRoomColorSettings;

            // SetupErrorStateColors reads the clone's color count, so the clone must exist before
            // these calls.
            SetupDeviceErrorColors();
            SetupErrorStateColors();
             
        }

        private void SetupDeviceErrorColors()
        {
            DeviceErrorColors = new ObservableCollection<RoomColorSettingsItemTemplate>();

            DeviceErrorColors.Add(new RoomColorSettingsItemTemplate(
                "Device Fault Color",
                () => _roomColorSettingsClone.DeviceFaultColor,
                (x) => _roomColorSettingsClone.DeviceFaultColor = x));

            DeviceErrorColors.Add(new RoomColorSettingsItemTemplate(
                "Device Warning Color",
                () => _roomColorSettingsClone.DeviceWarningColor,
                (x) => _roomColorSettingsClone.DeviceWarningColor = x));
        }

        private void SetupErrorStateColors()
        {
            ErrorStateColors = new ObservableCollection<RoomColorSettingsItemTemplate>();

            // One template per entry in the clone's ErrorStateLogicColors at construction time;
            // the list is not rebuilt afterwards, so ResetToDefault refreshes only these entries.
            for (int i = 0; i < _roomColorSettingsClone.ErrorStateLogicColors.Count; i++)
            {
                // Each lambda needs its own copy of the loop counter; capturing i directly would
                // leave every item reading index Count once the loop ends.
                int index = i;
                // Labels are one-based: index 0 becomes "Error Color 1" and index 2 becomes "Error
                // Color 3".
                ErrorStateColors.Add(new RoomColorSettingsItemTemplate(
                                      string.Format("Error Color {0}",
                                      (index + 1).ToString()),
                    () => _roomColorSettingsClone.ErrorStateLogicColors[index],
                    (x) => _roomColorSettingsClone.ErrorStateLogicColors[index] = x));
                 }
        }

        public ObservableCollection<RoomColorSettingsItemTemplate> DeviceErrorColors
        {
            get { return _deviceErrorColors; }
            private set { _deviceErrorColors = value; }
        }

        public ObservableCollection<RoomColorSettingsItemTemplate> ErrorStateColors
        {
            get { return _errorStateColors; }
            private set { _errorStateColors = value; }
        }


        #region Methods
        public void SaveVenuePreferences()
        {
            _roomColorSettingsOriginal.Declone(_roomColorSettingsClone);
        }

        public void ResetToDefault()
        {
            // RevertToDefault changes values on the clone, which the templates read lazily, so it
            // raises no PropertyChanged on the rows by itself.
            _roomColorSettingsClone.RevertToDefault();

            foreach (var roomColorSettingsItemTemplate in _deviceErrorColors)
            {
                roomColorSettingsItemTemplate.NotifyOfColorChange();
            }

            foreach (var roomColorSettingsItemTemplate in _errorStateColors)
            {
                roomColorSettingsItemTemplate.NotifyOfColorChange();
            }
        }

        #endregion

        /// <summary>
        /// One row in a color list: a fixed description, plus a Color that is fetched and stored
        /// through delegates rather than a field, so the row always shows the current value of
        /// whatever it was bound to.
        /// </summary>
        public class RoomColorSettingsItemTemplate : PropertyChangedBase
        {
            private readonly Func<Color> _getColor;
            private readonly Action<Color> _setColor;
            private readonly string _description;

            public RoomColorSettingsItemTemplate(string description, Func<Color> getColor, Action<Color> setColor)
            {
                _getColor = getColor;
                _setColor = setColor;
                _description = description;
            }

            public void NotifyOfColorChange()
            {
                NotifyOfPropertyChange(() => Color);
            }

            #region Properties
            public string Description
            {
                get { return _description; }
            }

            public Color Color
            {
                // Evaluated on every read, so a binding sees changes made elsewhere as soon as a
                // notification is raised.
                get { return _getColor.Invoke(); }
                // Private, because EditColor is the only writer; the setter raises the change
                // notification itself.
                private set
                {
                    _setColor.Invoke(value);
                    NotifyOfPropertyChange(() => Color);
                }
            }
            #endregion

            #region Methods
            public void EditColor()
            {
                // On cancel the chooser returns the starting color, so cancelling still runs the
                // setter with an unchanged value and raises a notification.
                Color = ColorChooserLauncher(Color);
            }

            private Color ColorChooserLauncher(Color startingColor)
            {
                ColorChooser1 view = new ColorChooser1(true);
                view.Color = startingColor;
                view.ShowInTaskbar = false;
                view.StartPosition = FormStartPosition.Manual;

                // Placement starts from a fixed origin point. For a dialog 300 wide and 200 high,
                // left starts at -150 and top at -200, and both are clamped to 0 below. The dialog
                // therefore opens at the top-left of the screen holding (0,0), unless it would
                // overflow that screen's right edge.
                Point cursor = new Point(0, 0);
                int pleft = (view.Width / 2);
                int left = cursor.X - pleft;
                int top;

                //keep popup fully on the nearest screen 
                var screen = System.Windows.Forms.Screen.FromPoint(new Point(cursor.X, cursor.Y));
                // Pulls the dialog back inside the right edge of that screen, one pixel short of
                // it.
                if (left + view.Width > screen.Bounds.X + screen.Bounds.Width)
                {
                    left = (screen.Bounds.X + screen.Bounds.Width) - view.Width - 1;
                }
                if (left < 0)
                {
                    left = 0;
                }
                top = cursor.Y - view.Size.Height;
                if (top < 0)
                {
                    top = 0;
                }

                view.Location = new Point(left, top);

                //show the color picker
                DialogResult result = view.ShowDialog();

                Color color;
                if (result == DialogResult.OK)
                {
                    color = view.Color;
                }
                else
                {
                    color = startingColor;
                }

                // The dialog's Color has already been read, so the returned value does not depend
                // on the disposed form.
                view.Dispose();
                return color;
            } 
            #endregion
        }
    }
}
