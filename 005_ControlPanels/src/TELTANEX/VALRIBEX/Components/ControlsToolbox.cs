/*
 * AddControl collects control registrations in a pending list. ControlAddingComplete turns them
 * into ToolboxItems, sorted by ToolBoxOrder, and puts them in the Basic category. Items are kept
 * in one list per category name, and an item added without a category goes to SelectedCategory.
 * Every overload that takes an IDesignerHost ignores the host and forwards to the host-free
 * version. One selected item is kept, set by SetSelectedToolboxItem and cleared by
 * SelectedToolboxItemUsed or by removing that item; while it is set, SetCursor shows a cross. Drag
 * data counts as a toolbox item when it holds a ToolboxItem directly or matches the clipboard
 * format of a registered creator.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// The toolbox service of the panel designer: the controls that can be placed on a custom panel,
    /// by category, and the item picked for the next placement. Registered controls go to the
    /// "Basic" category in the order of their toolbox order.
    /// </summary>
    public class ControlsToolbox : IToolboxService, IControlAttributeRepository
    {
        private const string BasicCategory = "Basic";

        /// <summary>
        /// Pending registrations: AddControl fills this list and ControlAddingComplete empties it,
        /// so a later ControlAddingComplete only turns controls registered since the previous call
        /// into items.
        /// </summary>
        private readonly List<IControlAttributeInfo> _registeredControls = new List<IControlAttributeInfo>();
        /// <summary>
        /// Maps each category name to its items in the order they were added. A category appears
        /// once an item has been added to it, and it stays even if its list later becomes empty.
        /// </summary>
        private readonly Dictionary<string, List<ToolboxItem>> _categories = new Dictionary<string, List<ToolboxItem>>();
        /// <summary>
        /// One creator per clipboard format; a later AddCreator for the same format replaces the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<string, ToolboxItemCreatorCallback> _creators = new Dictionary<string, ToolboxItemCreatorCallback>();
        /// <summary>
        /// The item the next designer click places; null means clicks select instead of placing.
        /// </summary>
        private ToolboxItem _selectedItem;

        /// <summary>
        /// The panel designer that has the focus and so receives the toolbox's items; null when none has.
        /// </summary>
        public object designForm;

        public ControlsToolbox()
        {
            // Until SelectedCategory is changed, items added without a category land in Basic.
            SelectedCategory = BasicCategory;
        }

        #region IControlAttributeRepository

        public void AddControl(IControlAttributeInfo info)
        {
            _registeredControls.Add(info);
        }

        public void ControlAddingComplete()
        {
            // OrderBy is stable, so controls with equal ToolBoxOrder keep their registration
            // order; for example, A, B and C with orders 2, 1 and 2 come out as B, A, C.
            foreach (IControlAttributeInfo info in _registeredControls.OrderBy(info => info.ToolBoxOrder))
            {
                var item = new ToolboxItem(info.OwningType) { DisplayName = info.ToolBoxName };
                if (info.ToolBoxImage != null)
                    item.Bitmap = new Bitmap(info.ToolBoxImage);
                AddToolboxItem(item, BasicCategory);
            }
            // Without this, the next ControlAddingComplete would build items for these controls
            // again.
            _registeredControls.Clear();
        }

        #endregion

        #region IToolboxService

        /// <summary>
        /// Builds a new collection on each call from the categories that have ever received an
        /// item.
        /// </summary>
        public CategoryNameCollection CategoryNames => new CategoryNameCollection(_categories.Keys.ToArray());

        public string SelectedCategory { get; set; }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format)
        {
            _creators[format] = creator;
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
        {
            AddCreator(creator, format);
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
        {
            AddToolboxItem(toolboxItem);
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
            AddToolboxItem(toolboxItem, category);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem)
        {
            AddToolboxItem(toolboxItem, SelectedCategory);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            List<ToolboxItem> items;
            if (!_categories.TryGetValue(category, out items))
            {
                items = new List<ToolboxItem>();
                _categories.Add(category, items);
            }
            // Duplicates are skipped only within one category; the same item can be added to
            // several categories.
            if (!items.Contains(toolboxItem))
                items.Add(toolboxItem);
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject)
        {
            return DeserializeToolboxItem(serializedObject, null);
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            var data = serializedObject as IDataObject;
            if (data == null)
                return null;
            // A ToolboxItem stored directly takes precedence over any creator.
            if (data.GetDataPresent(typeof(ToolboxItem)))
                return (ToolboxItem)data.GetData(typeof(ToolboxItem));
            // Otherwise the first creator whose format the data holds builds the item. When
            // several formats match, the one chosen follows the dictionary's enumeration order.
            foreach (KeyValuePair<string, ToolboxItemCreatorCallback> creator in _creators)
            {
                if (data.GetDataPresent(creator.Key))
                    return creator.Value(serializedObject, creator.Key);
            }
            return null;
        }

        public ToolboxItem GetSelectedToolboxItem()
        {
            return _selectedItem;
        }

        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
        {
            return _selectedItem;
        }

        public ToolboxItemCollection GetToolboxItems()
        {
            // Flattens every category, so an item placed in two categories appears twice.
            return new ToolboxItemCollection(_categories.Values.SelectMany(items => items).ToArray());
        }

        public ToolboxItemCollection GetToolboxItems(string category)
        {
            List<ToolboxItem> items;
            // An unknown category gives an empty collection instead of an exception.
            return new ToolboxItemCollection(_categories.TryGetValue(category, out items) ? items.ToArray() : new ToolboxItem[0]);
        }

        public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
        {
            return GetToolboxItems();
        }

        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
        {
            return GetToolboxItems(category);
        }

        public bool IsSupported(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject, host);
        }

        public bool IsSupported(object serializedObject, ICollection filterAttributes)
        {
            return IsToolboxItem(serializedObject);
        }

        public bool IsToolboxItem(object serializedObject)
        {
            return IsToolboxItem(serializedObject, null);
        }

        public bool IsToolboxItem(object serializedObject, IDesignerHost host)
        {
            var data = serializedObject as IDataObject;
            // Uses the same two tests as DeserializeToolboxItem: a stored ToolboxItem, or any
            // registered creator format.
            return data != null && (data.GetDataPresent(typeof(ToolboxItem)) || _creators.Keys.Any(format => data.GetDataPresent(format)));
        }

        public void Refresh()
        {
        }

        public void RemoveCreator(string format)
        {
            _creators.Remove(format);
        }

        public void RemoveCreator(string format, IDesignerHost host)
        {
            RemoveCreator(format);
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            // Removes the item from every category, so it can no longer be listed or selected.
            foreach (List<ToolboxItem> items in _categories.Values)
                items.Remove(toolboxItem);
            if (_selectedItem == toolboxItem)
                _selectedItem = null;
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
        {
            List<ToolboxItem> items;
            if (_categories.TryGetValue(category, out items))
                items.Remove(toolboxItem);
            // The selection is cleared only once the item is gone from every category, because it
            // can still be placed from another category.
            if (_selectedItem == toolboxItem && !_categories.Values.Any(list => list.Contains(toolboxItem)))
                _selectedItem = null;
        }

        /// <summary>
        /// The designer placed the selected item: the next click selects again instead of placing.
        /// </summary>
        public void SelectedToolboxItemUsed()
        {
            _selectedItem = null;
        }

        public object SerializeToolboxItem(ToolboxItem toolboxItem)
        {
            // The data is stored under the ToolboxItem type's full name, which is the format
            // GetDataPresent(typeof(ToolboxItem)) checks, so DeserializeToolboxItem reads it back
            // directly.
            return new DataObject(typeof(ToolboxItem).FullName, toolboxItem);
        }

        public bool SetCursor()
        {
            // Returning false leaves the cursor to the designer; with an item selected, the cross
            // marks placement mode.
            if (_selectedItem == null)
                return false;
            Cursor.Current = Cursors.Cross;
            return true;
        }

        public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
        {
            _selectedItem = toolboxItem;
        }

        #endregion
    }
}
