/*
 * Holds read-only values for one parameter on a control port: its key, bump increment and
 * decrement, on and off values, and high and low limits.
 */
namespace Foundation.Interfaces
{
    public interface ICrownControlPortInfoDescriptor
    {
        IVenueElementKey ParameterKey { get; }
        double BumpIncrement { get; }
        double BumpDecrement { get; }
        double OnValue { get; }
        double OffValue { get; }
        double HiLimit { get; }
        double LoLimit { get; }
    }
}
