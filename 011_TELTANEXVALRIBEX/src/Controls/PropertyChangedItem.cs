namespace TELTANEX.VALRIBEX.Controls
{
    public class PropertyChangedItem
    {
        /// <summary>
        /// Name of property that's type or collection of types was changed
        /// </summary>
        public string PropertyName;
        /// <summary>
        /// Object initial or old value
        /// </summary>
        public object OldValue;
        /// <summary>
        /// Object new value
        /// </summary>
        public object NewValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedItem"/> class.
        /// </summary>
        /// <param name="name">A name of changed property.</param>
        /// <param name="oldValue">An old value of changed property.</param>
        /// <param name="newValue">An new value of changed property.</param>
        public PropertyChangedItem(string name, object oldValue, object newValue)
        {
            PropertyName = name;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
