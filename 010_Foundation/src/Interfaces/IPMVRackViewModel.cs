/*
 * Empty marker interface; a type implements it as a tag only.
 */
namespace Foundation.Interfaces
{
    public interface IPMVRackViewModel
    {
    }
}
