using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// Each panel must implement this to be part of the panel collection.
    /// </summary>
    public interface IPanel
    {
        /// <summary>
        /// Called to set the state of the panel.
        /// </summary>
        /// <param name="panel">NC Panel object that should be inside the panel.</param>
        void SetState(byte[] panel);

        /// <summary>
        /// Called to get the state of the panel. This is called when the panel is saved.
        /// </summary>
        /// <returns>The panel state.</returns>
        byte[] GetState();

        /// <summary>
        /// Gets the form id.
        /// </summary>
        FormId Key {get;}

        /// <summary>
        /// Gets or Sets the name of the panel.
        /// </summary>
        string Name {get; set; }
    }
}
