/*
 * Declares no members, so its default value is an unnamed zero.
 */
namespace Foundation.Enumerations
{
    public enum TransformOperations
    {

    }
}
