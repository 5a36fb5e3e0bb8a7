using System;

namespace Utilities
{
    /// <summary>
    /// Marks a property that can be edited for one selected item only, not for several at once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisallowsMultiSelectionEditingAttribute : Attribute
    {
    }
}
