namespace Foundation.Interfaces
{
    /// <summary>
    /// Represents an object that makes a decision about whether to allow cut, paste,
    /// and copy commands in the browser.
    /// </summary>
    public interface IGuardClipboardCommands
    {
        /// <summary>
        /// If all the listeners of the GuardCommands event allow a cut parameter, returns true,
        /// otherwise returns false.
        /// </summary>
        bool CanCut { get; }

        /// <summary>
        /// If all the listeners of the GuardCommands event allow a copy, 
        /// returns true, otherwise returns false.
        /// </summary>
        bool CanCopy { get; }

        /// <summary>
        /// If all the listeners of the GuardCommands event allow a paste, 
        /// returns true, otherwise returns false.
        /// </summary>
        bool CanPaste { get; }
    }
}
