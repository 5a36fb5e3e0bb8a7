/*
 * Adds no bindings; it only takes the kernel's event aggregator and uses it to create the
 * access-control manager instance.
 */
using PMAccessControl;
using Ninject;
using Ninject.Modules;
using Foundation;
using Caliburn.Micro;

namespace PMShell.Modules
{
    public class PMToolsModule : NinjectModule
    {
        public override void Load()
        {
            IEventAggregator eventAggregator = Kernel.Get<IEventAggregator>();
            PMAccessControlManager.CreateInstance(eventAggregator);
        }


    }
}
