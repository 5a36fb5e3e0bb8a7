/*
 * Registers the window management services with Ninject as singletons. IWindowGovernor is resolved
 * through the same XamDockAwareWindowManager instance that serves IWindowManager.
 */
using Caliburn.Micro;
using Controls;
using Foundation.Interfaces;
using Ninject.Modules;
using System;

namespace PMShell
{
    public class PMWindowManagementModule : NinjectModule
    {
        /// <summary>
        /// Resolves the IWindowManager singleton from the kernel and casts it with as, so the
        /// result is null if that manager does not implement IWindowGovernor.
        /// </summary>
        static Func<Ninject.Activation.IContext, IWindowGovernor> dut = (context) => context.Kernel.GetService(typeof(IWindowManager)) as IWindowGovernor;

		public override void Load()
		{
			Bind<IWindowManager>().To<XamDockAwareWindowManager>().InSingletonScope();
			Bind<IWindowGovernor>().ToMethod(dut);

            Bind<IWpfDeviceScreenManager>().To<WpfDeviceScreenManager>().InSingletonScope();
            Bind<ICommonRemoteFactory>().To<PMCommonRemoteFactory>().InSingletonScope();
            Bind<INodeWindowHelper>().To<NodeWindowHelper>().InSingletonScope();
            Bind<IParameterlessScreenFactory>().To<PMParameterlessScreenFactory>().InSingletonScope();
			Bind<IDeviceWindowHelper>().To<DeviceWindowHelper>().InSingletonScope();
		}
	}
}
