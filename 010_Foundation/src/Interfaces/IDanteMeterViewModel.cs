/*
 * An empty interface; implementers satisfy it without writing any members.
 */
namespace Foundation.Interfaces
{
    public interface IDanteMeterViewModel
    {
    }
}
