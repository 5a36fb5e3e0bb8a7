using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// This view takes the View's main DataModel that provides all of the underlying state (including which objects and what their relationships are)
    /// and translates that into a group of view elements:
    ///     one for the subconfiguration itself (this one)
    ///     another for the one panel of inputs (ISubConfigurationInputView, which contains one ISubConfigurationInput for each input)
    ///     another for the one panel of outputs (ISubConfigurationOutputView, which contains one ISubConfigurationOutput for each output)
    /// </summary>
    public interface ISubConfigurationViewModel : IWirableViewModel
    {
        /// <summary>
        /// Key of the surface that shows the contents of this sub-configuration.
        /// </summary>
        IWireSurfaceScreenKey SubConfigSurfaceKey { get; }

        int NumberOfInputs { get; set; }
        int NumberOfOutputs { get; set; }
        /// <summary>
        /// Creates the input and output panel entries in one step.
        /// </summary>
        void InitializeInputsAndOutpus(int inputs, int outputs);
    }
}
