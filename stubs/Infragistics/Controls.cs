// Stand-in for Infragistics WPF shared pieces (Infragistics.Windows.Controls, .Controls.Events,
// .Themes, .DataPresenter and the Utilities helper), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>The first element below the root in the visual tree that is of the type (or derives from it, when allowSubclass).</summary>
        public static DependencyObject GetDescendantFromType(DependencyObject root, Type type, bool allowSubclass)
        {
            for(int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if(child.GetType() == type || (allowSubclass && type.IsInstanceOfType(child)))
                    return child;
                var found = GetDescendantFromType(child, type, allowSubclass);
                if(found != null)
                    return found;
            }
            return null;
        }
    }
}

namespace Infragistics.Windows.Controls
{
    /// <summary>A tab control that shows extra content after its tab headers.</summary>
    public class XamTabControl : TabControl
    {
        public XamTabControl()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var strip = new FrameworkElementFactory(typeof(DockPanel));
            strip.SetValue(DockPanel.DockProperty, Dock.Top);
            var post = new FrameworkElementFactory(typeof(ContentPresenter));
            post.SetValue(DockPanel.DockProperty, Dock.Right);
            post.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(PostTabItemContentProperty));
            strip.AppendChild(post);
            var headers = new FrameworkElementFactory(typeof(TabPanel));
            headers.SetValue(Panel.IsItemsHostProperty, true);
            strip.AppendChild(headers);
            root.AppendChild(strip);
            var selected = new FrameworkElementFactory(typeof(ContentPresenter));
            selected.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(SelectedContentProperty));
            root.AppendChild(selected);
            Template = new ControlTemplate(typeof(XamTabControl)) { VisualTree = root };
        }

        public static readonly DependencyProperty PostTabItemContentProperty = DependencyProperty.Register(
            "PostTabItemContent", typeof(object), typeof(XamTabControl));

        public object PostTabItemContent
        {
            get { return GetValue(PostTabItemContentProperty); }
            set { SetValue(PostTabItemContentProperty, value); }
        }
    }
}

namespace Infragistics.Windows.Controls.Events
{
    public class ExecutingCommandEventArgs : RoutedEventArgs
    {
        public ExecutingCommandEventArgs(RoutedCommand command)
        {
            Command = command;
        }

        public RoutedCommand Command { get; }
        public bool Cancel { get; set; }
    }
}

namespace Infragistics.Windows.Themes
{
    /// <summary>Resource dictionaries registered by theme name and control group; a control's Theme property merges the matching one.</summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, ResourceDictionary> _themes = new Dictionary<string, ResourceDictionary>();

        /// <summary>
        /// Nothing is registered in advance in this stub, so a theme name has an effect only after
        /// Register has been called for it and its group, unlike Infragistics, which ships
        /// ready-made themes that can be named directly.
        /// </summary>
        public static void Register(string theme, string group, ResourceDictionary dictionary)
        {
            _themes[theme + "|" + group] = dictionary;
        }

        internal static void Apply(FrameworkElement element, string oldTheme, string newTheme, string group)
        {
            ResourceDictionary dictionary;
            if(oldTheme != null && _themes.TryGetValue(oldTheme + "|" + group, out dictionary))
                element.Resources.MergedDictionaries.Remove(dictionary);
            if(newTheme != null && _themes.TryGetValue(newTheme + "|" + group, out dictionary))
                element.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>A row of a data presenter, standing for one data item.</summary>
    public class DataRecord
    {
        public DataRecord(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }
    }
}
