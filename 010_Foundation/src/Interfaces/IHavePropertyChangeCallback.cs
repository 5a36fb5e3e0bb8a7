/*
 * Callback that receives a changed property's descriptor together with its old and new values.
 */
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public interface IHavePropertyChangeCallback
    {
        void PropertyChanged(PropertyDescriptor property, object oldValue, object newValue);
    }
}
