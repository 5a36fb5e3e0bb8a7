/*
 * Code-behind for the grouping toolbox that passes button clicks, toggle commands, tree selection
 * and visibility changes to GroupingToolboxViewModel. The constructor that takes an
 * IGroupingToolboxViewModel stores it, subscribes to Loaded and loads the XAML. The parameterless
 * constructor does none of these things. The view registers itself with the view model once it is
 * loaded. A preview mouse handler stops clicks on tree items that the view model rejects.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Foundation.Interfaces.PMComponents;
using PMComponents.ViewModels;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for GroupingToolboxView.xaml
    /// </summary>
    public partial class GroupingToolboxView : UserControl, IDisposable
    {
        #region Private Fields
        private readonly GroupingToolboxViewModel _viewModel;
        /// <summary>
        /// A single static command object shared by every instance of the view.
        /// </summary>
        public static RoutedCommand ToggleClickCommand = new RoutedCommand();
        #endregion

        #region Contructors

        public GroupingToolboxView()
        {
        }

        public GroupingToolboxView(IGroupingToolboxViewModel groupingToolboxVM)
        {
            // The as-cast gives null if some other implementation of the interface is passed in.
            _viewModel = groupingToolboxVM as GroupingToolboxViewModel;
            // The view is given to the view model on Loaded rather than here, so the view model
            // sees it only after it has been loaded.
            Loaded += GroupingToolboxView_Loaded;
            InitializeControl();
        }

        private void GroupingToolboxView_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.View = this;
        }

        #endregion

        #region Private Methods

        private void InitializeControl()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The toggle command is disabled while MuteMediator reports a solo selection.
        /// </summary>
        private void CanExecuteToggleClickCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !MuteMediator.Instance.IsSoloSelection;
        }

        private void ExecutedToggleClickCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // OriginalSource is cast to ToggleButton; the view model receives null if the command
            // came from a different kind of element.
            _viewModel.ButtonPressed(e.OriginalSource as ToggleButton, e);
        }

        #region Events Buttons Click

        private void NewBtn_Click( object sender, RoutedEventArgs args )
        {
            _viewModel.OnNew();
        }

        private void EditBtn_Click( object sender, RoutedEventArgs args )
        {
            _viewModel.OnEdit();
        }

        private void DelBtn_Click(object sender, RoutedEventArgs args)
        {
            _viewModel.OnDelete();
        }

        private void DupBtn_Click(object sender, RoutedEventArgs args)
        {
            _viewModel.OnDuplicate();
        }

        private void RenameBtn_Click(object sender, RoutedEventArgs args)
        {
            _viewModel.OnRename();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs args)
        {
            _viewModel.OnOK();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs args)
        {
            _viewModel.OnCancel();
        }

        #endregion

        #region Events when Grouping Toolbox change visility

        /// <summary>
        /// Only hiding the toolbox (NewValue false) resets edit groups mode; becoming visible does
        /// nothing.
        /// </summary>
        private void GroupingToolbox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue == false)
            {
                _viewModel.ResetEditGroupsMode();
            }
        }

        #endregion

        #region TreeView Changes

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _viewModel.TreeSelectionChange(e);
        }

        private void OnItemSelectedTreeView(object sender, RoutedEventArgs e)
        {
            // Selecting any tree item clears the instructions text.
            Instructions.Content = "";
        }

        private void _userGroupCompositeBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The item template is taken from this view's resources only once the composite box
            // has loaded.
            TreeView.ItemTemplate = Resources["GroupingToolboxItemsTemplate"] as DataTemplate;
        }
        #endregion

        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest TreeViewItem. For
        /// example, a click on text inside an item climbs through its parents until it reaches that
        /// item. If the view model says the item's data is not valid, the event is marked handled
        /// so the TreeView never reacts to the press. Clicks outside every item end with a null
        /// element and pass through.
        /// </summary>
        private void TreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = e.OriginalSource as DependencyObject;

            while ((dep != null) && !(dep is TreeViewItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            var item = dep as TreeViewItem;
            if(item != null)
            {
                if(!_viewModel.IsSelectedItemValid(item.DataContext))
                    e.Handled = true;
            }
        }
        #endregion
    }
}
