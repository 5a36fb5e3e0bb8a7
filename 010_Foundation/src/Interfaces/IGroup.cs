

namespace Foundation.Interfaces
{
    /// <summary>
    /// The IGroup interface provides a contract for SurfaceItems that can be grouped and ungrouped.
    /// The interface provides two commands that will later drive other functions of the program
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// Groups the current selection.
        /// </summary>
        void GroupCommand();
        /// <summary>
        /// Ungroups the current selection.
        /// </summary>
        void UngroupCommand();
    }
}
