using System.Collections.Generic;
using Foundation;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Gives access to an explicit viewmodel, can be used to allow IBehaviors that AREN'T IVisualBehaviors to get access
    /// to and invoke methods on a viewmodel. For instance, FindDeviceInNavigatorBehavior needed this because
    /// its not a visual behavior, but the behavior itself should be able to manipulate the viewmodel.
    /// </summary>
    public interface IHaveExplicitViewModel
    {
        /// <summary>
        /// Untyped viewmodel reached by non-visual behaviours.
        /// </summary>
        object ViewModel { get; }
    }

    /// <summary>
    /// This interface allows a surface control that is actually a wrapper around another surface control
    /// for animation or some theme reasons, or any other reason to really, to give access to the ViewModels 
    /// of the surface controls inside of them.
    /// </summary>
    public interface IHaveMultipleViewModels
    {
        /// <summary>
        /// Returns the topmost inner viewmodel at the point.
        /// </summary>
        object GetViewModelWithHighestZOrderingAtPoint(System.Windows.Point position);
        System.Collections.Generic.List<object> GetViewModelsInRegion(System.Windows.Rect region);
        /// <summary>
        /// Only the viewmodels at surface level, not nested ones.
        /// </summary>
        System.Collections.Generic.List<object> GetAllSurfaceLevelViewModels();
        System.Collections.Generic.List<object> GetAllViewModelsAtPoint(System.Windows.Point position);
    }
}
