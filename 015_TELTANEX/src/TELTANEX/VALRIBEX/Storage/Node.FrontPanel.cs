namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A device whose front panel can be locked and unlocked from the program.
    /// </summary>
    public interface ILockFrontPanel
    {
        bool FrontPanelIsLocked { get; }
        void LockFrontPanel();
        void UnlockFrontPanel();
    }

    public partial class Node
    {
        /// <summary>
        /// The node's front panel lock; null for a device that has none.
        /// </summary>
        public ILockFrontPanel LockFrontPanelInterface
        {
            get { return this as ILockFrontPanel; }
        }
    }
}
