/*
 * Exposes a single readonly object instance shared by every caller.
 */
namespace Foundation
{
    public static class RibbonComposerNullObjects
    {
        public static readonly object NULL_DATA_CONTEXT = new object();
    }
}
