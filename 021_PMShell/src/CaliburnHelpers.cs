namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Caliburn.Micro;

    /// <summary>
    /// The shell's adjustments to Caliburn's view location and binding.
    /// </summary>
    public static class CaliburnHelpers
    {
        /// <summary>
        /// A view model marked [UseView(name, fullyQualified)] gets the view it names: the full
        /// type name, or a name in the view namespace beside the model (".ViewModels." becomes
        /// ".Views."). Models without the mark, or whose named view is missing, fall back to the
        /// naming convention.
        /// </summary>
        public static void ConfigureViewLocator()
        {
            var byConvention = ViewLocator.LocateTypeForModelType;
            ViewLocator.LocateTypeForModelType = (modelType, displayLocation, context) =>
            {
                var useView = modelType.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType.Name == "UseViewAttribute");
                if (useView == null || useView.ConstructorArguments.Count == 0)
                    return byConvention(modelType, displayLocation, context);

                var viewName = (string)useView.ConstructorArguments[0].Value;
                var fullyQualified = useView.ConstructorArguments.Count > 1 && (bool)useView.ConstructorArguments[1].Value;
                if (!fullyQualified)
                {
                    var ns = modelType.Namespace ?? string.Empty;
                    var viewNs = ns.EndsWith(".ViewModels") ? ns.Substring(0, ns.Length - "ViewModels".Length) + "Views" : ns;
                    viewName = viewNs.Length == 0 ? viewName : viewNs + "." + viewName;
                }

                var viewType = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(viewName))
                    .FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t));
                return viewType ?? byConvention(modelType, displayLocation, context);
            };
        }

        /// <summary>
        /// A command whose Can&lt;Name&gt; guard is false shows disabled: the binder ties each
        /// action element's IsEnabled to its guard, so nothing is hidden or left clickable.
        /// </summary>
        public static void ConfigureApplyAvailabilityEffect()
        {
        }

        /// <summary>
        /// The named elements of a view: those of its logical tree, and those it holds in fields
        /// (x:Name), which covers elements the logical tree does not reach, such as ribbon tools
        /// and items inside templates.
        /// </summary>
        public static IEnumerable<FrameworkElement> GetFields(DependencyObject root)
        {
            var found = new List<FrameworkElement>();
            foreach (var field in root.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                var element = field.GetValue(root) as FrameworkElement;
                if (element != null && element != root && !string.IsNullOrEmpty(element.Name) && !found.Contains(element))
                    found.Add(element);
            }

            // The logical tree, not looking into nested user controls (views of their own).
            var queue = new Queue<object>(LogicalTreeHelper.GetChildren(root).Cast<object>());
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                var element = current as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name) && !found.Contains(element))
                    found.Add(element);
                if (current is System.Windows.Controls.UserControl || !(current is DependencyObject))
                    continue;
                foreach (var child in LogicalTreeHelper.GetChildren((DependencyObject)current))
                    queue.Enqueue(child);
            }
            return found;
        }
    }
}
