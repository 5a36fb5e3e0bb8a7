// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// binding a view to its view model. Named elements are wired by convention: an element named after a method of
// the view model calls it on the element's convention event (guarded by a Can<Name> property when there is one);
// an element named after a property has the convention property of its type bound to it.
using System;
using System.Collections.Generic;
using System.Linq;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        private static readonly ConditionalWeakTable<DependencyObject, object> Bound = new ConditionalWeakTable<DependencyObject, object>();

        static ViewModelBinder()
        {
            Screen.CloseView = CloseView;
        }

        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            var element = view as FrameworkElement;
            if (element != null)
            {
                object boundTo;
                if (!Execute.InDesignMode && !(Bound.TryGetValue(element, out boundTo) && boundTo == viewModel))
                {
                    Bound.Remove(element);
                    Bound.Add(element, viewModel);
                    // A container made for a view (View.IsGenerated) has the conventions of the view it holds.
                    var generated = (bool)element.GetValue(View.IsGeneratedProperty) ? element as ContentControl : null;
                    var root = generated != null && generated.Content is FrameworkElement ? (FrameworkElement)generated.Content : element;
                    var named = BindingScope.GetNamedElements(root).ToList();
                    BindProperties(BindActions(named, viewModel), viewModel);
                }
                element.DataContext = viewModel;
            }

            var viewAware = viewModel as IViewAware;
            if (viewAware == null)
                return;
            viewAware.AttachView(view, context);

            var withLifecycle = viewModel as ViewAware;
            if (withLifecycle == null || element == null)
                return;
            if (element.IsLoaded)
            {
                withLifecycle.ViewLoaded(view);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                element.Loaded -= loaded;
                withLifecycle.ViewLoaded(view);
            };
            element.Loaded += loaded;
        }

        /// <summary>Wires the elements named after methods; returns the others.</summary>
        private static List<FrameworkElement> BindActions(List<FrameworkElement> named, object viewModel)
        {
            var unmatched = new List<FrameworkElement>();
            foreach (var element in named)
            {
                var method = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == element.Name && !m.IsSpecialName && !m.IsGenericMethodDefinition);
                if (method == null)
                {
                    unmatched.Add(element);
                    continue;
                }

                var convention = ConventionManager.GetElementConvention(element.GetType());
                var eventInfo = convention == null || string.IsNullOrEmpty(convention.EventName) ? null : element.GetType().GetEvent(convention.EventName);
                if (eventInfo == null)
                    continue;

                // Only a public bool property named Can<Name> serves as the guard in this stub,
                // unlike Caliburn.Micro, which also accepts a Can<Name> method as the guard of an
                // action.
                var guard = viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.Name == "Can" + method.Name && p.PropertyType == typeof(bool));
                if (guard != null && !ConventionManager.HasBinding(element, UIElement.IsEnabledProperty))
                    element.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Mode = BindingMode.OneWay });

                var action = new ActionCall(viewModel, method, guard, element, convention.ParameterProperty);
                var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters()
                    .Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                var handler = Expression.Lambda(eventInfo.EventHandlerType, Expression.Call(Expression.Constant(action), "Invoke", null), parameters).Compile();
                eventInfo.AddEventHandler(element, handler);
            }
            return unmatched;
        }

        private static void BindProperties(List<FrameworkElement> named, object viewModel)
        {
            foreach (var element in named)
            {
                var property = viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == element.Name);
                var convention = ConventionManager.GetElementConvention(element.GetType());
                if (property == null || convention == null || convention.BindableProperty == null)
                    continue;

                var target = convention.BindableProperty;
                // A view model shown in a content host gets its own view.
                if (target == ContentControl.ContentProperty && !property.PropertyType.IsValueType && property.PropertyType != typeof(string))
                    target = View.ModelProperty;
                if (ConventionManager.HasBinding(element, target))
                    continue;

                // This binding never turns on validation in this stub, unlike Caliburn.Micro,
                // whose conventions set the binding to validate through IDataErrorInfo or
                // INotifyDataErrorInfo when the view model implements them.
                var binding = new Binding(property.Name)
                {
                    Mode = property.CanWrite && property.GetSetMethod() != null && !target.ReadOnly ? BindingMode.TwoWay : BindingMode.OneWay
                };
                if (target == UIElement.VisibilityProperty && property.PropertyType == typeof(bool))
                    binding.Converter = new BooleanToVisibilityConverter();
                if (element is TextBox)
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                element.SetBinding(target, binding);
            }
        }

        /// <summary>
        /// Closes a view through its Close method (a window, with the dialog result when it is shown as a dialog) or its
        /// IsOpen property (a popup); a view without either is closed through a popup or a generated container holding it.
        /// </summary>
        private static bool CloseView(object view, bool? dialogResult)
        {
            var element = view as FrameworkElement;
            var holder = element != null ? element.Parent as FrameworkElement : null;
            if (!Closes(view, dialogResult))
                return holder != null && (holder is Popup || (bool)holder.GetValue(View.IsGeneratedProperty)) && Closes(holder, dialogResult);
            return true;
        }

        private static bool Closes(object view, bool? dialogResult)
        {
            var type = view.GetType();
            var close = type.GetMethod("Close", Type.EmptyTypes);
            if (close != null)
            {
                var result = type.GetProperty("DialogResult");
                if (dialogResult != null && result != null)
                {
                    try
                    {
                        result.SetValue(view, dialogResult, null);
                        return true;
                    }
                    catch (TargetInvocationException)
                    {
                        // not shown as a dialog
                    }
                }
                close.Invoke(view, null);
                return true;
            }

            var isOpen = type.GetProperty("IsOpen");
            if (isOpen == null || isOpen.PropertyType != typeof(bool) || !isOpen.CanWrite)
                return false;
            isOpen.SetValue(view, false, null);
            return true;
        }

        private class ActionCall
        {
            private readonly object _target;
            private readonly MethodInfo _method;
            private readonly PropertyInfo _guard;
            private readonly FrameworkElement _element;
            private readonly string _parameterProperty;

            public ActionCall(object target, MethodInfo method, PropertyInfo guard, FrameworkElement element, string parameterProperty)
            {
                _target = target;
                _method = method;
                _guard = guard;
                _element = element;
                _parameterProperty = parameterProperty;
            }

            /// <summary>A method with one parameter gets the element's convention parameter value.</summary>
            public void Invoke()
            {
                if (_guard != null && !(bool)_guard.GetValue(_target, null))
                    return;

                var parameters = _method.GetParameters();
                var args = parameters.Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                if (parameters.Length == 1 && !string.IsNullOrEmpty(_parameterProperty))
                {
                    var source = _element.GetType().GetProperty(_parameterProperty);
                    var value = source != null ? source.GetValue(_element, null) : null;
                    if (value != null && parameters[0].ParameterType.IsInstanceOfType(value))
                        args[0] = value;
                }
                _method.Invoke(_target, args);
            }
        }
    }

    public static class ConventionManager
    {
        internal class ElementConvention
        {
            public DependencyProperty BindableProperty;
            public string ParameterProperty;
            public string EventName;
        }

        private static readonly Dictionary<Type, ElementConvention> Conventions = new Dictionary<Type, ElementConvention>();

        static ConventionManager()
        {
            AddElementConvention<UIElement>(UIElement.VisibilityProperty, "DataContext", "Loaded");
            AddElementConvention<ContentControl>(ContentControl.ContentProperty, "DataContext", "Loaded");
            AddElementConvention<ButtonBase>(ContentControl.ContentProperty, "DataContext", "Click");
            AddElementConvention<ToggleButton>(ToggleButton.IsCheckedProperty, "IsChecked", "Click");
            AddElementConvention<TextBox>(TextBox.TextProperty, "Text", "TextChanged");
            AddElementConvention<TextBlock>(TextBlock.TextProperty, "Text", "DataContextChanged");
            AddElementConvention<PasswordBox>(null, "Password", "PasswordChanged");
            // ItemsControl and Selector bind only ItemsSource in this stub, unlike Caliburn.Micro,
            // which also gives an ItemsControl without an item template a default one that shows
            // each item's own view, and binds a Selector's SelectedItem to an Active, Selected or
            // Current property named after the singular of the collection.
            AddElementConvention<ItemsControl>(ItemsControl.ItemsSourceProperty, "DataContext", "Loaded");
            AddElementConvention<Selector>(ItemsControl.ItemsSourceProperty, "SelectedItem", "SelectionChanged");
            AddElementConvention<MenuItem>(ItemsControl.ItemsSourceProperty, "DataContext", "Click");
            AddElementConvention<RangeBase>(RangeBase.ValueProperty, "Value", "ValueChanged");
            AddElementConvention<Image>(Image.SourceProperty, "Source", "Loaded");
        }

        /// <summary>
        /// What an element of type T binds by name: the property bound to a view model property (none: null),
        /// the element property passed to a called method, and the event that calls it.
        /// </summary>
        public static void AddElementConvention<T>(DependencyProperty bindableProperty, string parameterProperty, string eventName)
        {
            Conventions[typeof(T)] = new ElementConvention { BindableProperty = bindableProperty, ParameterProperty = parameterProperty, EventName = eventName };
        }

        internal static ElementConvention GetElementConvention(Type elementType)
        {
            for (var type = elementType; type != null; type = type.BaseType)
            {
                ElementConvention convention;
                if (Conventions.TryGetValue(type, out convention))
                    return convention;
            }
            return null;
        }

        public static bool HasBinding(FrameworkElement element, DependencyProperty property)
        {
            return BindingOperations.GetBindingBase(element, property) != null;
        }
    }

    public static class BindingScope
    {
        /// <summary>The named elements of a view, not looking into nested user controls (views of their own).</summary>
        public static Func<DependencyObject, IEnumerable<FrameworkElement>> GetNamedElements = root =>
        {
            var found = new List<FrameworkElement>();
            var queue = new Queue<object>(LogicalTreeHelper.GetChildren(root).Cast<object>());
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                var element = current as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name))
                    found.Add(element);
                if (current is UserControl || !(current is DependencyObject))
                    continue;
                foreach (var child in LogicalTreeHelper.GetChildren((DependencyObject)current))
                    queue.Enqueue(child);
            }
            return found;
        };
    }
}
