using System.Reflection;
using Foundation.Interfaces;

namespace ComposableRibbon
{
    /// <summary>
    /// Wraps a menu tool's sub-items so that choosing one calls the given method of the view model
    /// with that sub-item.
    /// </summary>
    public interface IActionRouterFactory
    {
        ISubItemActionRouter[] WrapSubItemsInActionRouter(object[] subItems, object viewModel, MethodInfo method);
    }
}
