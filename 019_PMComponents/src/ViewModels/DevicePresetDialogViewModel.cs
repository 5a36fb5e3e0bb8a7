/*
 * Runs a dialog that either stores a named, colored preset into one slot on every given device or
 * recalls one slot on all of them. Initialize resets the dialog and creates the device list, so it
 * must run before SetDevices. SetDevices keeps only devices implementing IPresetParser, adds one
 * combo item for each slot that no device has locked, and preselects the slot most devices
 * currently use. Choosing a slot copies its label into PresetName, and ProcessOK then applies the
 * slot number, name and color to each device before closing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Controls;
using Utilities;
using System.Collections.Generic;
using System;

namespace PMComponents.ViewModels
{
    public class DevicePresetDialogViewModel : Screen, IDevicePresetDialogViewModel, IDisposable
    {
        private bool _isStoreDialog;

        public bool IsStoreDialog
        {
            get { return _isStoreDialog; }
            set { _isStoreDialog = value; NotifyOfPropertyChange(() => IsStoreDialog); }
        }

        private SlotColor _currentColor;

        public SlotColor CurrentColor
        {
            get { return _currentColor; }
            set { _currentColor = value; NotifyOfPropertyChange(() => CurrentColor); }
        }

        private List<ComboBoxItem> _slotItems = new List<ComboBoxItem>();

        public List<ComboBoxItem> SlotItems
        {
            get { return _slotItems; }
            set { _slotItems = value; NotifyOfPropertyChange(() => SlotItems); }
        }
        
        private ComboBoxItem _selectedSlot;

        /// <summary>
        /// Setting this also overwrites PresetName with the item's label, for example "3: Show", so
        /// picking a slot prefills the name field.
        /// </summary>
        public ComboBoxItem SelectedSlot
        {
            get { return _selectedSlot; }
            set
            {
                _selectedSlot = value;
                NotifyOfPropertyChange(() => SelectedSlot);
                if (_selectedSlot != null && _selectedSlot.Content != null)
                {
                    PresetName = _selectedSlot.Content as string;
                }
            }
        }               

        private string _presetName;

        public string PresetName
        {
            get { return _presetName; }
            set { _presetName = value; NotifyOfPropertyChange(() => PresetName); }
        }

        private string _info;

        public string Info
        {
            get { return _info; }
            set { _info = value; NotifyOfPropertyChange(() => Info); }
        }

        public void Initialize(bool isStoreDialog)
        {
            IsStoreDialog = isStoreDialog;
            // Clears the backing list directly, so no change notification is raised until
            // SetDevices notifies.
            _slotItems.Clear();        

            Devices = new List<IPresetParser>();
            CurrentColor = SlotColor.Blue;
        }

        /// <summary>
        /// Pairs a device with the slot names it reported, so MostCommonName can read the same slot
        /// index across all devices.
        /// </summary>
        class DeviceNameHolder
        {
            public IPresetParser Node { get; set; }
            public string[] SlotNames { get; set; }
        }

        private List<DeviceNameHolder> _deviceNameHolders;

        public void SetDevices(List<IVenueDevice> devices)
        {
            _deviceNameHolders = new List<DeviceNameHolder>();
            List<ushort> currentPresetNrs = new List<ushort>();

            // Only slots that every device has are listed, capped at 100. With no parsing devices
            // the cap stays at 100 and every label has an empty name.
            int minSlotNames = 100;

            foreach( var dev in devices )
            {
                IPresetParser p = dev as IPresetParser;
                if( p != null )
                {
                    Devices.Add( p );
                    var dh = new DeviceNameHolder() { Node = p, SlotNames = p.GetPresetNames() };
                    _deviceNameHolders.Add( dh );

                    if( dh.SlotNames.Length < minSlotNames )
                    {
                        minSlotNames = dh.SlotNames.Length;
                    }

                    currentPresetNrs.Add(p.CurrentPresetNumber);
                }
            }

            for (int idx = 0; idx < minSlotNames; idx++)
            {
                // Tags are one-based, so idx 0 checks and tags preset 1. A slot locked on any
                // single device is left out for all devices.
                if (!Devices.Any(dev => dev.PresetIsLocked((ushort)(idx + 1))))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    ushort tag = (ushort)(idx + 1);
                    string name = MostCommonName(idx) ?? string.Empty;
                    // With tag 3 and name "Show" the label becomes "3: Show". A name already
                    // starting with "3:" is kept as is, so the number is not doubled.
                    item.Content = name.StartsWith(tag + ":") ? name : string.Format("{0}: {1}", tag, name);
                    item.Tag = tag;
                    SlotItems.Add(item);
                }
            }

            NotifyOfPropertyChange(() => SlotItems);

            Info = string.Format("{0} devices", Devices.Count);

            // Picks the preset number used by the most devices. Ties go to the number seen first,
            // and the result is 0 when the list is empty.
            var mostCommonPreset = (from i in currentPresetNrs
                                    group i by i into g
                                    orderby g.Count() descending
                                    select g.Key).FirstOrDefault();

            // Keeps the choice within the listed range; with 8 common slots, preset 10 becomes 7.
            if (mostCommonPreset >= minSlotNames) mostCommonPreset = (ushort)(minSlotNames - 1);
            // Falls back to the first item when no tag matches, which needs at least one unlocked
            // slot.
            ComboBoxItem selected = SlotItems.FirstOrDefault(s => ((ushort)s.Tag == mostCommonPreset )) ?? SlotItems[0];
            SelectedSlot = selected;
        }

        private List<IPresetParser> Devices { get; set; }
              
        /// <summary>
        /// Returns the label most devices give slot idx. Ties go to the first device's name, and
        /// the result is null when there are no devices.
        /// </summary>
        private string MostCommonName(int idx)
        {
            List<string> names = new List<string>();
            _deviceNameHolders.ForEach(dd => names.Add(dd.SlotNames[idx]));

            var mostCommonName = (from i in names
                                  group i by i into g
                                  orderby g.Count() descending
                                  select g.Key).FirstOrDefault();

            return mostCommonName;
        }

        public void presetName_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OnScreenKeypad keyPad = new OnScreenKeypad(PresetName, true, null);
            var result = keyPad.ShowDialog();
            // The name changes only when the keypad dialog returns true; cancelling keeps the old
            // name.
            if (result != null && result.Value)
            {
                PresetName = keyPad.Value;
            }
        }

        public void ProcessOK()
        {
            ushort presetNr = (ushort)SelectedSlot.Tag;

            if( IsStoreDialog )
            {
                // Converts the enum to its integer value, then narrows it to a byte for the device
                // call.
                byte colorNr = (byte)(int)CurrentColor;

                // if the preset name contains a leading slot number, strip it off (in case they used an old preset as a template)
                if (PresetName != null && PresetName.Length > presetNr.ToString().Length && PresetName.StartsWith(presetNr.ToString() + ":"))
                {
                    // Skips the digits plus the colon and one following character, so "3: Show"
                    // becomes "Show".
                    PresetName = PresetName.Substring(presetNr.ToString().Length + 2);
                }

                Devices.ForEach((IPresetParser dev) =>
                {
                    dev.StorePreset(presetNr, PresetName);
                    // The color update uses a zero-based slot, so preset 3 maps to slot 2.
                    ushort slot = (ushort)(presetNr - 1);
                    dev.UpdateColorFromPM(slot, colorNr);
                });
            }
            else
            {
                string reloadMessage = string.Format("PM will now recall selected preset {0} on {1} devices, this should only be used in rare backup situations, presets may not be compatible with PM data and could lead to undesirable results. Do you wish to proceed?", presetNr, Devices.Count);

                WPFMessageBoxResult result = WPFMessageBox.Show("Recall Device Presets", reloadMessage, WPFMessageBoxButtons.Yes, WPFMessageBoxImage.Question);
                if (result != WPFMessageBoxResult.OK)
                {
                    return;
                }
                Devices.ForEach((IPresetParser dev) => dev.RecallPresetFromPM(presetNr));
            }
            
            // Both branches that reach this point close the dialog; a declined recall returns
            // early and leaves it open.
            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }

        protected override void OnViewLoaded(object view)
        {   
            this.DisplayName = "Device Presets";
            base.OnViewLoaded(view);
        }

        public void Dispose()
        {
            // Drops only the name holders; the Devices list is not cleared here.
            if( _deviceNameHolders != null )
            {
                _deviceNameHolders.Clear();
                _deviceNameHolders = null;
            }
        }
    }
}
