using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface to be implemented by any view model that wants to be hosted in docking window panels.
    /// </summary>
    public interface IWindowViewModel : IHaveDockingPrecedence, IScreen
    {
        /// <summary>
        /// Gets the <see cref="IWindowRemote"/> that the window/docking framework
        /// should make contact with when this <see cref="IWindowViewModel"/> is acted upon.
        /// </summary>
        IWindowRemote Remote { get; }

        /// <summary>
        /// Provides a structure for displaying how the default display settings of a WindowViewModel 
        /// used in IWindowGovernor.Find.  If they are null default back to DefaultFrameworkWindowDisplaySettings.
        /// </summary>
        DockManagerSettings DefaultDisplaySettings { get; }
    }
}
