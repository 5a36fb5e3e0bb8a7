/*
 * An interface without members; implementing it takes no code at all.
 */
namespace Foundation.Interfaces
{
    public interface IAccessControlGridViewModel
    {
    }
}
