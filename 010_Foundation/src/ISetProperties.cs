/*
 * Pairs an untyped settable PropertyValue with an int MaximumValue.
 */
namespace Foundation
{
    public interface ISetProperties
    {
        object PropertyValue { get; set; }
        int MaximumValue { get; set; }
    }
}
