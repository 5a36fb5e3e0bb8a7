/*
 * Declares one operation that converts the given form to custom.
 */
namespace Foundation.Interfaces
{
    public interface IConvertToCustomHandler
    {
        void PerformConvertToCustom(IHProFormBase formToConvert);
    }
}
