// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// finding and creating the view of a view model by name (Foo.ViewModels.BarViewModel -> Foo.Views.BarView, or
// Foo.BarView beside it; with a context, Foo.Views.Bar.<context> first). The type lookup and the whole location can
// be replaced.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        /// <summary>The assemblies searched for views (the bootstrapper's choice).</summary>
        internal static readonly List<Assembly> Assemblies = new List<Assembly>();

        public static Func<Type, DependencyObject, object, Type> LocateTypeForModelType = (modelType, displayLocation, context) =>
        {
            var assemblies = Assemblies.Concat(new[] { modelType.Assembly }).Distinct().ToList();
            return ViewTypeNames(modelType, context)
                .SelectMany(name => assemblies.Select(a => a.GetType(name)))
                .FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t));
        };

        private static UIElement LocateForModelType(Type modelType, DependencyObject displayLocation, object context)
        {
            var viewType = LocateTypeForModelType(modelType, displayLocation, context);
            if (viewType == null)
            {
                LogManager.GetLog(typeof(ViewLocator)).Warn("View not found for {0}.", modelType.FullName);
                return new TextBlock { Text = string.Format("Cannot find view for {0}.", modelType) };
            }
            return GetOrCreateViewType(viewType);
        }

        /// <summary>Reuses the view the model already has for the context when nothing holds it now.</summary>
        public static Func<object, DependencyObject, object, UIElement> LocateForModel = (model, displayLocation, context) =>
        {
            var viewAware = model as IViewAware;
            if (viewAware != null)
            {
                var view = viewAware.GetView(context) as FrameworkElement;
                if (view != null && !(view is Window) && view.Parent == null && VisualTreeHelper.GetParent(view) == null)
                    return view;
            }
            return LocateForModelType(model.GetType(), displayLocation, context);
        };

        /// <summary>The container makes the view where it can (a view may take its view model in its constructor).</summary>
        private static UIElement GetOrCreateViewType(Type viewType)
        {
            var view = IoC.GetAllInstances(viewType).FirstOrDefault() as UIElement ?? (UIElement)Activator.CreateInstance(viewType);
            InitializeComponent(view);
            return view;
        }

        /// <summary>Loads the XAML of a view whose constructor does not (its generated code loads it once only).</summary>
        private static void InitializeComponent(object element)
        {
            var method = element.GetType().GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null)
                method.Invoke(element, null);
        }

        private static IEnumerable<string> ViewTypeNames(Type modelType, object context)
        {
            var name = modelType.FullName;
            var tick = name.IndexOf('`');
            if (tick >= 0)
                name = name.Substring(0, tick);
            if (!name.EndsWith("Model"))
                return Enumerable.Empty<string>();

            var viewName = name.Substring(0, name.Length - "Model".Length);
            if (!viewName.EndsWith("View"))
                viewName += "View";
            var names = new[] { viewName.Replace(".ViewModels.", ".Views."), viewName }.Distinct().ToList();
            if (context == null)
                return names;
            return names.Select(n => n.Substring(0, n.Length - "View".Length) + "." + context).Concat(names);
        }
    }
}
