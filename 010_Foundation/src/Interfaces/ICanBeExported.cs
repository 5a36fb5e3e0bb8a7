/*
 * Reports whether the object can be exported.
 */
namespace Foundation.Interfaces
{
    public interface ICanBeExported
    {
        bool CanBeExported { get; }
    }
}
