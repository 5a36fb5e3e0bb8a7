/*
 * Wraps a PropertyDescriptor behind IPropertyWrapper. Name, get and set all forward to Descriptor,
 * which must be assigned before any of them is used. Order is stored and returned without any
 * other use here.
 */
using System;
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public class PropertyInfoCacheItem : IPropertyWrapper
    {
        public PropertyDescriptor Descriptor { get; set; }
        private Attribute[] _order;
        public Attribute[] Order { get { return _order; } set { _order = value; } }

        public string PropertyName
        {
            get { return Descriptor.Name; }
        }

        public object GetValue(object component)
        {
            return Descriptor.GetValue(component);
        }

        public void SetValue(object component, object newValue)
        {
            Descriptor.SetValue(component, newValue);
        }
    }
}
