/*
 * Declares no named members, so only its default zero exists.
 */
namespace Foundation.Interfaces
{
    public enum ZipCodeDataType
    {

    }
}
