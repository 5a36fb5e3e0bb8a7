/*
 * Gives an item a settable ISelectable parent from PMComponents.
 */
namespace Foundation.Interfaces
{
    using global::PMComponents;
    public interface IMyParentHandlesSelection
    {
        ISelectable Parent { get; set; }

    }
}
