using System.Collections.Generic;
using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// Sort order of the property grid's categories by name; a category registered again takes the
    /// new order, and one never registered sorts after all others.
    /// </summary>
    public class PropertyCategoryRegistry : IPropertyCategoryRegistry
    {
        private readonly Dictionary<string, int> _orders = new Dictionary<string, int>();

        public void RegisterCategory(string name, int order)
        {
            _orders[name] = order;
        }

        public int GetOrder(string name)
        {
            int order;
            return name != null && _orders.TryGetValue(name, out order) ? order : int.MaxValue;
        }
    }
}
