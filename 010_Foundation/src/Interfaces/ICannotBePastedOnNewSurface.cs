/*
 * A memberless interface; a type check is all it can offer.
 */
namespace Foundation.Interfaces
{
    public interface ICannotBePastedOnNewSurface
    {
    }
}
