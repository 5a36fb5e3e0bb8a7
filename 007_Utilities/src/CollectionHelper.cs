using System.Collections.Generic;

namespace Utilities
{
    public static class CollectionHelper
    {
        /// <summary>
        /// The lowest index below max that the used indices do not hold, or max when all are used.
        /// </summary>
        public static ushort GetFirstAvailableIndex(IList<ushort> usedIndices, ushort max)
        {
            var used = new HashSet<ushort>(usedIndices);
            for (ushort index = 0; index < max; index++)
            {
                if (!used.Contains(index))
                {
                    return index;
                }
            }
            return max;
        }
    }
}
