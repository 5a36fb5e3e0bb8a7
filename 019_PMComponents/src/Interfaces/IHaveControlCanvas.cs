/*
 * Internal contract for views whose control canvas can be refreshed.
 */
namespace PMComponents.Interfaces
{
    internal interface IHaveControlCanvas
    {
        void RefreshView();
    }
}
