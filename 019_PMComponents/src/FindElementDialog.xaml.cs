/*
 * Lets the user find a venue element either by numeric device address or by a substring of a
 * device or container name, then selects it on the venue and zooms to it. The FindNext command
 * dispatches to the address or name search. The name search caches its matches in _foundElements
 * and steps through them with _foundIndex. The cache is rebuilt only when _needFreshSearch is set,
 * which happens on name edits, a checked match-case box, a radio switch, and nodes being added to
 * or removed from the NodeCollectionManager singleton. That subscription is made in the
 * constructor and dropped in Window_Closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Utilities;

namespace PMComponents
{
    public partial class FindElementDialog : Window, INotifyPropertyChanged
    {
        #region Command Definitions

        /// <summary>
        /// Bound in the XAML to ExecutedFindNextCommand and CanExecuteFindNextCommand, so the find
        /// button is enabled only while there is something to search for.
        /// </summary>
        public static RoutedCommand FindNextCommand = new RoutedCommand();

        #endregion

        #region Private Members

        private readonly IPMVenueViewModel _pmVenueViewModel;
        /// <summary>
        /// Matches from the last name search, kept between presses so that repeated Find Next steps
        /// through them instead of searching again.
        /// </summary>
        private List<IVenueObject> _foundElements = new List<IVenueObject>();
        /// <summary>
        /// Index of the current match. It only grows and is reduced modulo the match count when
        /// used, so it wraps back to the first match.
        /// </summary>
        private int _foundIndex;
        /// <summary>
        /// Starts true so the first name search always builds the match list.
        /// </summary>
        private bool _needFreshSearch = true;

        #endregion

        #region Constructor

        public FindElementDialog(IPMVenueViewModel pmVenueViewModel)
        {
            InitializeComponent();

            // set owner
            if (Application.Current != null)
                Owner = Application.Current.MainWindow;

            // Source of venue items, selection state and zoom. The search results are mapped back
            // to it by key.
            _pmVenueViewModel = pmVenueViewModel;

            // initial state of controls
            findByAddressRadio.IsChecked = true;
            nameToFind.IsEnabled = false;
            matchCaseCheckBox.IsEnabled = false;
            addressToFind.Focus();

            // register for events
            NodeCollectionManager.Instance.NodeAdded += Instance_NodeAdded;
            // The singleton holds a reference to this dialog through these handlers until
            // Window_Closed removes them.
            NodeCollectionManager.Instance.NodeRemoved += Instance_NodeRemoved;
        }

        #endregion

        #region Public Properties

        public bool IsFindByAddress
        {
            // IsChecked is nullable, and an indeterminate state counts as not finding by address.
            get { return findByAddressRadio.IsChecked.HasValue && findByAddressRadio.IsChecked.Value; }
        }

        public UInt16 SearchAddress
        {
            get
            {
                // Empty, non-numeric or out-of-range text (for example "70000", which exceeds
                // UInt16.MaxValue) fails to parse and yields 0. Because 0 is rejected by
                // CanExecuteFindNextCommand, such text disables the command.
                UInt16.TryParse(addressToFind.Text, out var searchAddress);
                return searchAddress;
            }
        }

        public string SearchName
        {
            get { return nameToFind.Text; }
        }

        public bool MatchCase
        {
            get { return matchCaseCheckBox.IsChecked.HasValue && matchCaseCheckBox.IsChecked.Value; }
        }

        #endregion

        #region Control Event Handlers

        /// <summary>
        /// Pairs with the constructor subscription, so the singleton stops calling into a dialog
        /// that has been closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // unregister for events
            NodeCollectionManager.Instance.NodeAdded -= Instance_NodeAdded;
            NodeCollectionManager.Instance.NodeRemoved -= Instance_NodeRemoved;
        }

        /// <summary>
        /// Any change to the node collection can add or remove name matches, so the cached list is
        /// marked stale.
        /// </summary>
        private void Instance_NodeAdded(Node n)
        {
            _needFreshSearch = true;
        }

        private void Instance_NodeRemoved(Node n)
        {
            _needFreshSearch = true;
        }

        private void ExecutedFindNextCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // find our element and show it
            bool elementFound;
            if (IsFindByAddress)
            {
                // The address search keeps no state, so pressing again re-finds the same device.
                elementFound = FindByAddress();
                // Focus goes back to the address box so the user can type the next address
                // straight away.
                addressToFind.Focus();
            }
            else
            {
                // Unlike the address branch, focus is not moved here, so the name box keeps its
                // caret.
                elementFound = FindByName();
            }

            // display message if not found
            if (!elementFound)
            {
                var msg = IsFindByAddress
                    ? "Cannot find a device with an address of \"" + SearchAddress + ".\""
                    : "Cannot find a device or container with a name containing \"" + SearchName + ".\"";
                WPFMessageBox.Show(TeltaNexStrings.APP_NAME, msg, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
            }
        }

        private void CanExecuteFindNextCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // && binds tighter than ||. In address mode a parsed address above 0 is required, and
            // in name mode any non-empty text is enough.
            e.CanExecute = IsFindByAddress && SearchAddress > 0
                           || !IsFindByAddress && !string.IsNullOrEmpty(SearchName);
        }

        private void nameToFind_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            _needFreshSearch = true;
            // Re-enables the button in case it was disabled. The command's CanExecute still
            // decides whether Find can run.
            findButton.IsEnabled = true;
        }

        // show touch-sensitive keypad for name field
        private void nameToFind_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var keyPad = new Controls.OnScreenKeypad(nameToFind.Text, true, null);

            // if Ok, set text box to new value
            var result = keyPad.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true, meaning Ok, replaces
            // the text. Cancel leaves it unchanged.
            if (result != null && result.Value)
                nameToFind.Text = keyPad.Value;
        }

        // force a fresh search when the case-sensitive checkbox is changed
        private void matchCaseCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _needFreshSearch = true;
        }

        // handle switching find radio buttons
        private void findByAddressRadio_Checked(object sender, RoutedEventArgs e)
        {
            // keep radio buttons in sync
            findByNameRadio.IsChecked = !findByAddressRadio.IsChecked;

            // With a null IsChecked the assignment above also left the name radio null, so the
            // enabled states are left as they were.
            if (findByAddressRadio.IsChecked == null)
                return;

            // set control contents according to radio button states
            addressToFind.IsEnabled = findByAddressRadio.IsChecked.Value;
            // Address and name inputs are enabled exclusively, and the match-case box follows the
            // name mode.
            nameToFind.IsEnabled = findByNameRadio.IsChecked.Value;
            matchCaseCheckBox.IsEnabled = findByNameRadio.IsChecked.Value;
        }

        private void findByNameRadio_Checked(object sender, RoutedEventArgs e)
        {
            // keep radio buttons in sync
            findByAddressRadio.IsChecked = !findByNameRadio.IsChecked;

            // set control contents according to radio button states
            addressToFind.IsEnabled = findByAddressRadio.IsChecked.Value;

            if (findByNameRadio.IsChecked == null)
                return;

            nameToFind.IsEnabled = findByNameRadio.IsChecked.Value;
            matchCaseCheckBox.IsEnabled = findByNameRadio.IsChecked.Value;

            findButton.IsEnabled = true;
        }

        /// <summary>
        /// Rejects the whole input if any character is not a digit. Empty input passes, because the
        /// check loop never runs.
        /// </summary>
        private void addressToFind_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !AreAllValidNumericChars(e.Text);
            findButton.IsEnabled = true;
        }

        // disallow space input
        private void addressToFind_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The space key is blocked at key-down, in addition to the digit filter on text input.
            e.Handled = (e.Key == Key.Space);
        }

        // show touch-sensitive keypad for address field
        private void addressToFind_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var keyPad = new Controls.OnScreenKeypad(addressToFind.Text, false, null);

            // if Ok, set text box to new value
            var result = keyPad.ShowDialog();

            if (result != null && result.Value)
                addressToFind.Text = keyPad.Value;
        }

        // handle Close button
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the highlight left by the last find so the venue is not left with the found
            // item selected.
            DeselectVenueItemsAndBandpasses();

            // reset focus on owner window
            if (Owner != null)
            {
                // Brings the main window forward so focus returns to it after this dialog closes.
                Owner.Activate();
            }

            Close();
        }

        #endregion

        #region Private Methods

        // search for device with specified address
        private bool FindByAddress()
        {
            // Looks the node up by address in the NodeCollectionManager singleton, then maps it
            // through its Key to the venue view object.
            var device = NodeCollectionManager.Instance.GetNodeByAddress(SearchAddress);

            if (device != null)
            {
                // forget what was previously deselected
                DeselectVenueItemsAndBandpasses();

                var venueDevice = _pmVenueViewModel.Find(device.Key);
                ZoomToFit(venueDevice);
                return true;
            }

            // not found
            return false;
        }

        // search for container or device with partial name match
        private bool FindByName()
        {
            // only (re)search when changes are made, then keep a list of the matches
            // from step to step
            if (_needFreshSearch)
                NewElementSearch(SearchName, MatchCase);
            else
                _foundIndex++;

            var elementFound = _foundElements.Count > 0;

            // show it (and move on)
            if (elementFound)
            {
                // Example: with 3 matches and _foundIndex at 4, 4 % 3 = 1, so the second match is
                // shown. This lets the search cycle without ever resetting the index.
                var found = _foundElements[_foundIndex % _foundElements.Count];

                // forget what was previously selected
                DeselectVenueItemsAndBandpasses();

                var venueDevice = _pmVenueViewModel.Find(found.Key);
                ZoomToFit(venueDevice);
            }

            return elementFound;
        }

        // make sure old, selected items are now deselected
        private void DeselectVenueItemsAndBandpasses()
        {
            // Deselects every venue item, then clears all bandpass selection through the view
            // model.
            foreach (var item in _pmVenueViewModel.AllVenueItems)
            {
                item.IsSelected = false;
            }

            _pmVenueViewModel.UnselectAllBandpasses(true);
        }

        // zoom in on venue object
        private void ZoomToFit(IVenueObject venueObject)
        {
            // show module spkr select flag if moving to one on a rack
            if (venueObject is IDeviceViewModel)
            {
                // The parent is marked selected when the device sits in a container, and otherwise
                // keeps its current selection. The comment below notes that the zoom relies on
                // this.
                var venueDevice = venueObject as IDeviceViewModel;

                // select top-most venue item as well (it needs to show as selected for the actual zoom below)
                ((ISelectable)venueDevice.Parent).IsSelected = venueDevice.IsInContainer ||
                                                               ((ISelectable)venueDevice.Parent).IsSelected;

                // find it
                var parent = _pmVenueViewModel.AllVenueItems.FirstOrDefault(item => item.Key == venueDevice.Model.Parent.Key);

                // The parent is looked up by the model's parent key among the venue items. A
                // parent that is not a rack or speaker collection gives null and skips the
                // bandpass pass.
                var rack = parent as IRackOrSpeakerCollectionViewModel;

                if (rack is ICollectionViewModel)
                {
                    var circuitList = rack.CircuitModel.GetCircuits();
                    var deviceKey = venueObject.Key;

                    // Selects the bandpasses that belong to this device. Each circuit's scan stops
                    // at the first bandpass that is not a matching powered-speaker or rack
                    // bandpass.
                    foreach (var circuit in circuitList)
                    {
                        foreach (var bp in circuit.Bandpasses)
                        {
                            var poweredSpkrBp = bp as PoweredSpeakerBandpass;
                            var rackBp = bp as RackBandpass;

                            if (poweredSpkrBp != null && poweredSpkrBp.DeviceKey.Equals(deviceKey))
                            {
                                poweredSpkrBp.Select();
                            }
                            else if (rackBp != null && rackBp.DeviceKey.Equals(deviceKey))
                            {
                                rackBp.Select();
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }

            venueObject.IsSelected = true;
            // Zooms to the current selection, which is why the object and its parent are selected
            // first.
            _pmVenueViewModel.ZoomToFit();
        }

        // search all containers and devices for partial name matches
        private void NewElementSearch(string target, bool matchCase)
        {
            // Example: target "Amp" with match case off becomes "amp" and matches a name "Main AMP
            // 2" lowered to "main amp 2".
            var venueItems = GetSearcheableVenueItems(_pmVenueViewModel.AllVenueItems);

            _foundElements = venueItems.Where(element =>
                                              {
                                                  var foundName = matchCase ? element.Name : element.Name.ToLower();
                                                  var targetName = matchCase ? target : target.ToLower();
                                                  var spkrProductName = element as SpeakerCollectionBaseViewModel;
                                                  // An empty genericName never produces a false match.
                                                  // A name search only runs with non-empty text, and
                                                  // an empty string contains no non-empty text.
                                                  var genericName = string.Empty;

                                                  // Generic speaker collections that show device names
                                                  // can also match on their product name.
                                                  if (element.ContainerType == DeviceContainerType.GenericSpeaker &&
                                                      (spkrProductName != null && spkrProductName.IsGeneric &&
                                                       spkrProductName.DisplayOptions.IsShowingDeviceNames))
                                                  {
                                                      genericName = spkrProductName.ProductName;
                                                      genericName = matchCase ? genericName : genericName.ToLower();
                                                  }

                                                  return foundName.Contains(targetName) || genericName.Contains(targetName);
                                              }).ToList();

            // Resets the position so the first press after a rebuild shows the first match, and
            // clears the stale flag until the next change.
            _foundIndex = 0;
            _needFreshSearch = false;
        }

        private IEnumerable<IVenueObject> GetSearcheableVenueItems(IEnumerable<IVenueObject> venueItems)
        {
            // searchable items are device venue objects who have a name, except
            // those inside containers and positional group devices (all of
            // these are handled from their parent containers) and containers
            // that do not have a name
            return venueItems.Where(item => item is IDeviceViewModel && item.DisplayOptions.IsShowingDeviceNames &&
                                            item.ContainerType != DeviceContainerType.PlateSpeaker &&
                                            item.ContainerType != DeviceContainerType.PlateGroup &&
                                            item.ContainerType != DeviceContainerType.GenericSpeaker ||
                                            item is ICollectionViewModel && item.DisplayOptions.IsShowingContainerNames);
        }

        private bool AreAllValidNumericChars(string text)
        {
            var isNumeric = true;

            for (int i = 0, textLength = text.Length; i < textLength; i++)
            {
                var c = text[i];
                isNumeric &= Char.IsDigit(c);
            }
            return isNumeric;
        }

        // for INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
