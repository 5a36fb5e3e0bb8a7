// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// the attached properties XAML and code use (View.Model puts the located, bound view of a model into its host, the
// view for the host's View.Context when it has one;
// Bind.Model binds an element, such as an item template's, to a model by the naming conventions; Message.Attach calls
// a view model's method on an element's event).
using System;
using System.Linq;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public static class View
    {
        /// <summary>Marks a container (window, pane) made for a view rather than written as one.</summary>
        public static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        /// <summary>The context the host shows its model in: the model's view for that context is located and bound.</summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.RegisterAttached("Context", typeof(object), typeof(View), new PropertyMetadata(null, OnContextChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        public static object GetContext(DependencyObject d)
        {
            return d.GetValue(ContextProperty);
        }

        public static void SetContext(DependencyObject d, object value)
        {
            d.SetValue(ContextProperty, value);
        }

        private static void OnModelChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (Execute.InDesignMode || e.NewValue == e.OldValue)
                return;
            Show(host, e.NewValue);
        }

        private static void OnContextChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (Execute.InDesignMode || Equals(e.NewValue, e.OldValue) || GetModel(host) == null)
                return;
            Show(host, GetModel(host));
        }

        private static void Show(DependencyObject host, object model)
        {
            UIElement view = null;
            if (model != null)
            {
                var context = GetContext(host);
                view = ViewLocator.LocateForModel(model, host, context);
                ViewModelBinder.Bind(model, view, context);
            }
            SetContent(host, view);
        }

        private static void SetContent(DependencyObject host, UIElement view)
        {
            if (host is ContentControl)
                ((ContentControl)host).Content = view;
            else if (host is ContentPresenter)
                ((ContentPresenter)host).Content = view;
            else if (host is Decorator)
                ((Decorator)host).Child = view;
        }
    }

    public static class Bind
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(Bind), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        private static void OnModelChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (!Execute.InDesignMode && e.NewValue != null && e.NewValue != e.OldValue)
                ViewModelBinder.Bind(e.NewValue, element, null);
        }
    }
}

// Message stands apart from the Caliburn.Micro namespace, whose C# users also name WinForms' Message; XAML maps both.
namespace Caliburn.Micro.Platform
{
    /// <summary>
    /// "[Event E] = [Action M($source, $eventArgs)]" (several joined by ';'): when the element raises E, the method M of
    /// the first data context up the element's tree that has it is called; $source is the element, $eventArgs the
    /// event's arguments, any other parameter its text.
    /// </summary>
    public static class Message
    {
        private static readonly Regex Trigger = new Regex(@"\[Event\s+(\w+)\]\s*=\s*\[Action\s+(\w+)\s*(?:\(([^)]*)\))?\]");

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (Execute.InDesignMode || e.NewValue == null)
                return;

            foreach (Match trigger in Trigger.Matches((string)e.NewValue))
            {
                var eventInfo = element.GetType().GetEvent(trigger.Groups[1].Value);
                if (eventInfo == null)
                    continue;
                var method = trigger.Groups[2].Value;
                var parameters = trigger.Groups[3].Value.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
                Action<object> send = eventArgs => Send(element, method, parameters, eventArgs);
                var args = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
                var handler = Expression.Lambda(eventInfo.EventHandlerType,
                    Expression.Invoke(Expression.Constant(send), Expression.Convert(args[args.Length - 1], typeof(object))), args).Compile();
                eventInfo.AddEventHandler(element, handler);
            }
        }

        private static void Send(DependencyObject source, string methodName, string[] parameters, object eventArgs)
        {
            for (var d = source; d != null; d = (d is Visual ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d))
            {
                var target = d is FrameworkElement ? ((FrameworkElement)d).DataContext : null;
                var method = target == null ? null : target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == parameters.Length);
                if (method != null)
                {
                    method.Invoke(target, parameters.Select(p => p == "$eventArgs" ? eventArgs : p == "$source" ? source : (object)p).ToArray());
                    return;
                }
            }
        }
    }
}
