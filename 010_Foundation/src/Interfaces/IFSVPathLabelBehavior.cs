/*
 * Memberless; implementing types need provide no methods or properties for it.
 */
namespace Foundation.Interfaces
{
    public interface IFSVPathLabelBehavior
    {
    }
}
