using System;

namespace Components.Interfaces
{
    /// <summary>
    /// A surface control that runs its system functions when clicked: ClickCommand runs
    /// ClickAction first and then the functions for the state the click leaves.
    /// </summary>
    public interface ISystemFunctionCommand
    {
        System.Windows.Input.ICommand ClickCommand { get; }

        Action ClickAction { get; set; }
    }
}
