/*
 * Registers the network synchronisation and go-online services. Most are singletons, while the
 * view model factory and the go-online driver factory are transient.
 */
using Foundation.Interfaces;
using Ninject;
using Ninject.Modules;
using NetworkSynchronization;

namespace PMShell
{
    public class PMNetworkSynchronizationModule : NinjectModule
    {
        public override void Load()
        {
            Bind<INetworkSynchronizationVmFactory>().To<StateMachineViewModelFactory>().InTransientScope();
            Bind<INetworkSynchronizationMediator>().To<PMNetworkSynchronizationMediator>().InSingletonScope();
            Bind<IPMNetworkSyncEvents>().To<PMNetworkSyncEvents>().InSingletonScope();
            Bind<IThreadsafeSynchronizerFactory>().To<ThreadsafeSynchronizerFactory>().InSingletonScope();

            Bind<IRunVenueProcessManager>().To<RunVenueProcessManager>().InSingletonScope();
            // Transient, so each request for either interface builds its own
            // PMGoOnlineDriverFactory; the two interfaces do not share one instance.
            Bind<IPMGoOnlineDriverFactory, IGoOnlineDriverFactory>().To<PMGoOnlineDriverFactory>().InTransientScope();
            Bind<IPMGoOnlineVerification>().To<PMGoOnlineVerificationManager>().InSingletonScope();
        }
    }
}
