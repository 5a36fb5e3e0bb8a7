/*
 * Plain drag-and-drop data holders: a wrapper holding a list of items, each with its source UI
 * element.
 */
using System.Collections.Generic;
using System.Windows;

namespace PMComponents.ViewModels
{
    public class DragDropItem
    {
        public UIElement SourceElement { get; set; }
    }

    public class DragDropWrapper
    {
        public List<DragDropItem> Items { get; set; }       
    }
}
