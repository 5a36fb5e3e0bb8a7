/*
 * Gives a menu item a settable integer position, its only member.
 */
namespace Foundation.Interfaces
{
    public interface IMenuItem
    {
        int Position { get; set; }
        
    }
}
