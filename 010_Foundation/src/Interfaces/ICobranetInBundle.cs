/*
 * Receiving Cobranet input bundle that can revert to its default.
 */
namespace Foundation.Interfaces
{
    public interface ICobranetInBundle : ICobranetBundle, IReceivingObject
    {
        void RevertToDefault();
    }
}
