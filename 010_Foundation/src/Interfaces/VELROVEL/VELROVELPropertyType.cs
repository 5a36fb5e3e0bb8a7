/*
 * Has one member, AKGHUB, which is also its default zero.
 */
namespace Foundation.Interfaces.VELROVEL
{
    public enum VELROVELPropertyType
    {
        AKGHUB,
    }
}
