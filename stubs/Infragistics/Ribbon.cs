// Stand-in for the Infragistics WPF ribbon (Infragistics.Windows.Ribbon): the ribbon with its tabs,
// contextual tab groups, groups, tools, application menu and gallery, written from this
// program's calls. Each tool is the WPF control it resembles, showing its image and caption.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Themes;

namespace Infragistics.Windows.Ribbon
{
    public enum RibbonToolSizingMode { ImageOnly, ImageAndTextNormal, ImageAndTextLarge }

    public enum MenuToolButtonType { DropDown, Segmented }

    public enum RibbonPanelVerticalToolAlignment { Default, Top, Center, Bottom }

    public class XamRibbon : Control
    {
        public static readonly DependencyProperty SelectedTabProperty = DependencyProperty.Register(
            "SelectedTab", typeof(RibbonTabItem), typeof(XamRibbon));

        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register(
            "IsMinimized", typeof(bool), typeof(XamRibbon));

        private string _theme;
        private ApplicationMenu _applicationMenu;

        public XamRibbon()
        {
            Tabs.CollectionChanged += (s, e) => UpdateShownTabs();
            ContextualTabGroups.CollectionChanged += (s, e) => UpdateShownTabs();
            ContextualTabGroups.TabsChanged += UpdateShownTabs;

            // Application menu, then the tab strip (whose selected tab shows its groups unless minimized).
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var menu = new FrameworkElementFactory(typeof(ContentPresenter));
            menu.SetValue(DockPanel.DockProperty, Dock.Left);
            menu.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            menu.SetBinding(ContentPresenter.ContentProperty, new Binding("ApplicationMenuHost") { RelativeSource = RelativeSource.TemplatedParent });
            root.AppendChild(menu);
            var tabs = new FrameworkElementFactory(typeof(XamTabControl));
            tabs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ShownTabs") { RelativeSource = RelativeSource.TemplatedParent });
            tabs.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedTab") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            root.AppendChild(tabs);
            Template = new ControlTemplate(typeof(XamRibbon)) { VisualTree = root };
        }

        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();

        public ContextualTabGroupCollection ContextualTabGroups { get; } = new ContextualTabGroupCollection();

        /// <summary>The tabs shown in the tab strip: the ribbon's own, then those of the contextual tab groups.</summary>
        public ObservableCollection<RibbonTabItem> ShownTabs { get; } = new ObservableCollection<RibbonTabItem>();

        /// <summary>
        /// The ribbon's template never places this toolbar, so its items are not shown, unlike the
        /// library, which shows the quick access toolbar with the ribbon.
        /// </summary>
        public QuickAccessToolbar QuickAccessToolbar { get; } = new QuickAccessToolbar();

        public RibbonTabItem SelectedTab
        {
            get { return (RibbonTabItem)GetValue(SelectedTabProperty); }
            set { SetValue(SelectedTabProperty, value); }
        }

        /// <summary>When set, the tab strip shows only the tab headers.</summary>
        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set
            {
                if (value && !AllowMinimize)
                    return;
                SetValue(IsMinimizedProperty, value);
                // Minimizing only hides the groups here; the library shows a minimized ribbon's
                // tab in a popup when its header is clicked.
                foreach(var tab in Tabs)
                    tab.ShowGroups = !value;
            }
        }

        /// <summary>Whether the ribbon may be minimized; while false, IsMinimized cannot be set.</summary>
        public bool AllowMinimize { get; set; } = true;

        public ApplicationMenu ApplicationMenu
        {
            get { return _applicationMenu; }
            set
            {
                _applicationMenu = value;
                var host = new StackPanel { Orientation = Orientation.Horizontal };
                if(value != null)
                {
                    host.Children.Add(new Menu { Items = { value, value.RecentMenu } });
                    var footer = new ContentPresenter();
                    footer.SetBinding(ContentPresenter.ContentProperty, new Binding("FooterToolbar") { Source = value });
                    host.Children.Add(footer);
                }
                ApplicationMenuHost = host;
            }
        }

        public static readonly DependencyProperty ApplicationMenuHostProperty = DependencyProperty.Register(
            "ApplicationMenuHost", typeof(StackPanel), typeof(XamRibbon));

        /// <summary>The menu bar that shows the application menu, used by the template.</summary>
        public StackPanel ApplicationMenuHost
        {
            get { return (StackPanel)GetValue(ApplicationMenuHostProperty); }
            private set { SetValue(ApplicationMenuHostProperty, value); }
        }

        /// <summary>Name of a theme registered with <see cref="ThemeManager"/> for the "Ribbon" group.</summary>
        public string Theme
        {
            get { return _theme; }
            set
            {
                ThemeManager.Apply(this, _theme, value, "Ribbon");
                _theme = value;
            }
        }

        private void UpdateShownTabs()
        {
            // Changed in place, so the selected tab stays selected.
            var shown = Tabs.Concat(ContextualTabGroups.SelectMany(g => g.Tabs)).ToList();
            foreach(var gone in ShownTabs.Except(shown).ToList())
                ShownTabs.Remove(gone);
            for(int i = 0; i < shown.Count; i++)
            {
                shown[i].ShowGroups = !IsMinimized;
                var at = ShownTabs.IndexOf(shown[i]);
                if(at < 0)
                    ShownTabs.Insert(i, shown[i]);
                else if(at != i)
                    ShownTabs.Move(at, i);
            }
        }
    }

    public class QuickAccessToolbar : ItemsControl
    {
    }

    /// <summary>A ribbon tab holding its groups side by side.</summary>
    public class RibbonTabItem : TabItem
    {
        private readonly ItemsControl _groups;

        public RibbonTabItem()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            _groups = new ItemsControl { ItemsSource = RibbonGroups, ItemsPanel = new ItemsPanelTemplate(panel) };
            Content = _groups;
        }

        public ObservableCollection<RibbonGroup> RibbonGroups { get; } = new ObservableCollection<RibbonGroup>();

        public ContextualTabGroup ContextualTabGroup { get; internal set; }

        public bool IsInContextualTabGroup
        {
            get { return ContextualTabGroup != null; }
        }

        internal bool ShowGroups
        {
            set { _groups.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }

    /// <summary>Tabs shown together, all hidden when the group is not visible.</summary>
    public class ContextualTabGroup : DependencyObject
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(ContextualTabGroup), new PropertyMetadata(true, OnIsVisibleChanged));

        public ContextualTabGroup(string key)
        {
            Key = key;
            Tabs.CollectionChanged += (s, e) =>
            {
                foreach(RibbonTabItem tab in e.OldItems ?? new RibbonTabItem[0])
                    tab.ContextualTabGroup = null;
                foreach(RibbonTabItem tab in e.NewItems ?? new RibbonTabItem[0])
                {
                    tab.ContextualTabGroup = this;
                    ApplyVisibility(tab);
                }
                TabsChanged?.Invoke();
            };
        }

        internal event Action TabsChanged;

        public string Key { get; }

        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var group = (ContextualTabGroup)d;
            foreach(var tab in group.Tabs)
                group.ApplyVisibility(tab);
        }

        private void ApplyVisibility(RibbonTabItem tab)
        {
            if(IsVisible) tab.ClearValue(UIElement.VisibilityProperty);
            else tab.Visibility = Visibility.Collapsed;
        }
    }

    public class ContextualTabGroupCollection : ObservableCollection<ContextualTabGroup>
    {
        internal event Action TabsChanged;

        public ContextualTabGroup this[string key]
        {
            get { return this.FirstOrDefault(g => g.Key == key); }
        }

        public bool ContainsKey(string key)
        {
            return this[key] != null;
        }

        public bool Remove(string key)
        {
            var group = this[key];
            return group != null && Remove(group);
        }

        protected override void InsertItem(int index, ContextualTabGroup item)
        {
            base.InsertItem(index, item);
            item.TabsChanged += OnTabsChanged;
        }

        protected override void RemoveItem(int index)
        {
            this[index].TabsChanged -= OnTabsChanged;
            base.RemoveItem(index);
        }

        private void OnTabsChanged()
        {
            TabsChanged?.Invoke();
        }
    }

    /// <summary>A captioned group of tools on a ribbon tab.</summary>
    public class RibbonGroup : HeaderedItemsControl
    {
        public RibbonGroup()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(ToolVerticalWrapPanel)));
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var caption = new FrameworkElementFactory(typeof(ContentPresenter));
            caption.SetValue(DockPanel.DockProperty, Dock.Bottom);
            caption.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            caption.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            root.AppendChild(caption);
            root.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(RibbonGroup)) { VisualTree = root };
        }

        /// <summary>The largest form a tool in the group takes: large image over caption, small image beside it, or image only.</summary>
        public static readonly DependencyProperty MaximumSizeProperty = DependencyProperty.RegisterAttached(
            "MaximumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup),
            new PropertyMetadata(RibbonToolSizingMode.ImageAndTextLarge, ToolContent.Update));

        public static void SetMaximumSize(DependencyObject tool, RibbonToolSizingMode value) => tool.SetValue(MaximumSizeProperty, value);
        public static RibbonToolSizingMode GetMaximumSize(DependencyObject tool) => (RibbonToolSizingMode)tool.GetValue(MaximumSizeProperty);

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }
    }

    /// <summary>The panel of a ribbon group: tools in columns, top to bottom.</summary>
    public class ToolVerticalWrapPanel : WrapPanel
    {
        public ToolVerticalWrapPanel()
        {
            Orientation = Orientation.Vertical;
        }

        public RibbonPanelVerticalToolAlignment VerticalToolAlignment
        {
            get { return _alignment; }
            set
            {
                _alignment = value;
                VerticalAlignment = value == RibbonPanelVerticalToolAlignment.Center ? VerticalAlignment.Center
                    : value == RibbonPanelVerticalToolAlignment.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Top;
            }
        }

        private RibbonPanelVerticalToolAlignment _alignment;
    }

    /// <summary>What a tool shows, by its group's maximum size: its large (or else small) image over its caption, its small image beside it, or its image only.</summary>
    internal static class ToolContent
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.RegisterAttached(
            "Caption", typeof(string), typeof(ToolContent), new PropertyMetadata(null, Update));

        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.RegisterAttached(
            "LargeImage", typeof(ImageSource), typeof(ToolContent), new PropertyMetadata(null, Update));

        public static readonly DependencyProperty SmallImageProperty = DependencyProperty.RegisterAttached(
            "SmallImage", typeof(ImageSource), typeof(ToolContent), new PropertyMetadata(null, Update));

        internal static void Update(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A CheckBoxTool is not among these, so its caption and images are not shown in this
            // stub, while the library's check box tool shows its caption.
            if(!(d is ButtonTool || d is ToggleButtonTool || d is RadioButtonTool || d is MenuToolBase))
                return;
            var size = RibbonGroup.GetMaximumSize(d);
            var large = (ImageSource)d.GetValue(LargeImageProperty);
            var small = (ImageSource)d.GetValue(SmallImageProperty);
            var image = size == RibbonToolSizingMode.ImageAndTextLarge ? large ?? small : small ?? large;
            var caption = size == RibbonToolSizingMode.ImageOnly ? null : (string)d.GetValue(CaptionProperty);
            var content = new StackPanel { Orientation = size == RibbonToolSizingMode.ImageAndTextLarge ? Orientation.Vertical : Orientation.Horizontal };
            if(image != null)
                content.Children.Add(new Image { Source = image, Stretch = Stretch.None });
            if(caption != null)
                content.Children.Add(new AccessText { Text = caption, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
            if(d is HeaderedItemsControl)
                ((HeaderedItemsControl)d).Header = content;
            else
                ((ContentControl)d).Content = content;
        }
    }

    public class ButtonTool : Button
    {
        public string Caption { get { return (string)GetValue(ToolContent.CaptionProperty); } set { SetValue(ToolContent.CaptionProperty, value); } }
        public ImageSource LargeImage { get { return (ImageSource)GetValue(ToolContent.LargeImageProperty); } set { SetValue(ToolContent.LargeImageProperty, value); } }
        public ImageSource SmallImage { get { return (ImageSource)GetValue(ToolContent.SmallImageProperty); } set { SetValue(ToolContent.SmallImageProperty, value); } }
    }

    public class ToggleButtonTool : ToggleButton
    {
        public string Caption { get { return (string)GetValue(ToolContent.CaptionProperty); } set { SetValue(ToolContent.CaptionProperty, value); } }
        public ImageSource LargeImage { get { return (ImageSource)GetValue(ToolContent.LargeImageProperty); } set { SetValue(ToolContent.LargeImageProperty, value); } }
        public ImageSource SmallImage { get { return (ImageSource)GetValue(ToolContent.SmallImageProperty); } set { SetValue(ToolContent.SmallImageProperty, value); } }
    }

    public class RadioButtonTool : RadioButton
    {
        public string Caption { get { return (string)GetValue(ToolContent.CaptionProperty); } set { SetValue(ToolContent.CaptionProperty, value); } }
        public ImageSource LargeImage { get { return (ImageSource)GetValue(ToolContent.LargeImageProperty); } set { SetValue(ToolContent.LargeImageProperty, value); } }
        public ImageSource SmallImage { get { return (ImageSource)GetValue(ToolContent.SmallImageProperty); } set { SetValue(ToolContent.SmallImageProperty, value); } }
    }

    public class CheckBoxTool : CheckBox
    {
        public string Caption { get { return (string)GetValue(ToolContent.CaptionProperty); } set { SetValue(ToolContent.CaptionProperty, value); } }
        public ImageSource LargeImage { get { return (ImageSource)GetValue(ToolContent.LargeImageProperty); } set { SetValue(ToolContent.LargeImageProperty, value); } }
        public ImageSource SmallImage { get { return (ImageSource)GetValue(ToolContent.SmallImageProperty); } set { SetValue(ToolContent.SmallImageProperty, value); } }
    }

    /// <summary>A tool that drops down a menu of items.</summary>
    public class MenuToolBase : MenuItem
    {
        public string Caption { get { return (string)GetValue(ToolContent.CaptionProperty); } set { SetValue(ToolContent.CaptionProperty, value); } }
        public ImageSource LargeImage { get { return (ImageSource)GetValue(ToolContent.LargeImageProperty); } set { SetValue(ToolContent.LargeImageProperty, value); } }
        public ImageSource SmallImage { get { return (ImageSource)GetValue(ToolContent.SmallImageProperty); } set { SetValue(ToolContent.SmallImageProperty, value); } }
    }

    public class MenuTool : MenuToolBase
    {
        /// <summary>
        /// Ignored in this stub, which opens the menu from the whole tool; in the library Segmented
        /// splits the tool into a button and a drop-down arrow.
        /// </summary>
        public MenuToolButtonType ButtonType { get; set; }
    }

    /// <summary>An entry of a menu tool or of the application menu.</summary>
    public class ToolMenuItem : MenuItem
    {
    }

    /// <summary>A tool showing a set of items to choose from.</summary>
    public class GalleryTool : ListBox
    {
    }

    /// <summary>Shows one gallery item.</summary>
    public class GalleryItemPresenter : ContentControl
    {
    }

    /// <summary>
    /// The ribbon's application menu (its entries are its items); the ribbon shows its recent items
    /// as a menu beside it and its footer toolbar after them.
    /// </summary>
    public class ApplicationMenu : MenuItem
    {
        internal readonly MenuItem RecentMenu = new MenuItem();

        public ApplicationMenu()
        {
            RecentMenu.ItemsSource = RecentItems;
            RecentMenu.SetBinding(VisibilityProperty, new Binding("Count")
            {
                Source = RecentItems,
                Converter = new CountToVisibility()
            });
        }

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public ObservableCollection<object> RecentItems { get; } = new ObservableCollection<object>();

        public object RecentItemsHeader
        {
            get { return RecentMenu.Header; }
            set { RecentMenu.Header = value; }
        }

        public DataTemplate RecentItemsHeaderTemplate
        {
            get { return RecentMenu.HeaderTemplate; }
            set { RecentMenu.HeaderTemplate = value; }
        }

        public static readonly DependencyProperty FooterToolbarProperty = DependencyProperty.Register(
            "FooterToolbar", typeof(ApplicationMenuFooterToolbar), typeof(ApplicationMenu));

        public ApplicationMenuFooterToolbar FooterToolbar
        {
            get { return (ApplicationMenuFooterToolbar)GetValue(FooterToolbarProperty); }
            set { SetValue(FooterToolbarProperty, value); }
        }

        private class CountToVisibility : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => throw new NotSupportedException();
        }
    }

    public class ApplicationMenuFooterToolbar : ItemsControl
    {
        public ApplicationMenuFooterToolbar()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }
}
