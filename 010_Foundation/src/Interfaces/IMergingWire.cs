/*
 * WithEpsilon returns the builder, so a tolerance can be set before the At call that yields a wire
 * model.
 */
namespace Foundation.Interfaces
{
    public interface IMergingWire
    {
        IMergingWire WithEpsilon(double e);
        IWireModel At(IWayPoint pt);
    }
}
