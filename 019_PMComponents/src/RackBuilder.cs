using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Controls;

namespace PMComponents
{
    /// <summary>
    /// A (modal) window that allows rack templates to be created or edited.
    /// </summary>
    /// <seealso cref="NavigationWindow">Navigation Window</seealso>
    public partial class RackBuilder : NavigationWindow, IRackBuilder, IDataErrorInfo
    {
        /// <summary>
        /// Defines edit mode in the designer (must be public.)
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(RackBuilderMode), typeof(RackBuilder), 
            new PropertyMetadata(OnModeChanged));

        /// <summary>
        /// Defines "Custom Rack N" in the designer (must be public.)
        /// </summary>
        public static readonly DependencyProperty TemplateNameProperty = DependencyProperty.Register("TemplateName", typeof(string), typeof(RackBuilder));

        /// <summary>
        /// Defines product selection in the designer (must be public.)
        /// </summary>
        public static readonly DependencyProperty ProductsAllSameProperty = DependencyProperty.Register("ProductsAllSame", typeof(bool), typeof(RackBuilder));

        /// <summary>
        /// Defines model selection in the designer (must be public.)
        /// </summary>
        public static readonly DependencyProperty ModelsAllSameProperty = DependencyProperty.Register("ModelsAllSame", typeof(bool), typeof(RackBuilder));

        private const string EditDevicesText = "Choose number of amplifiers and type for each amplifier";
        private const string EditModelsText = "Select the amplifier model for each amplifier in the rack";
        private const string EditBandpassesText = "Select the bandpass type for each channel on each amplifier in the rack";

        private readonly string _existingName;
        internal readonly string DefaultTemplateName;
        private readonly bool _inInitialization;

        #region Public Properties
        /// <summary>Specifies how this instance is editing the template.</summary>
        public RackBuilderMode Mode
        {
            get
            {
                return (RackBuilderMode)GetValue(ModeProperty);
            }
            set
            {
                SetValue(ModeProperty, value);
            }
        }

        /// <summary>Specifies the name of this template.</summary>
        public string TemplateName
        {
            get
            {
                return (string)GetValue(TemplateNameProperty);
            }
            set
            {
                SetValue(TemplateNameProperty, value);
            }
        }

        /// <summary>
        /// Speciifed if all the products in the rack are the same.
        /// </summary>
        public bool ProductsAllSame
        {
            get
            {
                return (bool)GetValue(ProductsAllSameProperty);
            }
            set
            {
                SetValue(ProductsAllSameProperty, value);
            }
        }

        /// <summary>
        /// Speciifed if all the models in the rack are the same.
        /// </summary>
        public bool ModelsAllSame
        {
            get
            {
                return (bool)GetValue(ModelsAllSameProperty);
            }
            set
            {
                SetValue(ModelsAllSameProperty, value);
            }
        }

        /// <summary>
        /// The collection of slots that make up the rack.
        /// </summary>
        public IList<IRackBuilderSlot> RackSlots { get; private set; }

        /// <summary>
        /// An image of the completed rack (only available after it's been saved.)
        /// </summary>
        public ImageSource RackImage { get; private set; }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Returns if this instance is editing an existing template.
        /// </summary>
        internal bool IsEditingTemplate { get; private set; }
        /// <summary>
        /// Returns if this instance is in the device editing mode.
        /// </summary>
        public bool IsEditingDevices
        {
            get
            {
                return Mode == RackBuilderMode.Devices;
            }
        }
        /// <summary>
        /// Returns if this instance is in the model editing mode.
        /// </summary>
        public bool IsEditingModels
        {
            get
            {
                return Mode == RackBuilderMode.Models;
            }
        }
        /// <summary>
        /// Returns if this instance is in the bandpass editing mode.
        /// </summary>
        public bool IsEditingBandpasses
        {
            get
            {
                return Mode == RackBuilderMode.Bandpasses;
            }
        }
        /// <summary>
        /// Returns if all the models in this rack are valid.
        /// </summary>
        internal bool AreAllModelsValid
        {
            get
            {
                return RackSlots.All(slot => !string.IsNullOrEmpty(slot.AmplifierModel));
            }
        }
        /// <summary>
        /// Returns if all the bandpasses are valid (non-default).
        /// </summary>
        internal bool AreAllBandpassesValid
        {
            get
            {
                return RackSlots.All(slot => slot.Bandpasses.All(bp => bp.Type != BandpassChannelTypes.Unspecified));
            }
        }
        #endregion

        /// <summary>
        /// Creates a new instance of RackBuilder for editing a template.
        /// </summary>
        /// <param name="template"></param>
        public RackBuilder(IRackTemplate template)
        {
            // Set before InitializeComponent so the SelectionChanged raised by setting the count
            // combo below does not resize RackSlots.
            _inInitialization = true;
            if (Application.Current != null)
            {
                Owner = Application.Current.MainWindow;
            }
            TemplateName = template.Name;
            DefaultTemplateName = GetUniqueTemplateName();
            _existingName = template.Name;
            IsEditingTemplate = true;

            RackSlots = new ObservableCollection<IRackBuilderSlot>();
            // Labels are consumed in slot order, then channel order within each slot; the queue
            // must hold at least one label per channel in total, or Dequeue throws.
            var bandpassLabels = new Queue<string>(template.BandpassLabels);
            for (int i = 0; i < template.NumberOfDevices; ++i)
            {
                BitmapImage image = LookupImage(template.ProductNames[i]);
                var slot = new DeviceSlot(template.ProductNames[i], template.AmplifierModels[i], image);
                // set the bandpasses afterwards:
                foreach (var bandpass in slot.Bandpasses)
                {
                    // Enum.Parse throws if a stored label is not a BandpassChannelTypes name.
                    bandpass.Type = (BandpassChannelTypes)Enum.Parse(typeof(BandpassChannelTypes), bandpassLabels.Dequeue());
                }
                RackSlots.Add(slot);
            }
            // Existing templates open straight on the bandpass step; Back still reaches the model
            // and device steps.
            Mode = RackBuilderMode.Bandpasses;
            InitializeComponent();
            NumberOfDevicesComboBox.SelectedItem = template.NumberOfDevices;
            // True only when every slot has the same product; with a single slot this is also
            // true.
            ProductsAllSame = RackSlots.Select(s => s.ProductName).Distinct().Count() == 1;
            // ModelsAllSame starts true, so a model change on one slot spreads to the other slots
            // of that product.
            ModelsAllSame = true;
            _inInitialization = false;
        }


        /// <summary>
        /// Creates a new instance of RackBuilder for creating a new template.
        /// </summary>
        public RackBuilder()
        {
            if (Application.Current != null)
            {
                Owner = Application.Current.MainWindow;
            }
            // Must be set before the count combo is given its first value, or the handler would
            // rebuild slots during construction.
            _inInitialization = true;
            RackSlots = new ObservableCollection<IRackBuilderSlot>();
            // Three slots is the starting rack, and 3 is selected in the count combo below to
            // match.
            AddProductsToRack(3, "I-Tech HD Series", "I-T12000"); // the defact starting state based on company stds
            Mode = RackBuilderMode.Devices;
            // Needs RackTemplateManager to be ready, since it probes existing names.
            DefaultTemplateName = GetUniqueTemplateName();
            InstructionText = EditDevicesText;
            NextButtonText = "Next >";
            InitializeComponent();
            // initialized UI here since it requires non-null values
            NumberOfDevicesComboBox.SelectedItem = 3;
            ProductsAllSame = true;
            ModelsAllSame = true;
            _inInitialization = false;
        }

        /// <summary>
        /// Shows a dialog for editing a rackl template. If the template is changed,
        /// the appropriate TemplateManager will be updated.
        /// </summary>
        public static void OpenForEditing(IRackTemplate template)
        {
            string oldName = template.Name;
            var dialog = new RackBuilder(template);
            // ShowDialog returns null or false on cancel; only a finished wizard replaces the
            // stored template.
            if (dialog.ShowDialog() ?? false)
            {
                var newTemplate = new RackTemplate(dialog);
                // The old name is captured before the dialog so a renamed template replaces the
                // entry it came from.
                RackTemplateManager.Instance.Replace(oldName, newTemplate);
            }
        }

        private static void OnModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RackBuilder rb = obj as RackBuilder;
            if (rb == null)
            {
                return;
            }
            // Mode values are stepped with ++ and --, so Devices, Models and Bandpasses must stay
            // consecutive in that order.
            var newMode = (RackBuilderMode)e.NewValue;
            switch (newMode)
            {
                case RackBuilderMode.Bandpasses:
                    rb.InstructionText = EditBandpassesText;
                    rb.NextButtonText = "Finish";
                    break;
                case RackBuilderMode.Models:
                    rb.InstructionText = EditModelsText;
                    rb.NextButtonText = "Next >";
                    break;
                default:
                    rb.InstructionText = EditDevicesText;
                    rb.NextButtonText = "Next >";
                    break;
            }

            // The model/bandpass pages need the name:
            if (string.IsNullOrEmpty(rb.TemplateName))
            {
                rb.TemplateName = rb.DefaultTemplateName;
            }

            // These are plain CLR properties derived from Mode, so bindings only refresh when
            // notified here.
            rb.OnPropertyChanged("IsEditingDevices");
            rb.OnPropertyChanged("IsEditingModels");
            rb.OnPropertyChanged("IsEditingBandpasses");
            // Re-raising TemplateName re-runs IDataErrorInfo validation, which only checks the
            // name on the bandpass step.
            rb.OnPropertyChanged("TemplateName");
        }

        #region NavigationWindow overrides
        /// <summary>
        /// Determine if we can move to the next mode in the wizard.
        /// </summary>
        protected override bool CanGoForward()
        {
            switch (Mode)
            {
                case RackBuilderMode.Devices:
                    return true;
                case RackBuilderMode.Models:
                    return AreAllModelsValid;
                case RackBuilderMode.Bandpasses:
                    // An empty error string from the indexer means the name passed validation.
                    return AreAllBandpassesValid && string.IsNullOrEmpty(this[TemplateNameProperty.Name]);
                default:
                    TelnetLog.Assert(false, "Invalid editing mode.");
                    return false;
            }
        }

        /// <summary>
        /// Called when moving to the next mode in the wizard.
        /// </summary>
        protected override void GoForward()
        {
            switch (Mode)
            {
                case RackBuilderMode.Bandpasses:
                    // done
                    TemplateName = TemplateName.Trim();
                    // The image is rendered before Close while the visual tree is still live.
                    SaveRackImage();
                    DialogResult = true;
                    Close();
                    break;
                default:
                    // From Devices goes to Models, from Models to Bandpasses; Bandpasses is
                    // handled above.
                    ++Mode;
                    break;
            }
        }

        /// <summary>
        /// Determine if we can move to the previous mode in the wizard.
        /// </summary>
        protected override bool CanGoBack()
        {
            return Mode != RackBuilderMode.Devices;
        }

        /// <summary>
        /// Called when we're moving to the previous mode in the wizard.
        /// </summary>
        protected override void GoBack()
        {
            // CanGoBack stops this on Devices, so Mode never steps below the first value.
            --Mode;
        }
        #endregion

        #region UI Slots
        private void Product_DropDownClosed(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                string productName = combo.SelectedItem as string;
                // With one shared product, picking a product replaces every slot, resetting models
                // to that product's default and bandpasses to new slots.
                if (ProductsAllSame)
                {
                    // replace ALL of the products in the rack
                    string model = DefaultAmplifierModel.Find(productName);
                    BitmapImage image = LookupImage(productName);
                    for (int i = 0, count = RackSlots.Count; i < count; ++i)
                    {
                        // Slots are replaced, not mutated, so the ObservableCollection raises
                        // Replace and the template rebuilds that row.
                        RackSlots[i] = new DeviceSlot(productName, model, image);
                    }
                }
                else
                {
                    // replace only ONE product in the rack
                    int index = FindSlotIndex(combo);
                    // -1 means the combo could not be mapped to a slot; the change is then
                    // ignored.
                    if (index != -1)
                    {
                        string model = DefaultAmplifierModel.Find(productName);
                        BitmapImage image = LookupImage(productName);
                        RackSlots[index] = new DeviceSlot(productName, model, image);
                    }
                }
            }
        }
        private void Model_DropDownClosed(object sender, EventArgs e)
        {
            if (!ModelsAllSame)
            {
                return;
            }
            var combo = sender as ComboBox;
            if (combo != null)
            {
                // replace ALL of the models in the rack
                string model = combo.SelectedItem as string;
                // A -1 index would throw on RackSlots[index] below.
                int index = FindSlotIndex(combo);
                for (int i = 0; i < RackSlots.Count; ++i)
                {
                    // Only slots with the same product as the edited one take the new model; the
                    // edited slot already holds it through the binding.
                    if (index != i && RackSlots[i].ProductName == RackSlots[index].ProductName && RackSlots[i].AmplifierModel != model)
                    {
                        RackSlots[i] = new DeviceSlot(RackSlots[i].ProductName, model, RackSlots[i].DeviceImage);
                    }
                }
            }
        }

        private int FindSlotIndex(ComboBox combo)
        {
            // Items in the rack ItemsControl are hosted in ContentPresenters whose Content is the
            // slot.
            var presenter = combo.TemplatedParent as ContentPresenter;
            if (presenter == null)
            {
                return -1;
            }
            IRackBuilderSlot slot = presenter.Content as DeviceSlot;
            int count = rackItemsCtrl.Items.Count;
            int i;
            for (i = 0; i < rackItemsCtrl.Items.Count; ++i)
            {
                if (rackItemsCtrl.Items[i] == slot)
                {
                    break;
                }
            }
            // Reference equality is used, so duplicate-looking slots are still told apart.
            return i < count ? i : -1;
        }
        #endregion

        #region Misc
        private void TextBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var keypad = new OnScreenKeypad(TemplateName, true, null);
            bool? result = keypad.ShowDialog();
            if (result.HasValue && result.Value)
            {
                TemplateName = keypad.Value;
            }
        }
        private void NumberOfDevicesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the SelectionChanged raised when constructors set the initial count.
            if (_inInitialization)
            {
                return;
            }
            int newSize = (int)e.AddedItems[0];
            int oldSize = RackSlots.Count;
            // adjust array size
            if (newSize > oldSize)
            {
                for (int i = oldSize; i < newSize; ++i)
                {
                    // New slots copy the last slot; oldSize is at least 1 since the combo only
                    // offers 1 to 8 and a rack starts with slots.
                    RackSlots.Add(new DeviceSlot(RackSlots[oldSize - 1])); // insert new copies of the last device
                }
            }
            else
            {
                // Removes from the end so indexes of the remaining slots stay valid; e.g. 5 to 3
                // removes indexes 4 then 3.
                for (int i = oldSize - 1; i >= newSize; --i)
                {
                    RackSlots.RemoveAt(i);
                }
            }
        }
        private BitmapImage LookupImage(string productName)
        {
            // The product name becomes the file name, e.g. "I-Tech HD Series" maps to "I-Tech HD
            // Series.png" in that folder.
            string path = string.Format(@"../Resources/Venue/Tour Manager/{0}.png", productName);
            var uri = new Uri(path, UriKind.Relative);
            return new BitmapImage(uri);
        }
        private void AddProductsToRack(int numberOfDevices, string productName, string amplifierModel)
        {
            RackSlots.Clear();
            // cache common images
            BitmapImage image = LookupImage(productName);
            for (int i = 0; i < numberOfDevices; ++i)
            {
                DeviceSlot slot = new DeviceSlot(productName, amplifierModel, image);
                RackSlots.Add(slot);
            }
        }
        private void SaveRackImage()
        {
            // Measure and Arrange with unbounded size force a layout at natural size, so the
            // render is not clipped by the window.
            RackGrid.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            RackGrid.Arrange(new Rect(RackGrid.DesiredSize));
            RackImage = Utils.RenderToBitmap(RackGrid);
        }
        private string GetUniqueTemplateName()
        {
            string name;
            int suffix = 1;
            do
            {
                // Counts up from 1 until a free name appears, e.g. "Custom Rack 3" when 1 and 2
                // exist.
                name = string.Format("Custom Rack {0}", suffix++);
            }
            while (RackTemplateManager.Instance.Contains(name));
            return name;
        }
        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                return null;
            }
        }
        public string this[string columnName]
        {
            get
            {
                // Only TemplateName is validated; other properties always report no error.
                if (columnName == TemplateNameProperty.Name) // check for nulls first
                {
                    if (TemplateName != null)
                    {
                        // Outside the bandpass step the name always reads as valid.
                        if (Mode == RackBuilderMode.Bandpasses) // ignore when we're still filling in other fields
                        {
                            var invalidChars = Path.GetInvalidFileNameChars();
                            // Looked up on the untrimmed name; invalid file name characters are
                            // refused since the name may be used as a file name.
                            int index = TemplateName.IndexOfAny(invalidChars);
                            string trimmedName = TemplateName.Trim();
                            string trimmedUpperCaseName = trimmedName.ToUpper();

                            string vRackCustomUpper = "VRack4x3500".ToUpper();

                            if (string.IsNullOrEmpty(TemplateName))
                            {
                                return "The name cannot be empty.";
                            }
                            if (string.IsNullOrEmpty(trimmedName))
                            {
                                return "The Custom Rack name cannot just be a whitespace.";
                            }
                            if (index != -1)
                            {
                                string character = TemplateName[index].ToString();
                                return string.Format("The name cannot contain the '{0}' character.", character);
                            }
                            // Reserved names are matched after trimming and ignoring case.
                            if (trimmedUpperCaseName == "VRack12000".ToUpper() 
                                || trimmedUpperCaseName == vRackCustomUpper)
                            {
                                return
                                    "The name cannot be the same as a VRACK";
                            }
                            // The lookup uses the untrimmed name; keeping its own name while
                            // editing is allowed.
                            if (RackTemplateManager.Instance.Contains(TemplateName))
                            {
                                if (IsEditingTemplate && TemplateName.Equals(_existingName))
                                {
                                    return null;
                                }
                                return string.Format("A Custom Rack already exists with the name '{0}.'", TemplateName);
                            }
                        }
                    }
                }
                return null;
            }
        }
        #endregion
    }
}
