using System;
using TELTANEX.VALRIBEX.Storage;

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
            var manager = NodeCollectionManager.Instance;
            string className = manager == null || manager.Products == null ? null : manager.Products.GetClassNameFromClassID(classID);
            return className != null && className.Replace(" ", string.Empty).IndexOf("MotionControl", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
