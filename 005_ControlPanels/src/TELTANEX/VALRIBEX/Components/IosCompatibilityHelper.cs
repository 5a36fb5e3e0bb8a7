using System;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using Foundation.Attributes;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// Which toolbox controls a panel for the iOS remote can hold: those with a property that the
    /// remote may change (marked IosFriendly).
    /// </summary>
    public static class IosCompatibilityHelper
    {
        public static bool IsControlTypeIosCompatible(ToolboxItem item)
        {
            Type type = Assembly.Load(item.AssemblyName.Name).GetType(item.TypeName);
            return type != null && type.GetProperties().Any(p => Attribute.IsDefined(p, typeof(IosFriendlyAttribute)));
        }
    }
}
