/*
 * Declares no members; implementing it puts no obligations on a type.
 */
namespace Foundation.Interfaces
{
    public interface IAVBMeterViewModel
    {
    }
}
