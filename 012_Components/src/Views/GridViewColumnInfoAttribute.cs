using System;
using System.Collections.Generic;

namespace Components.Views
{
    /// <summary>
    /// Describes the discrete-items editor column that shows a property: header, width, cell
    /// template (a resource key of the editor) and position. On a class it names the property it
    /// describes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class GridViewColumnInfoAttribute : Attribute
    {
        public string PropertyName { get; set; }
        public string HeaderName { get; set; }
        public double Width { get; set; }
        public string ColumnTemplate { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// Class-level column attributes are the same when they describe the same property.
    /// </summary>
    public class GridViewColumnInfoAttributeComparer : IEqualityComparer<GridViewColumnInfoAttribute>
    {
        public bool Equals(GridViewColumnInfoAttribute x, GridViewColumnInfoAttribute y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && x.PropertyName == y.PropertyName);
        }

        public int GetHashCode(GridViewColumnInfoAttribute obj)
        {
            return obj.PropertyName == null ? 0 : obj.PropertyName.GetHashCode();
        }
    }

    /// <summary>
    /// Names the properties that the discrete-items editor shows no column for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class EditorInVisiblePropertiesAttribute : Attribute
    {
        public EditorInVisiblePropertiesAttribute(params string[] properties)
        {
            Properties = new List<string>(properties);
        }

        public List<string> Properties { get; private set; }
    }
}
