using System;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// The names of the GUI functions, one per GuiFunctionIndexes value and in its order.
    /// </summary>
    public static class AccessControlInfo
    {
        public static readonly string[] GuiFunctionNames = Enum.GetNames(typeof(GuiFunctionIndexes));
    }
}
