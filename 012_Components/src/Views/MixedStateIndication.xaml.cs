/*
 * Shows a popup beside OwnerControl with one small control per state variable item of the bound
 * multi-parameter view model, so each item's own value can be seen. A mouse press toggles the
 * popup. When it is closed, the press builds the popup content from the DataContext and binds
 * IsOpen one-way to the view model's IsMixedState. When it is open, the press closes it. A handler
 * for the main window's state also closes the popup when that window is minimized. The popup is
 * created once and reused, and its child is replaced on each opening.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Components.Views
{
    /// <summary>
    /// Indicates if this Parameter or one of their children has an unequal value amongst the StateVariableItems.
    /// </summary>
    public partial class MixedStateIndication
    {
        private Popup _mixedStatePopup;
        private Foundation.Interfaces.IStateVariableItemService _sviService;

        /// <summary>Identifies the <see cref="P:OwnerControl" />  dependency property</summary>
        public static readonly DependencyProperty OwnerControlProperty =
            DependencyProperty.Register("OwnerControl", typeof (UIElement), typeof (MixedStateIndication));

        public MixedStateIndication()
        {
            InitializeComponent();

            _mixedStatePopup = new Popup();
            _mixedStatePopup.AllowsTransparency = true;
            _mixedStatePopup.PopupAnimation = PopupAnimation.Fade;
            _mixedStatePopup.Placement = PlacementMode.Right;
            // The service is looked up once here and then used for every item each time the popup
            // content is built.
            _sviService = Utilities.ServiceLocator.Instance.GetService<Foundation.Interfaces.IStateVariableItemService>();
        }

        public UIElement OwnerControl
        {
            get { return (UIElement)GetValue(OwnerControlProperty); }
            set { SetValue(OwnerControlProperty, value); }
        }

        private void MixedState_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The press is ignored entirely while Foundation.ApplicationState.IsPerformanceManager
            // is true.
            if (!Foundation.ApplicationState.IsPerformanceManager)
            {
                if (_mixedStatePopup.IsOpen)
                {
                    _mixedStatePopup.IsOpen = false;
                }
                else
                {
                    var QMultiParameterVm = this.DataContext as ViewModels.QMultiParameterViewModel;

                    CreateMixedStateControls(QMultiParameterVm);

                    var binding = new System.Windows.Data.Binding("IsMixedState");
                    binding.Mode = System.Windows.Data.BindingMode.OneWay;
                    binding.Source = QMultiParameterVm;
                    _mixedStatePopup.PlacementTarget = OwnerControl;
                    // From here the popup's IsOpen follows IsMixedState, so it opens at once only
                    // if the state is mixed and closes by itself once the values agree; setting
                    // IsOpen to false on a later press replaces this binding with a local value,
                    // and the next press binds it again.
                    _mixedStatePopup.SetBinding(Popup.IsOpenProperty, binding);
                }
            }
        }

        /// <summary>
        /// Builds a new StackPanel with one child per entry in StateVariableItems and makes it the
        /// popup's content. The runtime type of viewModel decides the child view, its size and
        /// margin. For example, a QMeterViewModel with 3 items gives a horizontal row of 3
        /// QMeterViews, each 20 by 100.
        /// </summary>
        private void CreateMixedStateControls(ViewModels.QMultiParameterViewModel viewModel)
        {
            var panel = new StackPanel();

            for (int i = 0; i < viewModel.StateVariableItems.Count; i++)
            {
                ViewModels.QMultiParameterViewModel vm = null;
                UserControl view = null;

                if (viewModel is QMeterViewModel)
                {
                    panel.Orientation = Orientation.Horizontal;
                    vm = new QMeterViewModel(new QMeterModel());
                    vm.Size = new Size(20, 100);
                    view = new QMeterView();
                    view.Margin = new Thickness(4, 0, 0, 0);
                }
                else if (viewModel is QSubrangedViewModel)
                {
                    vm = new QSubrangedViewModel(new QSubrangedModel());
                    vm.Size = new Size(100, 24);
                    view = new QFaderView();
                    view.Margin = new Thickness(2, 0, 0, 2);
                }
                else if (viewModel is ViewModels.QListViewModel)
                {
                    vm = new ViewModels.QListViewModel(new QMultiParameterModel());
                    vm.Size = new Size(100, 24);
                    view = new QComboBox();
                    view.Margin = new Thickness(2, 0, 0, 2);
                }
                else if (viewModel is QIndicatorViewModel)
                {
					panel.Orientation = Orientation.Horizontal;
                    vm = new QIndicatorViewModel(new QMultiParameterModel());
                    vm.Size = new Size(16, 16);
                    view = new QLed();
                    view.Margin = new Thickness(2, 4, 2, 4);
                    // These offsets move the popup 2 right and 4 up; they are set on the shared
                    // popup, so they stay in effect for later openings.
                    _mixedStatePopup.HorizontalOffset = 2;
                    _mixedStatePopup.VerticalOffset = -4;
                }

                // Each child gets its own single-item list, built by the service from the i-th
                // source item, so it shows that item's value alone.
                var stateVariableItem = _sviService.MakeStateVariableItem(viewModel.StateVariableItems[i]);
                if (vm != null)
                {
                    vm.StateVariableItems = new System.Collections.Generic.List<Foundation.Interfaces.IStateVariableItem>() { stateVariableItem };
                    view.DataContext = vm;
                }
                panel.Children.Add(view);
            }

            // Assigning Child drops the panel built for any earlier opening.
            this._mixedStatePopup.Child = panel;
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (this._mixedStatePopup.IsOpen && System.Windows.WindowState.Minimized == Application.Current.MainWindow.WindowState)
            {
                this._mixedStatePopup.IsOpen = false;
            }
        }
    }
}
