using System.Collections;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface that defines the properties that should be hidden in the property editor
    /// 
    /// This is similar to System.ComponentModel.BrowsableAttribute, however:
    /// * We need a way to define the hidden properties in the model (the class doing the hiding)
    /// 
    /// </summary>
    public interface IHiddenProperties
    {
        /// <summary>
        /// Combines the factory list and the dynamic list; use IsHiddenProperty for single checks.
        /// </summary>
        ArrayList HiddenProperties { get; }

        ArrayList FactoryHiddenProperties { get; }

        ArrayList DynamicHiddenProperties { get; }

        bool IsHiddenProperty(string propertyName);
    }
}
