using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Only exists for my own ease of use
    /// </summary>
    public interface IHaveDataModel<T>
    {
        /// <summary>
        /// The wrapped data model.
        /// </summary>
        T Model { get; }
    }
}
