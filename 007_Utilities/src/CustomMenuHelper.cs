using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Filters the menu items a pane offers by the names a screen supports: null supports all,
    /// an empty list none.
    /// </summary>
    public static class CustomMenuHelper
    {
        public static IList<IMenuItem> GetMenuItems(IList<object> defaultMenuItems, List<string> supportedMenuItems)
        {
            var items = defaultMenuItems ?? new List<object>();
            if (supportedMenuItems != null)
            {
                foreach (var menuItem in items.OfType<MenuItem>())
                {
                    var command = menuItem.Command as RoutedCommand;
                    string name = command != null ? command.Name : menuItem.Name;
                    if (!supportedMenuItems.Contains(name))
                        menuItem.Visibility = Visibility.Collapsed;
                }
            }
            return items.OfType<IMenuItem>().ToList();
        }
    }
}
