/*
 * JSON interface error codes; AutoSaveFailed is the only one.
 */
namespace Foundation.Enumerations
{
    public enum JsonErrorCode
    {
        AutoSaveFailed,
    }
}
