using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface for Devices that IHaveDockingPrecedence, and that we want to control
    /// should they should activate, other than just having them customized.
    /// </summary>
    public interface IHaveCustomVisibilityConditions : IWindowViewModel
    {
        /// <summary>
        /// Extra condition that must hold for the window to activate.
        /// </summary>
        bool CustomVisibilityCondition { get; }
    }
}
