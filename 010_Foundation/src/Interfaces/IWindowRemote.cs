namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface to be implemented by a "remote" that provides an interface to be
    /// used in overriding the default behavior of <see cref="IWindowViewModel"/>.
    /// </summary>
    public interface IWindowRemote
    {
        /// <summary>
        /// Causes a Dock <see cref="IWindowViewModel"/> to issue any logic that
        /// it would need to issue when called upon to launch logic to replace what
        /// the default implementation would do.
        /// </summary>
        /// <param name="undoable">Whether or not the <see cref="IWindowViewModel"/>
        /// that was connected to this <see cref="IWindowRemote"/> was a yes for
        /// undoability.</param>
        void Activate(bool undoable);

        /// <summary>
        /// Causes a Dock <see cref="IWindowViewModel"/> to issue any logic that
        /// it would need to issue when called upon to launch logic to replace what
        /// the default implementation would do.
        /// </summary>
        /// <param name="undoable">Whether or not the <see cref="IWindowViewModel"/>
        /// that was connected to this <see cref="IWindowRemote"/> was a yes for
        /// undoability.</param>
        void Deactivate(bool undoable);
    }
}
