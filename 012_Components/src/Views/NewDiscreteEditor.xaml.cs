using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Interfaces;
using Components.ViewModels;


namespace Components.Views
{
    /// <summary>
    /// Interaction logic for NewDiscreteEditor.xaml
    /// </summary>
    public partial class NewDiscreteEditor : Window
    {
        #region Constructors

        /// <summary>
        /// Create a new instance of NewDiscreteEditor using the specified vieModel containing generic collection of IDiscreteItems.
        /// </summary>
        /// <param name="viewModel">Generic collection of IDiscreteItems used to dynamically draw the view.</param>
        public NewDiscreteEditor(IDiscreteItemCollection viewModel)
        {
            // used by Event Handlers
            _viewModel = viewModel;
            // apply to Bindings
            _items = _viewModel.ItemsClone;

            // _items must be set before InitializeComponent, because the XAML binds the ListView
            // to Items.
            InitializeComponent();

            // dynamically assemble the GridView columns.
            PopulateGridViewColumns();

            // add CommandBindings for each of the buttons
            this.CommandBindings.Add(new CommandBinding(_okClick, OK_Click));
            // Each button's command in XAML routes to its handler only through these window-level
            // bindings.
            this.CommandBindings.Add(new CommandBinding(_cancelClick, Cancel_Click));
            this.CommandBindings.Add(new CommandBinding(_addClick, AddItem_Click));
            this.CommandBindings.Add(new CommandBinding(_removeClick, RemoveItem_Click));
            this.CommandBindings.Add(new CommandBinding(_upClick, MoveItemUp_Click));
            this.CommandBindings.Add(new CommandBinding(_downClick, MoveItemDown_Click));
        }

        /// <summary>
        /// Dynamically builds Columns to the GridView based on Attributes in order by Position.
        /// </summary>
        private void PopulateGridViewColumns()
        {
            // A throwaway item, used only to read its attributes and properties.
            var item = _viewModel.CreateEmptyItem();
            
            object[] attributes;

            // get the EditorInvisiblePropertystate
            EditorInVisiblePropertiesAttribute invisiblePropertiesAttr = null;
            attributes = item.GetType().GetCustomAttributes(
                typeof(EditorInVisiblePropertiesAttribute), true);
            // The invisible-properties attribute is used only when exactly one is found; otherwise
            // every property is a candidate.
            if (attributes != null && attributes.Length == 1)
            {
                invisiblePropertiesAttr = attributes[0] as EditorInVisiblePropertiesAttribute;
            }

            // get all the GridViewColumnInfo attr from the class
            List<GridViewColumnInfoAttribute> classAttributes = null;
            attributes = item.GetType().GetCustomAttributes(typeof(GridViewColumnInfoAttribute), true);
            // our comparer that will filter out duplicates based on the Property Name.
            var gridViewColumnInfoComparer = new GridViewColumnInfoAttributeComparer();

            if (attributes != null)
            {
                // Class-level entries without a PropertyName are dropped, and duplicates by name
                // are removed so that Single below finds one match.
                classAttributes = attributes.Cast<GridViewColumnInfoAttribute>().Where(elt => !string.IsNullOrEmpty(elt.PropertyName)).Distinct(gridViewColumnInfoComparer).ToList();
            }

            // get all the properties from our item
            var props = from element in item.GetType().GetProperties().AsEnumerable()
                        where (invisiblePropertiesAttr == null ? true : !invisiblePropertiesAttr.Properties.Contains(element.Name))
                        select element;

            List<PropertyInfo> properties = props.ToList();

            // customAttr is reset each time through the loop, so a property with no attribute
            // gets no column.
            GridViewColumnInfoAttribute customAttr = null;

            // Column order follows reflection order plus each Position, so the same Position can
            // give different layouts as earlier columns are inserted.
            for (int j = 0; j < properties.Count; j++)
            {
                PropertyInfo property = properties[j];
                customAttr = null;

                // A class-level attribute for a property takes precedence over one declared on the
                // property itself.
                if (classAttributes != null && classAttributes.Any(element => element.PropertyName == property.Name))
                {
                    customAttr = classAttributes.Single(element => element.PropertyName == property.Name);
                }
                else
                {
                    attributes = property.GetCustomAttributes(typeof(GridViewColumnInfoAttribute), true);

                    if (attributes != null && attributes.Length > 0)
                    {
                        // Only the first property-level attribute is used when several are
                        // present.
                        customAttr = attributes[0] as GridViewColumnInfoAttribute;
                    }
                }
                
                if (customAttr != null)
                {
                    GridViewColumn column = new GridViewColumn();

                    if (!string.IsNullOrEmpty(customAttr.HeaderName))
                    {
                        column.Header = customAttr.HeaderName;
                    }
                    else
                    {
                        column.Header = property.Name;
                    }
                    

                    // Width comes straight from the attribute, with no check on its value.
                    column.Width = customAttr.Width;

                    // Assumes every resource key is a string; the Cast throws if one is not.
                    var resourceName = this.Resources.Keys.Cast<string>().FirstOrDefault(elt => elt == customAttr.ColumnTemplate);


                    // With no matching resource, the column keeps the GridView default cell
                    // presentation.
                    if (!string.IsNullOrEmpty(resourceName))
                    {
                        // apply appropriate DataTemplate
                        column.CellTemplate = this.Resources[resourceName] as DataTemplate;
                    }

                    // Position is clamped into 0..Count; for example, Position 5 with 2 columns so
                    // far inserts at index 2, the end.
                    int positionIndex;
                    if (customAttr.Position < 0)
                    {
                        positionIndex = 0;
                    }
                    else if (customAttr.Position > GridView.Columns.Count)
                    {
                        positionIndex = GridView.Columns.Count;
                    }
                    else
                    {
                        positionIndex = customAttr.Position;
                    }

                    // insert at the given Position
                    GridView.Columns.Insert(positionIndex, column);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// ObservableCollection of ViewModels.DiscreteItem used to update the ListView.
        /// </summary>
        public ObservableCollection<ViewModels.DiscreteItem> Items
        {
            get
            {
                // The same collection instance is shared with the ListView binding, so Add, Remove
                // and Move update the view directly.
                return _items;
            }
        }

        #endregion

        #region RoutedCommands

        /// <summary>
        /// Accept changes to the items and return result.
        /// </summary>
        public static RoutedUICommand OkClicked
        {
            get
            {
                return _okClick;
            }
        }
        private static readonly RoutedUICommand _okClick = new RoutedUICommand("Accept Changes", "AcceptChanges", typeof(NewDiscreteEditor));

        /// <summary>
        /// Cancel changes to the itmes and return result.
        /// </summary>
        public static RoutedUICommand CancelClicked
        {
            get
            {
                return _cancelClick;
            }
        }
        private static readonly RoutedUICommand _cancelClick = new RoutedUICommand("Cancel Changes", "CancelChanges", typeof(NewDiscreteEditor));

        /// <summary>
        /// Add a new item to the ObservableCollection of IDiscreteItem.
        /// </summary>
        public static RoutedUICommand AddClicked
        {
            get
            {
                return _addClick;
            }
        }
        private static readonly RoutedUICommand _addClick = new RoutedUICommand("Add Item", "AddItem", typeof(NewDiscreteEditor));

        /// <summary>
        /// Remove an item from the ObservableCollection of IDiscreteItem.
        /// </summary>
        public static RoutedUICommand RemoveClicked
        {
            get
            {
                return _removeClick;
            }
        }
        private static readonly RoutedUICommand _removeClick = new RoutedUICommand("Remove Item", "RemoveItem", typeof(NewDiscreteEditor));

        /// <summary>
        /// Move the selected item up -- which has the effect of moving it in the ObservableCollection.
        /// </summary>
        public static RoutedUICommand UpClicked
        {
            get
            {
                return _upClick;
            }
        }
        private static readonly RoutedUICommand _upClick = new RoutedUICommand("Move Item Up", "MoveItemUp", typeof(NewDiscreteEditor));

        /// <summary>
        /// Move the selected item down -- which has the effect of moving it in the ObservableCollection.
        /// </summary>
        public static RoutedUICommand DownClicked
        {
            get
            {
                return _downClick;
            }
        }
        private static readonly RoutedUICommand _downClick = new RoutedUICommand("Move Item Down", "MoveItemDown", typeof(NewDiscreteEditor));

        #endregion

        #region EventHandlers

        /// <summary>
        /// Accept any changes to the ObservableCollection of IDiscreteItem and close editor.
        /// </summary>
        /// <param name="sender">The object where the Event is listening.</param>
        /// <param name="e">Event arguments.</param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Edits work on ItemsClone and reach the view model only here; Cancel and the close
            // button discard them.
            _viewModel.UpdateItems(_items);
            Close();
        }

        /// <summary>
        /// Cancel changes to the ObservableCollection of IDiscreteItem and close editor.
        /// </summary>
        /// <param name="sender">The object where the Event is listening.</param>
        /// <param name="e">Event arguments.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Add a new item to the end of the ObservableCollection of IDiscreteItem.
        /// </summary>
        /// <param name="sender">The object where the Event is listening.</param>
        /// <param name="e">Event arguments.</param>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            // New items go at the end, made the same way as the template item used for columns.
            Items.Add(_viewModel.CreateEmptyItem());
        }

        /// <summary>
        /// Remove the selected item from the ObservableCollection of IDiscreteItem.
        /// </summary>
        /// <param name="sender">The object where the Event is listening.</param>
        /// <param name="e">Event arguments.</param>
        private void RemoveItem_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the cast gives null, and removing null from the collection
            // does nothing.
            Items.Remove(this.DiscreteListView.SelectedItem as ViewModels.DiscreteItem);
        }

        /// <summary>
        /// Move the selected item up one position in the ObservableCollection of IDiscreteItem.
        /// </summary>
        /// <param name="sender">The object where the Event is listening.</param>
        /// <param name="e">Event arguments.</param>
        private void MoveItemUp_Click(object sender, RoutedEventArgs e)
        {
            var selectedIndex = DiscreteListView.SelectedIndex;
            if (selectedIndex != -1)
            {
                // At index 0 the move is onto itself and leaves the order unchanged; -1 means no
                // selection.
                Items.Move(selectedIndex, selectedIndex == 0 ? selectedIndex : selectedIndex - 1);
            }
        }

        /// <summary>
        /// Move the selected item down one position in the ObservableCollection of IDiscreteItem.
        /// </summary>
        /// <param name="sender">The object where the Event is listening.</param>
        /// <param name="e">Event arguments.</param>
        private void MoveItemDown_Click(object sender, RoutedEventArgs e)
        {
            var selectedIndex = DiscreteListView.SelectedIndex;
            // The count comes from the ListView, which matches Items because the view binds to it.
            var count = DiscreteListView.Items.Count;
            if (selectedIndex != -1)
            {
                // At the last index the move is onto itself, so it never goes past the end.
                Items.Move(selectedIndex, selectedIndex == count-1 ? selectedIndex : selectedIndex + 1);
            }
        }

        #endregion

        #region Fields

        private Interfaces.IDiscreteItemCollection _viewModel;
        private ObservableCollection<DiscreteItem> _items;

        #endregion
    }
}
