/*
 * Holds the component, descriptor and both values fixed at construction, so Execute and Unexecute
 * can run any number of times in either order; each returns true unless the descriptor's SetValue
 * throws.
 */
using System.ComponentModel;

namespace Foundation
{
    /// <summary>
    /// Sets a property of an object through its property descriptor; undo sets the old value back.
    /// </summary>
    public class UndoPropertyChange : ICommand
    {
        private readonly object _component;
        private readonly PropertyDescriptor _property;
        private readonly object _oldValue;
        private readonly object _newValue;
        /// <summary>
        /// Only used for the ToString text; the descriptor, not this name, picks the property that
        /// is set.
        /// </summary>
        private readonly string _propertyName;

        public UndoPropertyChange(object component, PropertyDescriptor property, object oldValue, object newValue, string propertyName)
        {
            _component = component;
            _property = property;
            _oldValue = oldValue;
            _newValue = newValue;
            _propertyName = propertyName;
        }

        public bool Execute()
        {
            _property.SetValue(_component, _newValue);
            return true;
        }

        public bool Unexecute()
        {
            _property.SetValue(_component, _oldValue);
            return true;
        }

        public override string ToString()
        {
            // A null old or new value shows as empty text here.
            return string.Format("Change {0} from {1} to {2}", _propertyName, _oldValue, _newValue);
        }
    }
}
