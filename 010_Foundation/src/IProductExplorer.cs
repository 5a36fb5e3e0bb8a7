/*
 * Exposes a read-only Name beside settable DisplayName and AboutDevice text.
 */
namespace Foundation
{
    public interface IProductExplorer
    {
        string Name { get; }
        string DisplayName { get; set; }
        string AboutDevice { get; set; }
    }
}
