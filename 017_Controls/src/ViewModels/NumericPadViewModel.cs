/*
 * Lets the user pick a device count, either by checking one of the numbered radio buttons in the
 * view or, when the limit is above 24, by entering a value in a separate numeric dialog. Each pick
 * stores the number in Count and closes the screen. OnActivate resets Count to 0 first, so closing
 * without a pick leaves it at 0. MaxCount should be set before activation and before the view
 * loads: OnActivate uses it to enable manual entry and set the dialog's upper bound, and
 * OnViewLoaded uses it to disable buttons labelled above it.
 */
using Caliburn.Micro;
using Controls.Views;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Controls.ViewModels
{
    public class NumericPadViewModel : Screen, IDeviceCount
    {
        #region fields
        /// <summary>
        /// These are the bounds given to the manual entry dialog. MAX_VALUE also seeds MaxCount and
        /// _maxValue.
        /// </summary>
        private const int MIN_VALUE = 1;
        private const int MAX_VALUE = 64;
        private int _count;
        private readonly IWindowGovernor _windowGovernor;
        private NumericPadView _numericPadView;
        #endregion

        #region properties

        public int Count
        {
            get { return _count; }
        }

        public int MaxCount
        {
            get { return _maxCount; }
            set { _maxCount = value; }
        }

        public bool IsEnableManual
        {
            get { return _isEnableManual; }
            set
            {
                _isEnableManual = value;

                NotifyOfPropertyChange("IsEnableManual");
            }
        }

        private bool _isEnableManual = true;
        private int _maxCount = MAX_VALUE;
        /// <summary>
        /// This is the upper bound for the manual dialog. Only OnActivate changes it, and only when
        /// MaxCount exceeds 24; otherwise it keeps its previous value.
        /// </summary>
        private int _maxValue = MAX_VALUE;

        #endregion properties

        public NumericPadViewModel(IWindowGovernor windowGovernor)
        {
            if (windowGovernor == null) throw new ArgumentException("DeviceNumViewModel Constructor");

            DisplayName = "Device Count";

            _windowGovernor = windowGovernor;
        }

        public void OnButtonChecked(object sender, RoutedEventArgs eventArgs)
        {
            RadioButton obj = sender as RadioButton;
            if (obj != null)
            {
                // The button's content is its number as text, so a button showing 8 sets Count to
                // 8.
                _count = Convert.ToInt32(obj.Content.ToString());
                TryClose();
            }
        }

        public void OnManualClick(object sender, RoutedEventArgs eventArgs)
        {
            var viewModel = new NumericTextBoxViewModel(MIN_VALUE, _maxValue);

            _windowGovernor.ShowDialog(viewModel);
            // A null Result means the dialog gave no value, so the pad stays open and Count is
            // unchanged.
            if (viewModel.Result != null)
            {
                _count = (int)viewModel.Result;
                TryClose();
            }
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            _numericPadView = view as NumericPadView;
            Window window = _numericPadView;
            foreach (var button in VisualTreeUtility.FindVisualChildren<RadioButton>(window))
            {
                // Buttons whose label exceeds MaxCount are disabled. With MaxCount 16, the 24
                // button is off and the 8 button stays on.
                button.IsEnabled = int.Parse(button.Content.ToString()) <= MaxCount;
            }
        }


        protected override void OnActivate()
        {
            //Reset Count
            _count = 0;

            // Manual entry is offered only above 24. MaxCount 40 enables it with a dialog range of
            // 1 to 40, while MaxCount 20 disables it.
            if (MaxCount > 24)
            {
                IsEnableManual = true;
                _maxValue = MaxCount;
            }
            else if (MaxCount <= 24)
            {
                IsEnableManual = false;
            }

            base.OnActivate();
        }
    }
}
