/*
 * Empty marker interface; implementing it tags a type and adds nothing.
 */
namespace Foundation.Interfaces
{
    public interface ITelnetResponse
    {
    }
}
