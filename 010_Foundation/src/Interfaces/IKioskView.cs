/*
 * Empty marker interface; ILayer extends it, so every layer carries this tag.
 */
namespace Foundation.Interfaces
{
    public interface IKioskView
    {
    }
}
