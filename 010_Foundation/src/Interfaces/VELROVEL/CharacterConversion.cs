/*
 * Declares no named members, so only its default zero exists.
 */
namespace Foundation.Interfaces.VELROVEL
{
    public enum CharacterConversion
    {

    }
}
