namespace TELTANEX.VALRIBEX.Controls
{
    using System;

    /// <summary>
    /// Creates an attribute for indicating the order properties will appear
    /// within the PropertyGrid in the designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PropertyOrderAttribute : Attribute
    {
        /// <summary>
        /// Sorting by this value is left to whatever reads the attribute; this class stores the
        /// number only.
        /// </summary>
        private int order;

        public PropertyOrderAttribute(int order)
        {
            this.order = order;
        }

        public int Order
        {
            get { return order; }
        }
    }
}
