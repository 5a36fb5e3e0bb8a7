/*
 * Routes an action to a view model through a MethodInfo, with a display name, icon and enabled
 * flag. UpdateViewModelAndMethod replaces the target and the method together.
 */
using System.Reflection;
using System.Windows.Controls;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface ISubItemActionRouter : IHaveDisplayName
    {
        object ViewModel { get; set; }
        object UnwrappedObject { get; }
        void RouteActionToViewModel();
        void NotifyProperty(string propertyName);
        MethodInfo MethodToFire { get; }
        Image Icon { get; set; }
        bool IsEnabled { get; }
        void UpdateViewModelAndMethod(object viewModel, MethodInfo methodOnViewModel);
    }
}
