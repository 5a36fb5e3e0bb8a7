using System;

namespace Foundation.Extensions
{
    /// <summary>
    /// Names the view of a view model: a full type name when fullyQualified, else a name in the
    /// view namespace beside the model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class UseViewAttribute : Attribute
    {
        public UseViewAttribute(string viewName)
            : this(viewName, false)
        {
        }

        public UseViewAttribute(string viewName, bool fullyQualified)
        {
            ViewName = viewName;
            IsFullyQualifiedName = fullyQualified;
        }

        public string ViewName { get; private set; }
        public bool IsFullyQualifiedName { get; private set; }
    }
}
