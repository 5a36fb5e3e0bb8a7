/*
 * Reports whether the object can be cut and copied.
 */
namespace Foundation.Interfaces
{
    public interface ICanCutAndCopy
    {
        bool CanCutAndCopy { get; }
    }
}
