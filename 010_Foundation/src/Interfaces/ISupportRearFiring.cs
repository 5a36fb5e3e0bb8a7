/*
 * A settable flag that tells whether an object is rear firing.
 */
namespace Foundation.Interfaces
{
    public interface ISupportRearFiring
    {
        bool IsRearFiring { get; set; }
    }
}
