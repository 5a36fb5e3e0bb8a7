/*
 * Hooks a DataGrid's column auto-generation so each generated column takes its header from the
 * property's DisplayName attribute and a star width from its StarSize attribute. Properties
 * without a usable display name get no column at all. Both lookups accept either a
 * PropertyDescriptor or a PropertyInfo, because the event supplies the property through an
 * object-typed field.
 */
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.ComponentModel;
using Foundation;
using Foundation.Attributes;

namespace Utilities.Behaviors
{
    /// <summary>
    /// Define column size/width as a fraction of the available area.  Sizing is approximate because of borders etc.
    /// </summary>
    public class DataGridAutoGenerateColumnBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.AssociatedObject.AutoGeneratingColumn += OnAutoGeneratingColumn;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.AutoGeneratingColumn -= OnAutoGeneratingColumn;
        }

        /// <summary>
        /// A missing or empty display name cancels the column. Star widths split the grid's spare
        /// width in proportion: two columns sized 1 and 3 get about a quarter and three quarters of
        /// it.
        /// </summary>
        protected void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            string columnNameString = GetPropertyDisplayName(e.PropertyDescriptor);
            double columnSize = GetPropertyStarSize(e.PropertyDescriptor);

            if (!string.IsNullOrEmpty(columnNameString))
            {
                e.Column.Header = columnNameString;
                e.Column.Width = new DataGridLength(columnSize, DataGridLengthUnitType.Star);
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The PropertyDescriptor attribute indexer can return the attribute type's Default
        /// instance when the property has none, so Default counts as no name. Any other descriptor
        /// type returns null, which cancels the column.
        /// </summary>
        protected static string GetPropertyDisplayName(object descriptor)
        {
            var pd = descriptor as PropertyDescriptor;
            if (pd != null)
            {
                // Check for DisplayName attribute and set the column header accordingly
                var displayName = pd.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
                // The comparison is by reference against the shared Default instance. A separately
                // built attribute with an empty name passes here, and the IsNullOrEmpty check
                // cancels its column later.
                if (displayName != null && displayName != DisplayNameAttribute.Default)
                {
                    return displayName.DisplayName;
                }
            }
            else
            {
                var pi = descriptor as PropertyInfo;
                if (pi != null)
                {
                    // Check for DisplayName attribute on the property and set the column header accordingly
                    object[] attributes = pi.GetCustomAttributes(typeof(DisplayNameAttribute), true);
                    // GetCustomAttributes is asked to include inherited attributes, and the first
                    // non-default one found wins.
                    foreach (object attribute in attributes)
                    {
                        var displayName = attribute as DisplayNameAttribute;
                        if (displayName != null && displayName != DisplayNameAttribute.Default)
                        {
                            return displayName.DisplayName;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the same lookup as GetPropertyDisplayName, but a missing attribute falls back to
        /// the default size instead of null, so every kept column gets a width.
        /// </summary>
        protected static double GetPropertyStarSize(object descriptor)
        {
            var pd = descriptor as PropertyDescriptor;
            if (pd != null)
            {
                // Check for star size attribute and set the column size accordingly
                var starSize = pd.Attributes[typeof(StarSizeAttribute)] as StarSizeAttribute;
                if (starSize != null && starSize != StarSizeAttribute.Default)
                {
                    return starSize.Size;
                }
            }
            else
            {
                var pi = descriptor as PropertyInfo;
                if (pi != null)
                {
                    // Check for star size attribute on the property and set the column size accordingly
                    object[] attributes = pi.GetCustomAttributes(typeof(StarSizeAttribute), true);
                    foreach (object attribute in attributes)
                    {
                        var starSize = attribute as StarSizeAttribute;
                        if (starSize != null && starSize != StarSizeAttribute.Default)
                        {
                            return starSize.Size;
                        }
                    }
                }
            }
            return StarSizeAttribute.Default.Size;
        }
    }
}
