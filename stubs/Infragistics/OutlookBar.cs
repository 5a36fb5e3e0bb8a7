// Stand-in for the Infragistics WPF outlook bar (Infragistics.Windows.OutlookBar): a stack of
// groups, each a header that selects it and content shown while it is the selected group.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/OutlookBar", "Infragistics.Windows.OutlookBar")]

namespace Infragistics.Windows.OutlookBar
{
    [ContentProperty("Groups")]
    public class XamOutlookBar : Control
    {
        public static readonly DependencyProperty SelectedGroupProperty = DependencyProperty.Register(
            "SelectedGroup", typeof(OutlookBarGroup), typeof(XamOutlookBar), new PropertyMetadata(null, OnSelectedGroupChanged));

        public XamOutlookBar()
        {
            Groups.CollectionChanged += (s, e) =>
            {
                foreach(OutlookBarGroup group in e.OldItems ?? new OutlookBarGroup[0])
                {
                    RemoveLogicalChild(group);
                    if(SelectedGroup == group) SelectedGroup = null;
                }
                foreach(OutlookBarGroup group in e.NewItems ?? new OutlookBarGroup[0])
                {
                    AddLogicalChild(group);
                    if(group.IsSelected || SelectedGroup == null) SelectedGroup = group;
                }
            };
            var items = new FrameworkElementFactory(typeof(ItemsControl));
            items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Groups") { RelativeSource = RelativeSource.TemplatedParent });
            Template = new ControlTemplate(typeof(XamOutlookBar)) { VisualTree = items };
        }

        public ObservableCollection<OutlookBarGroup> Groups { get; } = new ObservableCollection<OutlookBarGroup>();

        public OutlookBarGroup SelectedGroup
        {
            get { return (OutlookBarGroup)GetValue(SelectedGroupProperty); }
            set { SetValue(SelectedGroupProperty, value); }
        }

        protected override System.Collections.IEnumerator LogicalChildren => Groups.GetEnumerator();

        private static void OnSelectedGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach(var group in ((XamOutlookBar)d).Groups)
                group.IsSelected = group == e.NewValue;
        }
    }

    /// <summary>A group of the outlook bar: a header button over content that shows while the group is selected.</summary>
    public class OutlookBarGroup : HeaderedContentControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(OutlookBarGroup), new PropertyMetadata(false, OnIsSelectedChanged));

        public OutlookBarGroup()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(Button));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(ContentProperty, new TemplateBindingExtension(HeaderProperty));
            header.AddHandler(Button.ClickEvent, new RoutedEventHandler((s, e) => ((OutlookBarGroup)((Button)s).TemplatedParent).IsSelected = true));
            root.AppendChild(header);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            // Each group's content shows under its own header here, whereas the library shows the
            // selected group's content in one area above the stacked group headers.
            content.SetBinding(VisibilityProperty, new Binding("IsSelected")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            root.AppendChild(content);
            Template = new ControlTemplate(typeof(OutlookBarGroup)) { VisualTree = root };
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.Property.Name));
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var group = (OutlookBarGroup)d;
            var bar = LogicalTreeHelper.GetParent(group) as XamOutlookBar;
            if((bool)e.NewValue && bar != null)
                bar.SelectedGroup = group;
            else if(!(bool)e.NewValue && bar != null && bar.SelectedGroup == group)
                bar.SelectedGroup = null;
        }
    }
}
