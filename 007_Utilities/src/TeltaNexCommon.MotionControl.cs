using System;
using Foundation.Interfaces;

namespace Utilities
{
    public static partial class TeltaNexCommon
    {
        /// <summary>
        /// True when the class ID is the Motion Control application's: the product of that class
        /// is named for it.
        /// </summary>
        public static bool IsMotionControl(ushort classID)
        {
            var products = ServiceLocator.Instance.GetService<ProductInfoCollection>();
            string className = products == null ? null : products.GetClassNameFromClassID(classID);
            return className != null && className.Replace(" ", string.Empty).IndexOf("MotionControl", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
