/*
 * Wraps one menu sub-item together with the view model and method it should call, and works out
 * its enabled state by reflection each time it is read instead of storing it. The view binds
 * DisplayName and IsEnabled. Choosing the item calls RouteActionToViewModel, which asks the guard
 * again before invoking. UpdateViewModelAndMethod points the router at a new target and raises
 * IsEnabled so the view reads the guard again.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Caliburn.Micro;
using Foundation.Interfaces;
using Utilities;

namespace ComposableRibbon
{
    /// <summary>
    /// One sub-item of a menu tool: shows the sub-item's description and, when chosen, calls the
    /// view model's method with it. It is enabled as the view model's guard says: a method or bool
    /// property named "Can" + the method's name; with no guard it is always enabled.
    /// </summary>
    public class SubItemActionRouter : PropertyChangedBase, ISubItemActionRouter
    {
        private readonly object _subItem;

        public SubItemActionRouter(object subItem, object viewModel, MethodInfo methodToFire)
        {
            _subItem = subItem;
            ViewModel = viewModel;
            MethodToFire = methodToFire;

            var enumValue = subItem as Enum;
            // Enum members show their description text; anything else shows Convert.ToString, so a
            // null sub-item shows an empty string.
            DisplayName = enumValue != null ? enumValue.GetDescription() : Convert.ToString(subItem);
        }

        public string DisplayName { get; set; }

        public object ViewModel { get; set; }

        public object UnwrappedObject
        {
            get { return _subItem; }
        }

        public MethodInfo MethodToFire { get; private set; }

        public Image Icon { get; set; }

        public bool IsEnabled
        {
            get
            {
                if (ViewModel == null || MethodToFire == null)
                    return false;

                Type type = ViewModel.GetType();
                string guardName = "Can" + MethodToFire.Name;

                // A guard method counts only if it is a public instance method that returns bool
                // and takes exactly one parameter. It is passed the sub-item and is tried before
                // any property of the same name.
                MethodInfo guardMethod = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == guardName && m.ReturnType == typeof(bool) && m.GetParameters().Length == 1);
                if (guardMethod != null)
                    return (bool)guardMethod.Invoke(ViewModel, new[] { _subItem });

                PropertyInfo guardProperty = type.GetProperty(guardName, BindingFlags.Instance | BindingFlags.Public);
                if (guardProperty != null && guardProperty.PropertyType == typeof(bool))
                    return (bool)guardProperty.GetValue(ViewModel, null);

                return true;
            }
        }

        public void RouteActionToViewModel()
        {
            // The guard is asked again here, so an enabled state the view has not refreshed cannot
            // fire a disabled action.
            if (ViewModel == null || MethodToFire == null || !IsEnabled)
                return;

            // A parameterless method is called with no arguments; otherwise the sub-item is passed
            // as the single argument.
            object[] arguments = MethodToFire.GetParameters().Length == 0 ? new object[0] : new[] { _subItem };
            MethodToFire.Invoke(ViewModel, arguments);
        }

        public void NotifyProperty(string propertyName)
        {
            NotifyOfPropertyChange(propertyName);
        }

        public void UpdateViewModelAndMethod(object viewModel, MethodInfo methodOnViewModel)
        {
            ViewModel = viewModel;
            MethodToFire = methodOnViewModel;
            // IsEnabled is computed, not stored, so only this notification makes the view re-read
            // it against the new target.
            NotifyOfPropertyChange("IsEnabled");
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
