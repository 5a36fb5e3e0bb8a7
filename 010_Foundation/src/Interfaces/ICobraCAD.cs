/*
 * Declares no methods, properties or events; implementers need write nothing for it.
 */
namespace Foundation.Interfaces
{
    public interface ICobraCAD
    {
    }
}
