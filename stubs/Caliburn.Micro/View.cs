// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// the attached properties XAML and code use (View.Model puts the located, bound view of a model into its host;
// Bind.Model binds an element, such as an item template's, to a model by the naming conventions).
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class View
    {
        /// <summary>Marks a container (window, pane) made for a view rather than written as one.</summary>
        public static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        private static void OnModelChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (Execute.InDesignMode || e.NewValue == e.OldValue)
                return;

            UIElement view = null;
            if (e.NewValue != null)
            {
                view = ViewLocator.LocateForModel(e.NewValue, host, null);
                ViewModelBinder.Bind(e.NewValue, view, null);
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
