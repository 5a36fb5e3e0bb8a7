using Caliburn.Micro;
using Foundation.Interfaces;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Utilities;
using Utilities.Extensions;
using Color = System.Drawing.Color;

namespace Venue
{


    /// <summary>
    /// Holds the fault, warning and error-state colors; a new instance starts from the defaults.
    /// </summary>
    public class RoomColorSettings : PropertyChangedBase, IRoomColorSettings
    {
        #region statics

        private const string ROOM_COLOR_INFO = "RoomColorInfo";

        #endregion

        #region Private Variables

        private readonly List<Color> _defaultErrorStateColors = new List<Color>
        {
            Color.Red, Color.Orange, Color.Yellow, Color.DodgerBlue, Color.LimeGreen
        };

        private Color _deviceFaultColor,
            _deviceWarningColor;

        private List<Color> _errorStateLogicColors;

        #endregion

        #region construction / load

        public RoomColorSettings()
        {
            RevertToDefault();
        }

        #endregion

        #region public properties
        /// <summary>
        /// Gets/Sets the color used by a default device.  This is the color energized when a component has a critical fault such as a bulb isn't on, or the power is off.
        /// Components that have an error logic configured may still show this error if their ErrorLogic image isn't showing.
        /// </summary>

        public Color DeviceFaultColor
        {
            get => _deviceFaultColor;
            set => _deviceFaultColor = value;
        }

        /// <summary>
        /// Gets/Sets the color used by a new default device.  This is the color energized when a component has a warning such as a low bulb life warning.
        /// Components that have an error logic configured may still show this error if their ErrorLogic image isn't showing.
        /// </summary>
        public Color DeviceWarningColor
        {
            get => _deviceWarningColor;
            set => _deviceWarningColor = value;
        }

        /// <summary>
        /// Gets/Sets the colors used by default Error State Logic rooms/device colors.
        /// </summary>
        public List<Color> ErrorStateLogicColors

        {
            get => _errorStateLogicColors;
            set => _errorStateLogicColors = value;
        }

        #endregion

        #region Methods

        public event RoomColorChangedHandler RoomColorChanged;

        public void NotifyOfRoomColorChanged()
        {
            RoomColorChanged?.Invoke();
        }
        /// <summary>
        /// Serializes the room colors to xml.
        /// </summary>

        public void ToXml(XmlTextWriter w)
        {
            XElement ex = new XElement(ROOM_COLOR_INFO);

            // single colors are written directly
            ex.Add(new XElement("DeviceFaultColor", DeviceFaultColor.ToArgb()));
            ex.Add(new XElement("DeviceWarningColor", DeviceWarningColor.ToArgb()));

            // list colors need to be checked for count upon deserialization
            var ErrorStateColorsElem = new XElement("ErrorStateColors");
            foreach (var color in ErrorStateLogicColors)
            {
                ErrorStateColorsElem.Add(new XElement("Color", color.ToArgb()));
            }

            // add the list colors
            ex.Add(ErrorStateColorsElem);

            ex.WriteTo(w);
        }

        /// <summary>
        /// Reads from the reader's current element, or from the next node if the reader is not on
        /// RoomColorInfo yet; if neither is RoomColorInfo, nothing changes.
        /// </summary>
        public void FromXml(XmlTextReader r)
        {
            // Color changes were * Introduced* in 14.0, if we are loading from a prior version
            // let the defaults stand, don't try to read these settings
            if (VenueFileHeader.loadingVersion < 14)
                return;

            if (r.Name != ROOM_COLOR_INFO)
                r.Read();

            if (r.Name == ROOM_COLOR_INFO)
            {
                // Reading the outer XML moves the reader past the whole RoomColorInfo element, so
                // the caller continues after it.
                var element = r.ReadOuterXml();
                var xElement = XElement.Parse(element);

                // Deserialize standard colors not in a list collection
                var deviceFaultColorElem = xElement.Element("DeviceFaultColor");
                // A missing single color element keeps the value already set, which is the default
                // for a new instance.
                if (deviceFaultColorElem != null)
                    DeviceFaultColor = Color.FromArgb(Safe.ToInt(deviceFaultColorElem.Value));

                var deviceWarningColorElem = xElement.Element("DeviceWarningColor");
                if (deviceWarningColorElem != null)
                    DeviceWarningColor = Color.FromArgb(Safe.ToInt(deviceWarningColorElem.Value));

                // Deserialize ErrorStateLogicColors as a list collection
                var elemColors = xElement.Element("ErrorStateColors");
                if (elemColors != null)
                {
                    var colors = elemColors.Elements("Color");
                    // The list is only rebuilt when the ErrorStateColors element exists; otherwise
                    // the current colors stay.
                    ErrorStateLogicColors.Clear();
                    // Always ends with exactly five colors, so the saved count does not matter;
                    // for example, two saved colors give those two plus three Red, and seven give
                    // only the first five.
                    for (var i = 0; i < 5; i++)
                    {
                        if (i < colors.Count())
                            ErrorStateLogicColors.Add(
                                Color.FromArgb(Safe.ToInt(colors.ElementAt(i).Value)));
                        else
                            ErrorStateLogicColors.Add(Color.Red);
                    }
                }
            }
        }

        public void RevertToDefault()
        {
            DeviceFaultColor = Color.FromKnownColor(KnownColor.Red);
            DeviceWarningColor = Color.FromKnownColor(KnownColor.Yellow);
            // Copies the default list so later edits to ErrorStateLogicColors never change the
            // defaults.
            ErrorStateLogicColors = _defaultErrorStateColors.ToList();
        }

        public object Clone()
        {
            // The constructor sets defaults first, and Copy then overwrites every color.
            var t = new RoomColorSettings();
            t.Copy(this);
            return t;
        }

        public void Declone(object clonedObject)
        {
            // Other types are ignored, with no copy and no change event.
            if (clonedObject is IRoomColorSettings other)
            {
                Copy(other);
                // Listeners are told only after all colors are copied, so they never see a
                // half-copied state.
                this.NotifyOfRoomColorChanged();
            }
        }

        private void Copy(IRoomColorSettings otherRoomColorSetting)
        {
            DeviceFaultColor = otherRoomColorSetting.DeviceFaultColor.Clone();
            DeviceWarningColor = otherRoomColorSetting.DeviceWarningColor.Clone();
            // A new list is built so the two instances never share one list.
            ErrorStateLogicColors = otherRoomColorSetting.ErrorStateLogicColors.Select(x => x.Clone()).ToList();

        }

        #endregion

      
    }
}
