/*
 * A window view model with a parameterless Cleanup method.
 */
using Foundation.Interfaces.Controls;

namespace Foundation.Interfaces
{
    public interface INeedCleanupOnDeactivate : IWindowViewModel
    {
        void Cleanup();        	
    }
}
