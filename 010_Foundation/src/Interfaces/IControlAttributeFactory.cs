/*
 * Declares a factory method that returns an IControlAttributeInfo.
 */
namespace Foundation.Interfaces
{
    public interface IControlAttributeFactory
    {
        IControlAttributeInfo CreateControlAttribute();
    }
}
