using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// This interface allows things which are both IVenueItems but also use the delete semantics that the program
    /// has built in to take advantage of both venue and non-venue related user expectations about undo, clicking OK,
    /// and the such.
    /// </summary>
    public interface IHavePreDelete
    {
        /// <summary>
        /// Runs before deletion so the usual undo and confirmation flow can apply.
        /// </summary>
        void PreDelete();
    }
}
