/*
 * Empty class whose type locates this assembly's embedded images by namespace.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    class resfinder
    {
        public resfinder()
        {
        }
    }
}
