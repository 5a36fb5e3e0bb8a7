/*
 * Exposes one settable Name string.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface INameable
    {
        string Name { get; set; }
        
    }
}
