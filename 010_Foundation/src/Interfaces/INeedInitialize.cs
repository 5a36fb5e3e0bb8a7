/*
 * A single parameterless Initialize method.
 */
namespace Foundation.Interfaces
{
    public interface INeedInitialize
    {
        void Initialize();
    }
}
