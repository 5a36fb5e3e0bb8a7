using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.Ribbon;

namespace ComposableRibbon
{
    /// <summary>
    /// Builds the ribbon's tools from their item models. A tool's data context is the item's view
    /// model; a method member runs when the tool is clicked and is enabled by the view model's
    /// "Can" + member name property, where it has one.
    /// </summary>
    public static class RibbonCreationHelper
    {
        private const string LARGE_ICONS = "LargeIcons";
        private const string SMALL_ICONS = "SmallIcons";

        public static T CreateTool<T>(RibbonGroup group, RibbonItemModel item) where T : Control, new()
        {
            var tool = new T();
            SetUpTool(tool, item, true);
            group.Items.Add(tool);
            return tool;
        }

        /// <summary>
        /// A tool whose items are the item's sub-items; choosing one routes it to the view model.
        /// </summary>
        /// <param name="routeOnSelection">a selector routes the sub-item the user selects</param>
        /// <param name="showCaption">the tool shows the item's caption and images</param>
        public static T CreateToolWithItems<T>(RibbonGroup group, RibbonItemModel item, bool routeOnSelection, bool showCaption) where T : ItemsControl, new()
        {
            var tool = new T();
            SetUpTool(tool, item, showCaption);
            tool.DisplayMemberPath = "DisplayName";
            tool.ItemsSource = item.SubItems;

            if (tool is MenuItem)
            {
                var style = new Style(typeof(MenuItem));
                style.Setters.Add(new Setter(UIElement.IsEnabledProperty, new Binding("IsEnabled")));
                style.Setters.Add(new EventSetter(MenuItem.ClickEvent, new RoutedEventHandler(OnSubItemClick)));
                tool.ItemContainerStyle = style;
            }

            var selector = tool as Selector;
            if (selector != null && routeOnSelection)
            {
                selector.SelectionChanged += (sender, e) =>
                {
                    // Selections made while the tool is being built are not the user's choice.
                    var router = selector.SelectedItem as ISubItemActionRouter;
                    if (selector.IsLoaded && router != null)
                        router.RouteActionToViewModel();
                };
            }

            group.Items.Add(tool);
            return tool;
        }

        public static TextBoxWithLabel CreateTextBox(RibbonGroup group, RibbonItemModel item)
        {
            var textBox = new TextBoxWithLabel { DataContext = item.DataContext, ToolTip = item.Content };
            if (item.MemberType == MemberTypes.Property)
                textBox.SetBinding(TextBox.TextProperty, new Binding(item.Name) { Mode = BindingMode.TwoWay });
            group.Items.Add(textBox);
            return textBox;
        }

        public static Separator CreateSeparator(RibbonGroup group, RibbonItemModel item)
        {
            var separator = new Separator { DataContext = item.DataContext };
            group.Items.Add(separator);
            return separator;
        }

        public static ToolMenuItem CreateToolForApplicationMenu(RibbonItemModel item)
        {
            var menuItem = new ToolMenuItem { DataContext = item.DataContext, Header = item.Content };
            if (!string.IsNullOrEmpty(item.ImagePath))
                menuItem.Icon = new Image { Source = MakeRibbonImage(item.ImagePath, SMALL_ICONS) };
            HookAction(menuItem, item);
            return menuItem;
        }

        /// <summary>
        /// The image of the given name in the program's Resources/folder. It is read when first
        /// shown.
        /// </summary>
        public static ImageSource MakeRibbonImage(string imageName, string folder)
        {
            string uriString = string.Format("pack://application:,,,/{0};component/Resources/{1}/{2}.png",
                TeltaNexStrings.AppAssemblyName, folder, imageName);

            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(uriString, UriKind.RelativeOrAbsolute);
            image.CreateOptions = BitmapCreateOptions.DelayCreation;
            image.EndInit();
            return image;
        }

        private static void SetUpTool(Control tool, RibbonItemModel item, bool showCaption)
        {
            tool.DataContext = item.DataContext;
            tool.ToolTip = item.Content;

            if (showCaption)
            {
                PropertyInfo caption = tool.GetType().GetProperty("Caption");
                if (caption != null)
                {
                    caption.SetValue(tool, item.Content, null);
                    if (!string.IsNullOrEmpty(item.ImagePath))
                    {
                        tool.GetType().GetProperty("LargeImage").SetValue(tool, MakeRibbonImage(item.ImagePath, LARGE_ICONS), null);
                        tool.GetType().GetProperty("SmallImage").SetValue(tool, MakeRibbonImage(item.ImagePath, SMALL_ICONS), null);
                    }
                }
                else if (tool is ContentControl)
                    ((ContentControl)tool).Content = item.Content;
                else if (tool is HeaderedItemsControl)
                    ((HeaderedItemsControl)tool).Header = item.Content;
            }

            HookAction(tool, item);
        }

        private static void HookAction(Control tool, RibbonItemModel item)
        {
            // A method whose parameters are all optional runs with their default values.
            var method = item.Member as MethodInfo;
            if (method == null || method.GetParameters().Any(p => !p.IsOptional))
                return;

            string guardName = "Can" + method.Name;
            PropertyInfo guard = item.DeclaringType.GetProperty(guardName);
            if (guard != null && guard.PropertyType == typeof(bool))
                tool.SetBinding(UIElement.IsEnabledProperty, new Binding(guardName));

            RoutedEvent click = tool is MenuItem ? MenuItem.ClickEvent : ButtonBase.ClickEvent;
            tool.AddHandler(click, new RoutedEventHandler((sender, e) =>
            {
                // Clicks of sub-items bubble up through a menu tool; only the tool's own click runs
                // its method, on whichever view model the tool serves now.
                if (e.OriginalSource != tool || tool.DataContext == null)
                    return;
                method.Invoke(tool.DataContext, method.GetParameters().Select(p => p.DefaultValue).ToArray());
            }));
        }

        private static void OnSubItemClick(object sender, RoutedEventArgs e)
        {
            var router = ((FrameworkElement)sender).DataContext as ISubItemActionRouter;
            if (router != null)
            {
                router.RouteActionToViewModel();
                e.Handled = true;
            }
        }
    }
}
