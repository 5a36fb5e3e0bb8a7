/*
 * Runs a three-step wizard dialog that builds a generic loudspeaker: choose the speaker type and
 * amplifier families, pick a preset for each amplifier, then give each band a bandpass type and
 * confirm a name. The Mode dependency property holds the current step, and its change callback
 * rewrites the instruction text, button caption and maximum width. GoForward and GoBack move
 * between steps or, inside the preset step, between amplifiers through AmplifierIndex. The
 * speaker-type combo and the amplifier check boxes rebuild SpeakerBands and AmplifierTypes, which
 * every step reads. The IDataErrorInfo indexer validates SpeakerName both for binding and for
 * enabling Finish.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PMComponents
{
    /// <summary>
    /// Interaction logic for SpeakerBuilder.xaml
    /// </summary>
    public partial class SpeakerBuilder : NavigationWindow, ISpeakerBuilder, IDataErrorInfo
    {
        /// <summary>
        /// Its keys are the product names that a new speaker may not reuse, in any letter case.
        /// </summary>
        private readonly ProductInfoCollection _products;
        private IGenericSpeakerManager _genericSpeakerManager;
        /// <summary>
        /// Position in AmplifierTypes of the amplifier whose preset is being chosen during the
        /// preset step.
        /// </summary>
        private int _index;
        private string _speakerImage;
        private IWindowGovernor _windowGovernor;

        public SpeakerBuilder(ProductInfoCollection products, IGenericSpeakerManager genericSpeakerManager, IWindowGovernor windowGovernor)
        {
            GuardClause.Confirm(nameof(SpeakerBuilder), products, genericSpeakerManager);
            if (Application.Current != null)
            {
                Owner = Application.Current.MainWindow;
            }

            _products = products;
            _genericSpeakerManager = genericSpeakerManager;

            // Both collections must exist before InitializeComponent, because the combo selection
            // made after it runs the handler that clears and refills them. SpeakerBands is still
            // empty here, so setting AmplifierIndex to 0 loops over no bands and never indexes the
            // empty AmplifierTypes.
            SpeakerBands = new ObservableCollection<IGenericSpeakerBand>();
            AmplifierTypes = new ObservableCollection<string>();
            AmplifierIndex = 0;

            // Needs _genericSpeakerManager assigned above, since the name search asks it which
            // names are taken.
            SpeakerName = GetUniqueGenericSpeakerName();
            InstructionText = SpeakerBuilderData.SelectSpeakerTypeText;
            NextButtonText = "Next >";
            ImagePath = SpeakerBuilderData.PassiveImage;

            InitializeComponent();
            SpeakerTypeCombo.SelectedItem = GenericSpeakerTypes.OneWay;
            _windowGovernor = windowGovernor;
        }

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(SpeakerBuilderMode), typeof(SpeakerBuilder),
                new PropertyMetadata(OnModeChanged));

        public static readonly DependencyProperty SpeakerNameProperty =
            DependencyProperty.Register("SpeakerName", typeof(string), typeof(SpeakerBuilder));

        public static readonly DependencyProperty SpeakerSizeProperty =
            DependencyProperty.Register("SpeakerSize", typeof(Size), typeof(SpeakerBuilder));

        /// <summary>
        /// Entering Presets names the amplifier at AmplifierIndex, so that index must be valid by
        /// then. The later steps widen the limit by the image width: a 200-pixel image gives a
        /// MaxWidth of 550. The IsEditing notifications are raised by hand because those properties
        /// are computed from Mode.
        /// </summary>
        private static void OnModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var window = obj as SpeakerBuilder;
            if (window == null)
            {
                return;
            }

            SpeakerBuilderMode mode = (SpeakerBuilderMode)e.NewValue;

            switch (mode)
            {
                case SpeakerBuilderMode.Type:
                    window.InstructionText = SpeakerBuilderData.SelectSpeakerTypeText;
                    window.NextButtonText = "Next >";
                    window.MaxWidth = 350;
                    break;

                case SpeakerBuilderMode.Presets:
                    window.InstructionText = string.Format(SpeakerBuilderData.ChoosePresetFileText, window.AmplifierTypes[window.AmplifierIndex]);
                    window.NextButtonText = "Next >";
                    window.MaxWidth = window.SpeakerSize.Width + 350;
                    break;

                case SpeakerBuilderMode.Bandpasses:
                    window.InstructionText = SpeakerBuilderData.SelectBandpassesText;
                    window.NextButtonText = "Finish";
                    window.MaxWidth = window.SpeakerSize.Width + 350;
                    break;
            }

            window.OnPropertyChanged(nameof(IsEditingSpeakerType));
            window.OnPropertyChanged(nameof(IsEditingPresets));
            window.OnPropertyChanged(nameof(IsEditingBandpasses));
        }

        public SpeakerBuilderMode Mode
        {
            get { return (SpeakerBuilderMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public string SpeakerName
        {
            get { return (string)GetValue(SpeakerNameProperty); }
            set { SetValue(SpeakerNameProperty, value); }
        }

        public Size SpeakerSize
        {
            get { return (Size)GetValue(SpeakerSizeProperty); }
            set { SetValue(SpeakerSizeProperty, value); }
        }

        /// <summary>
        /// The getter builds the full pack URI from the stored key, so "2Way" becomes the Generic
        /// Speakers/2Way.png resource. The setter stores only the key, raises the change and
        /// recomputes SpeakerSize.
        /// </summary>
        public string ImagePath
        {
            get { return string.Format(SpeakerBuilderData.ImagePath, _speakerImage); }

            set
            {
                _speakerImage = value;
                OnPropertyChanged(nameof(ImagePath));
                ResizeSpeakerImage();
            }
        }

        public IList<IGenericSpeakerBand> SpeakerBands { get; set; }

        public ObservableCollection<string> AmplifierTypes { get; set; }

        /// <summary>
        /// Setting the index pushes the amplifier name at that position to every band as its active
        /// preset. This needs the index to be inside AmplifierTypes whenever any band exists.
        /// </summary>
        public int AmplifierIndex
        {
            get { return _index; }

            private set
            {
                _index = value;
                foreach (GenericSpeakerBand item in SpeakerBands)
                {
                    item.UpdateActivePreset(AmplifierTypes[_index]);
                }
            }
        }

        public bool IsEditingSpeakerType
        {
            get { return Mode == SpeakerBuilderMode.Type; }
        }

        public bool IsEditingPresets
        {
            get { return Mode == SpeakerBuilderMode.Presets; }
        }

        public bool IsEditingBandpasses
        {
            get { return Mode == SpeakerBuilderMode.Bandpasses; }
        }

        protected override bool CanGoBack()
        {
            return Mode != SpeakerBuilderMode.Type;
        }

        /// <summary>
        /// In the preset step, Back first walks back through the amplifiers, for example from index
        /// 1 to 0, and falls back to the type step only at index 0. Mode-- relies on the enum
        /// values being consecutive in step order. Leaving Bandpasses keeps AmplifierIndex at the
        /// last amplifier, which the mode callback then names.
        /// </summary>
        protected override void GoBack()
        {
            if ((Mode == SpeakerBuilderMode.Presets) && ((AmplifierIndex - 1) >= 0))
            {
                InstructionText = string.Format(SpeakerBuilderData.ChoosePresetFileText, AmplifierTypes[--AmplifierIndex]);
            }
            else
            {
                Mode--;
            }
        }

        /// <summary>
        /// The type step needs at least one band and one checked amplifier family. Presets need
        /// valid preset data on every band. Finish needs a bandpass type on every band and no
        /// message from the name validation.
        /// </summary>
        protected override bool CanGoForward()
        {
            switch (Mode)
            {
                case SpeakerBuilderMode.Type:
                    return SpeakerBands.Count > 0 && AmplifierTypes.Count > 0;

                case SpeakerBuilderMode.Presets:
                    return SpeakerBands.All(band => band.HasValidPresetData);

                case SpeakerBuilderMode.Bandpasses:
                    return SpeakerBands.All(band => band.Type != BandpassChannelTypes.Undefined) && string.IsNullOrEmpty(this[nameof(SpeakerName)]);

                default:
                    TelnetLog.Assert(false, "Invalid editing mode.");
                    return false;
            }
        }

        /// <summary>
        /// The preset step always starts at the first amplifier, which CanGoForward has made sure
        /// exists.
        /// </summary>
        protected override void GoForward()
        {
            if (Mode == SpeakerBuilderMode.Type)
            {
                AmplifierIndex = 0;
            }

            if (Mode == SpeakerBuilderMode.Bandpasses)
            {
                // The name is trimmed only here, so validation other than the name clash checks
                // the untrimmed text, including the 57-character limit.
                SpeakerName = SpeakerName.Trim();
                DialogResult = true;
                Close();
            }
            else if ((Mode == SpeakerBuilderMode.Presets) && ((AmplifierIndex + 1) < AmplifierTypes.Count))
            {
                // With two amplifiers, Next moves index 0 to 1, and the next press from index 1
                // falls through to the bandpass step.
                InstructionText = string.Format(SpeakerBuilderData.ChoosePresetFileText, AmplifierTypes[++AmplifierIndex]);
            }
            else
            {
                Mode++;
            }
        }

        /// <summary>
        /// Loads the image from its pack URI only to read its pixel size. An empty key gives a zero
        /// size, so the later steps' MaxWidth falls back to 350.
        /// </summary>
        private void ResizeSpeakerImage()
        {
            if (string.IsNullOrEmpty(_speakerImage))
            {
                SpeakerSize = new Size(0, 0);
                return;
            }

            string path = string.Format(SpeakerBuilderData.ImagePath, _speakerImage);
            BitmapImage image = new BitmapImage(new Uri(path, UriKind.Absolute));
            SpeakerSize = new Size(image.PixelWidth, image.PixelHeight);
        }

        /// <summary>
        /// Tries "New Speaker 1", "New Speaker 2" and so on, and returns the first name the manager
        /// reports as not in use.
        /// </summary>
        private string GetUniqueGenericSpeakerName()
        {
            string name;
            int i = 1;
            do
            {
                name = $"New Speaker {i++}";
            }
            while (_genericSpeakerManager.DeviceNameInUse(name) == true);

            return name;
        }

        /// <summary>
        /// Removing both amplifier names before the re-add below keeps AmplifierTypes free of
        /// repeated entries. The bands are already cleared at that point, so only the list changes.
        /// Re-reading the check boxes at the end gives the new bands the selected amplifiers. Only
        /// the first added item is read.
        /// </summary>
        private void SpeakerTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SpeakerBands.Clear();
            RemoveAmpModels(UseITech4x3500HD);
            RemoveAmpModels(UseITechHD);

            switch ((GenericSpeakerTypes)e.AddedItems[0])
            {
                case GenericSpeakerTypes.OneWay:
                    ImagePath = SpeakerBuilderData.PassiveImage;
                    SpeakerBands.Add(new GenericSpeakerBand("Band 1"));
                    break;

                case GenericSpeakerTypes.TwoWay:
                    ImagePath = SpeakerBuilderData.BiAmpImage;
                    SpeakerBands.Add(new GenericSpeakerBand("Band 1"));
                    SpeakerBands.Add(new GenericSpeakerBand("Band 2"));
                    break;

                case GenericSpeakerTypes.ThreeWay:
                    ImagePath = SpeakerBuilderData.TriAmpImage;
                    SpeakerBands.Add(new GenericSpeakerBand("Band 1"));
                    SpeakerBands.Add(new GenericSpeakerBand("Band 2"));
                    SpeakerBands.Add(new GenericSpeakerBand("Band 3"));
                    break;

                case GenericSpeakerTypes.FourWay:
                    ImagePath = SpeakerBuilderData.QuadAmpImage;
                    SpeakerBands.Add(new GenericSpeakerBand("Band 1"));
                    SpeakerBands.Add(new GenericSpeakerBand("Band 2"));
                    SpeakerBands.Add(new GenericSpeakerBand("Band 3"));
                    SpeakerBands.Add(new GenericSpeakerBand("Band 4"));
                    break;
            }

            UpdateAmpCheckBoxData(UseITech4x3500HD);
            UpdateAmpCheckBoxData(UseITechHD);
        }

        private void AmpCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            CheckBox ampCheckBox = sender as CheckBox;
            UpdateAmpCheckBoxData(ampCheckBox);
        }

        /// <summary>
        /// A null IsChecked counts as unchecked and removes the family.
        /// </summary>
        private void UpdateAmpCheckBoxData(CheckBox ampCheckBox)
        {
            if (ampCheckBox.IsChecked == true)
            {
                AddAmpModels(ampCheckBox);
            }
            else
            {
                RemoveAmpModels(ampCheckBox);
            }
        }

        /// <summary>
        /// Removing a name that AmplifierTypes does not hold leaves it unchanged, so the type
        /// handler can call this for unchecked boxes.
        /// </summary>
        private void RemoveAmpModels(CheckBox ampCheckBox)
        {
            var ampName = this.GetAmplifierName(ampCheckBox.Name);
            AmplifierTypes.Remove(ampName);

            foreach (GenericSpeakerBand band in SpeakerBands)
            {
                band.RemoveAmplifier(ampName);
            }
        }

        /// <summary>
        /// Only bands that exist now receive the family, which is why the type handler re-reads the
        /// check boxes after creating new bands.
        /// </summary>
        private void AddAmpModels(CheckBox ampCheckBox)
        {
            var ampName = this.GetAmplifierName(ampCheckBox.Name);

            AmplifierTypes.Add(ampName);

            foreach (GenericSpeakerBand band in SpeakerBands)
            {
                band.AddAmplifier(ampName);
            }
        }

        /// <summary>
        /// The keypad opens with the current name, and the name changes only when it closes with a
        /// true result.
        /// </summary>
        private void TextBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OnScreenKeypad keypad = new OnScreenKeypad(SpeakerName);
            bool? flag = keypad.ShowDialog();

            if (flag.HasValue && flag.Value)
            {
                SpeakerName = keypad.Value;
            }
        }

        /// <summary>
        /// Any check box name other than these two gives null.
        /// </summary>
        private string GetAmplifierName(string checkBoxName)
        {
            switch (checkBoxName)
            {
                case "UseITech4x3500HD": return "I-Tech 4x3500HD";
                case "UseITechHD": return "I-Tech HD Series";
            }

            return null;
        }

        #region IDataErrorInfo

        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// The checks run in order and the first failure wins: empty, whitespace only, over 57
        /// characters, a character not allowed in file names, then a case-insensitive clash with a
        /// product key after trimming. A null name and other property names get no message. For
        /// example, " Main " passes every check until the clash with a product "MAIN".
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(SpeakerName) && SpeakerName != null)
                {
                    int index = SpeakerName.IndexOfAny(Path.GetInvalidFileNameChars());
                    string invalidCharacter;
                    string invalidName;
                    string upper;
                    ICollection productNames;

                    if (string.IsNullOrEmpty(SpeakerName))
                    {
                        return "The loudspeaker name cannot be empty.";
                    }
                    else if (string.IsNullOrEmpty(SpeakerName.Trim()))
                    {
                        return "The loudspeaker name cannot just be whitespace.";
                    }
                    else if (SpeakerName.Length > 57)
                    {
                        return $"The loudspeaker name cannot be more than {57} characters.";
                    }
                    else if (index != -1)
                    {
                        invalidCharacter = SpeakerName[index].ToString();
                        return $"The loudspeaker name cannot contain the '{invalidCharacter}' character.";
                    }

                    upper = SpeakerName.Trim().ToUpper();
                    productNames = _products.Keys;

                    foreach (string item in productNames)
                    {
                        if (upper.Equals(item.ToUpper()))
                        {
                            invalidName = $"A product already exists with the name '{SpeakerName}.'";
                            return invalidName;
                        }
                    }
                }

                return null;
            }
        }
        #endregion IDataErrorInfo
    }
}
