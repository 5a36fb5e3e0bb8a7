// Stand-in for Infragistics WPF docking (Infragistics.Windows.DockManager): the dock manager, its
// split, tab-group and content panes and the document host, written from this program's calls.
// Docked split panes are laid out around the content, floating ones in their own tool windows.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Themes;

namespace Infragistics.Windows.DockManager
{
    public enum PaneLocation { Unknown, DockedLeft, DockedTop, DockedRight, DockedBottom, Document, Floating, FloatingOnly, Unpinned }

    public enum InitialPaneLocation { DockedLeft, DockedTop, DockedRight, DockedBottom, DockableFloating, FloatingOnly }

    public enum PaneNavigationOrder { ActivationOrder, VisibleOrder }

    public enum PaneCloseAction { HidePane, RemovePane }

    public static class ContentPaneCommands
    {
        public static readonly RoutedCommand Close = new RoutedCommand("Close", typeof(ContentPane));
    }

    /// <summary>Builds the code-made templates that show a pane collection.</summary>
    internal static class PaneTemplates
    {
        /// <summary>The panes of the collection at the path, sharing the space side by side or one above the other.</summary>
        public static ControlTemplate ItemsOf(Type owner, string path, Orientation orientation)
        {
            return new ControlTemplate(owner) { VisualTree = Items(path, orientation, true) };
        }

        public static FrameworkElementFactory Items(string path, Orientation orientation, bool share)
        {
            // Panes here share or stack their space with no splitters between them, so the user
            // cannot resize docked or document panes, unlike Infragistics, where split panes are
            // divided by draggable splitters.
            var panel = new FrameworkElementFactory(share ? typeof(UniformGrid) : typeof(StackPanel));
            if(share)
                panel.SetValue(orientation == Orientation.Horizontal ? UniformGrid.RowsProperty : UniformGrid.ColumnsProperty, 1);
            else
                panel.SetValue(StackPanel.OrientationProperty, orientation);
            var items = new FrameworkElementFactory(typeof(ItemsControl));
            items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(path) { RelativeSource = RelativeSource.TemplatedParent });
            items.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
            return items;
        }

        /// <summary>Keeps the elements of a collection as logical children of its owner.</summary>
        public static ObservableCollection<T> Owned<T>(Action<object> add, Action<object> remove, Func<T, bool> owns = null)
        {
            var collection = new ObservableCollection<T>();
            collection.CollectionChanged += (s, e) =>
            {
                foreach(T item in e.OldItems ?? new T[0])
                    if(owns == null || owns(item)) remove(item);
                foreach(T item in e.NewItems ?? new T[0])
                    if(owns == null || owns(item)) add(item);
            };
            return collection;
        }
    }

    public class XamDockManager : ContentControl
    {
        public static readonly DependencyProperty InitialLocationProperty = DependencyProperty.RegisterAttached(
            "InitialLocation", typeof(InitialPaneLocation), typeof(XamDockManager), new PropertyMetadata(InitialPaneLocation.DockedLeft));

        public static readonly DependencyProperty FloatingSizeProperty = DependencyProperty.RegisterAttached(
            "FloatingSize", typeof(Size), typeof(XamDockManager), new PropertyMetadata(Size.Empty));

        public static readonly DependencyProperty PaneLocationProperty = DependencyProperty.RegisterAttached(
            "PaneLocation", typeof(PaneLocation), typeof(XamDockManager), new PropertyMetadata(PaneLocation.Unknown));

        private readonly Dictionary<SplitPane, Window> _floatingWindows = new Dictionary<SplitPane, Window>();
        private readonly List<ContentPane> _activationOrder = new List<ContentPane>();
        private string _theme;

        public XamDockManager()
        {
            Panes = PaneTemplates.Owned<SplitPane>(AddLogicalChild, RemoveLogicalChild, p => !IsFloating(p));
            Panes.CollectionChanged += OnPanesChanged;

            // The stub lays out each docked side once from InitialLocation and gives no
            // drag-and-drop docking, unlike Infragistics, where the user can drag panes between
            // sides, tab groups, the document area and floating windows.
            var layout = new FrameworkElementFactory(typeof(DockPanel));
            foreach(var dock in new[] { Dock.Left, Dock.Top, Dock.Right, Dock.Bottom })
            {
                var across = dock == Dock.Left || dock == Dock.Right ? Orientation.Horizontal : Orientation.Vertical;
                var side = PaneTemplates.Items("DockedPanes[" + dock + "]", across, false);
                side.SetValue(DockPanel.DockProperty, dock);
                layout.AppendChild(side);
            }
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            layout.AppendChild(content);
            Template = new ControlTemplate(typeof(XamDockManager)) { VisualTree = layout };
        }

        public ObservableCollection<SplitPane> Panes { get; }

        /// <summary>The docked split panes by side, shown by the template.</summary>
        public Dictionary<string, ObservableCollection<SplitPane>> DockedPanes { get; } = new[] { "Left", "Top", "Right", "Bottom" }
            .ToDictionary(d => d, d => new ObservableCollection<SplitPane>());

        public ContentPane ActivePane { get; private set; }

        internal ContentPane ActiveDocument { get; private set; }

        /// <summary>Name of a theme registered with <see cref="ThemeManager"/> for the "DockManager" group.</summary>
        public string Theme
        {
            get { return _theme; }
            set
            {
                ThemeManager.Apply(this, _theme, value, "DockManager");
                _theme = value;
            }
        }

        public static void SetInitialLocation(DependencyObject d, InitialPaneLocation value) => d.SetValue(InitialLocationProperty, value);
        public static InitialPaneLocation GetInitialLocation(DependencyObject d) => (InitialPaneLocation)d.GetValue(InitialLocationProperty);
        public static void SetFloatingSize(DependencyObject d, Size value) => d.SetValue(FloatingSizeProperty, value);
        public static Size GetFloatingSize(DependencyObject d) => (Size)d.GetValue(FloatingSizeProperty);

        /// <summary>Where a split or content pane currently is.</summary>
        public static PaneLocation GetPaneLocation(DependencyObject d)
        {
            var content = d as ContentPane;
            return content != null ? content.PaneLocation : (PaneLocation)d.GetValue(PaneLocationProperty);
        }

        /// <summary>Every content pane of the dock manager, in layout order or most recently activated first.</summary>
        public IEnumerable<ContentPane> GetPanes(PaneNavigationOrder order)
        {
            var host = Content as DocumentContentHost;
            var all = Panes.Concat(host != null ? host.Panes : Enumerable.Empty<SplitPane>()).SelectMany(ContentPanesOf).ToList();
            if(order == PaneNavigationOrder.VisibleOrder)
                return all;
            return all.OrderBy(p => _activationOrder.Contains(p) ? _activationOrder.IndexOf(p) : int.MaxValue).ToList();
        }

        internal static IEnumerable<ContentPane> ContentPanesOf(object element)
        {
            if(element is ContentPane)
                return new[] { (ContentPane)element };
            if(element is SplitPane)
                return ((SplitPane)element).Panes.SelectMany(ContentPanesOf);
            if(element is TabGroupPane)
                return ((TabGroupPane)element).Items.Cast<object>().SelectMany(ContentPanesOf);
            return Enumerable.Empty<ContentPane>();
        }

        internal void OnActivated(ContentPane pane)
        {
            _activationOrder.Remove(pane);
            _activationOrder.Insert(0, pane);
            ActivePane = pane;
            if(pane.PaneLocation == PaneLocation.Document)
                ActiveDocument = pane;
        }

        internal void OnRemoved(ContentPane pane)
        {
            _activationOrder.Remove(pane);
            if(ActivePane == pane) ActivePane = null;
            if(ActiveDocument == pane) ActiveDocument = null;
        }

        protected override System.Collections.IEnumerator LogicalChildren =>
            Panes.Where(p => !IsFloating(p)).Cast<object>().Concat(Content != null ? new[] { Content } : new object[0]).GetEnumerator();

        private static bool IsFloating(SplitPane pane)
        {
            var initial = GetInitialLocation(pane);
            return initial == InitialPaneLocation.DockableFloating || initial == InitialPaneLocation.FloatingOnly;
        }

        private void OnPanesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach(SplitPane pane in e.OldItems ?? new SplitPane[0])
            {
                foreach(var side in DockedPanes.Values)
                    side.Remove(pane);
                Window window;
                if(_floatingWindows.TryGetValue(pane, out window))
                {
                    _floatingWindows.Remove(pane);
                    ((PaneToolWindow)window.Content).Content = null;
                    window.Close();
                }
                pane.ClearValue(PaneLocationProperty);
            }
            foreach(SplitPane pane in e.NewItems ?? new SplitPane[0])
            {
                var initial = GetInitialLocation(pane);
                if(IsFloating(pane))
                {
                    pane.SetValue(PaneLocationProperty, initial == InitialPaneLocation.FloatingOnly ? PaneLocation.FloatingOnly : PaneLocation.Floating);
                    ShowFloating(pane);
                    continue;
                }
                pane.SetValue(PaneLocationProperty, (PaneLocation)Enum.Parse(typeof(PaneLocation), initial.ToString()));
                DockedPanes[initial.ToString().Substring("Docked".Length)].Add(pane);
            }
        }

        private void ShowFloating(SplitPane pane)
        {
            var size = GetFloatingSize(pane);
            var window = new Window
            {
                Content = new PaneToolWindow { Content = pane, DockManager = this },
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false,
                Owner = Window.GetWindow(this),
                SizeToContent = size.IsEmpty ? SizeToContent.WidthAndHeight : SizeToContent.Manual
            };
            if(!size.IsEmpty)
            {
                window.Width = size.Width;
                window.Height = size.Height;
            }
            window.Closing += (s, e) =>
            {
                foreach(var content in ContentPanesOf(pane).ToList())
                    if(!content.Close())
                        e.Cancel = true;
            };
            window.Closed += (s, e) =>
            {
                _floatingWindows.Remove(pane);
                ((PaneToolWindow)window.Content).Content = null;
                Panes.Remove(pane);
            };
            _floatingWindows[pane] = window;
            window.Show();
        }
    }

    /// <summary>The document area of the dock manager (its content): split panes holding tab groups of documents.</summary>
    public class DocumentContentHost : Control
    {
        public DocumentContentHost()
        {
            Panes = PaneTemplates.Owned<SplitPane>(AddLogicalChild, RemoveLogicalChild);
            Panes.CollectionChanged += (s, e) =>
            {
                foreach(SplitPane pane in e.NewItems ?? new SplitPane[0])
                    pane.SetValue(XamDockManager.PaneLocationProperty, PaneLocation.Document);
            };
            Template = PaneTemplates.ItemsOf(typeof(DocumentContentHost), "Panes", Orientation.Horizontal);
        }

        public ObservableCollection<SplitPane> Panes { get; }

        protected override System.Collections.IEnumerator LogicalChildren => Panes.GetEnumerator();
    }

    /// <summary>A run of panes (content panes or tab groups) side by side.</summary>
    public class SplitPane : Control
    {
        public SplitPane()
        {
            Panes = PaneTemplates.Owned<FrameworkElement>(AddLogicalChild, RemoveLogicalChild);
            Template = PaneTemplates.ItemsOf(typeof(SplitPane), "Panes", Orientation.Vertical);
        }

        public ObservableCollection<FrameworkElement> Panes { get; }

        protected override System.Collections.IEnumerator LogicalChildren => Panes.GetEnumerator();
    }

    /// <summary>Content panes shown as tabs, one selected.</summary>
    public class TabGroupPane : TabControl
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var pane = item as ContentPane;
            if(pane == null) return;
            ((FrameworkElement)element).SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Header") { Source = pane });
            ((FrameworkElement)element).SetBinding(VisibilityProperty, new Binding("Visibility") { Source = pane });
        }
    }

    /// <summary>The window that holds a floating split pane.</summary>
    public class PaneToolWindow : ContentControl
    {
        internal XamDockManager DockManager { get; set; }
    }

    /// <summary>A pane with a header and content that can be activated, closed and docked.</summary>
    public class ContentPane : HeaderedContentControl
    {
        public event EventHandler<PaneClosingEventArgs> Closing;
        public event EventHandler<PaneClosedEventArgs> Closed;
        public event EventHandler<ExecutingCommandEventArgs> ExecutingCommand;
        public event EventHandler<PaneOptionsMenuOpeningEventArgs> OptionsMenuOpening;

        /// <summary>
        /// Of these flags and visibilities, only AllowClose is read in this stub (by
        /// ExecuteCommand). The others are kept but change nothing, unlike Infragistics, where they
        /// limit where a pane may be moved and which header buttons and menu items it shows.
        /// </summary>
        public bool AllowClose { get; set; } = true;
        public bool AllowInDocumentHost { get; set; } = true;
        public bool AllowFloatingOnly { get; set; } = true;
        public bool AllowDockingInTabGroup { get; set; } = true;
        public bool AllowDocking { get; set; } = true;
        public bool AllowPinning { get; set; } = true;
        public bool IsPinned { get; set; } = true;
        public Visibility CloseButtonVisibility { get; set; } = Visibility.Visible;
        public Visibility PinButtonVisibility { get; set; } = Visibility.Visible;
        public Visibility WindowPositionMenuVisibility { get; set; } = Visibility.Visible;
        public PaneCloseAction CloseAction { get; set; } = PaneCloseAction.HidePane;

        /// <summary>The location of the split pane that holds this pane; Unpinned when it is docked and not pinned.</summary>
        public PaneLocation PaneLocation
        {
            get
            {
                for(var parent = LogicalTreeHelper.GetParent(this); parent != null; parent = LogicalTreeHelper.GetParent(parent))
                {
                    if(!(parent is SplitPane)) continue;
                    var location = (PaneLocation)parent.GetValue(XamDockManager.PaneLocationProperty);
                    var docked = location >= PaneLocation.DockedLeft && location <= PaneLocation.DockedBottom;
                    // Unpinned is only reported here, and the pane stays laid out in its docked
                    // split pane, unlike Infragistics, which moves an unpinned pane into a tab
                    // along the edge that flies out when chosen.
                    return docked && !IsPinned ? PaneLocation.Unpinned : location;
                }
                return PaneLocation.Unknown;
            }
        }

        public bool IsActiveDocument
        {
            get { return DockManager?.ActiveDocument == this; }
        }

        private XamDockManager DockManager
        {
            get
            {
                for(var current = LogicalTreeHelper.GetParent(this); current != null; current = LogicalTreeHelper.GetParent(current))
                {
                    if(current is XamDockManager)
                        return (XamDockManager)current;
                    if(current is PaneToolWindow)
                        return ((PaneToolWindow)current).DockManager;
                }
                return null;
            }
        }

        /// <summary>Shows the pane, selects its tab and gives it focus; false when it is not in a dock manager or is hidden.</summary>
        public bool Activate()
        {
            var manager = DockManager;
            if(manager == null || Visibility != Visibility.Visible)
                return false;
            var tabs = LogicalTreeHelper.GetParent(this) as TabGroupPane;
            if(tabs != null)
                tabs.SelectedItem = this;
            manager.OnActivated(this);
            Focus();
            return true;
        }

        public void ExecuteCommand(RoutedCommand command)
        {
            var args = new ExecutingCommandEventArgs(command);
            ExecutingCommand?.Invoke(this, args);
            if(args.Cancel)
                return;
            // Only the Close command has an effect in this stub, unlike Infragistics, whose
            // ContentPaneCommands also cover actions such as pinning and floating a pane.
            if(command == ContentPaneCommands.Close && AllowClose)
                Close();
        }

        /// <summary>Raises Closing and, unless cancelled, hides or removes the pane and raises Closed.</summary>
        internal bool Close()
        {
            var closing = new PaneClosingEventArgs();
            Closing?.Invoke(this, closing);
            if(closing.Cancel)
                return false;

            if(CloseAction == PaneCloseAction.RemovePane)
            {
                var manager = DockManager;
                var parent = LogicalTreeHelper.GetParent(this);
                if(parent is TabGroupPane)
                    ((TabGroupPane)parent).Items.Remove(this);
                else if(parent is SplitPane)
                {
                    // A split pane of the dock manager left empty goes too (a floating one closes its window).
                    var split = (SplitPane)parent;
                    split.Panes.Remove(this);
                    if(split.Panes.Count == 0)
                        manager?.Panes.Remove(split);
                }
                manager?.OnRemoved(this);
            }
            else
                Visibility = Visibility.Collapsed;

            Closed?.Invoke(this, new PaneClosedEventArgs());
            return true;
        }

        /// <summary>The pane's options menu: handlers of OptionsMenuOpening fill or clear its items.</summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var args = new PaneOptionsMenuOpeningEventArgs(this);
            OptionsMenuOpening?.Invoke(this, args);
            if(args.Items.Count == 0)
            {
                e.Handled = true;
                return;
            }
            ContextMenu = new ContextMenu { ItemsSource = args.Items.ToList() };
            base.OnContextMenuOpening(e);
        }
    }
}

namespace Infragistics.Windows.DockManager.Events
{
    public class PaneClosingEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class PaneClosedEventArgs : RoutedEventArgs
    {
    }

    public class PaneOptionsMenuOpeningEventArgs : RoutedEventArgs
    {
        public PaneOptionsMenuOpeningEventArgs(object source) : base(null, source) { }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
    }
}
