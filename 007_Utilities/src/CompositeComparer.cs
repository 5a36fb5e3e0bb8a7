/*
 * Orders compositables so that non-composites come before composites, composites sort by Name
 * using string.CompareTo, and any two non-composites compare equal.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public class CompositeComparer : IComparer<ICompositable>
    {
        public int Compare(ICompositable x, ICompositable y)
        {
            var c1 = x as Composite;
            var c2 = y as Composite;

            if (c1 != null && c2 != null)
            {
                return c1.Name.CompareTo(c2.Name);
            }

            if (c1 == null && c2 != null)
            {
                return -1;
            }

            return c1 == null ? 0 : 1;
        }
    }
}
