/*
 * Adapts the static PMCompositionRoot singleton to the IContainer interface the bootstrapper uses,
 * forwarding resolve, release and final cleanup calls to it.
 */
namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using Foundation;
    using Foundation.Interfaces;
    using Interfaces;

    class PMCompositionRootContainer : IContainer
    {
        public void Register()
        {
            // Reading Instance builds the root on first access, and the root's constructor
            // registers it.
            var root = PMCompositionRoot.Instance;
        }

        public object GetInstance(Type serviceType, string key)
        {
            TelnetLog.Assert(PMCompositionRoot.Instance.Registered);
            // The key is ignored, and every object resolved here is tracked for the shutdown
            // report.
            return PMCompositionRoot.Instance.Resolve(serviceType, true);
        }

        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return PMCompositionRoot.Instance.GetAllInstances(serviceType);
        }

        public void BuildUp(object instance)
        {
            throw new NotSupportedException();
        }

        public void Release(object instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }

        public void FinalCleanup()
        {
            PMCompositionRoot.DestroyInstance();
        }
    }
}
