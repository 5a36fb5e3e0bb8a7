/*
 * Lets a view model drive and observe keyboard focus through a two-way attached bool? property.
 * Setting it to true calls Focus, and focus events write the real state back with SetCurrentValue,
 * so the binding stays in place and pushes the change to its source.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Utilities
{
    public static class FocusManagerExtensions
    {
        // Using a DependencyProperty as the backing store for IsFocused.        
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool?), typeof(FocusManagerExtensions), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsFocusedChanged));

        public static bool? GetIsFocused(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool?)element.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject element, bool? value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// d must be a FrameworkElement or the cast throws. The focus handlers are added when the
        /// property leaves its null default, so an element that is never set gets none.
        /// </summary>
        private static void IsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)d;

            if (e.OldValue == null)
            {
                fe.GotKeyboardFocus += FrameworkElement_GotKeyboardFocus;
                fe.LostKeyboardFocus += FrameworkElement_LostKeyboardFocus;
            }

            // A null value is treated like false and does not move focus.
            if ((e.NewValue as bool?) == true)
            {
                fe.Focus(); // Don't care about false values.
            }
        }

        private static void FrameworkElement_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((FrameworkElement)sender).SetCurrentValue(IsFocusedProperty, true);
        }

        /// <summary>
        /// Writing false on focus loss matters: if the value stayed true, a later set to true would
        /// be no change, the callback would not run and focus would not move.
        /// </summary>
        private static void FrameworkElement_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((FrameworkElement)sender).SetCurrentValue(IsFocusedProperty, false);
        }
    }
}
