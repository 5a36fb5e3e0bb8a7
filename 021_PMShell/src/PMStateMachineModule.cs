/*
 * Registers the mode state machine, its builder, navigator, restriction keeper, event aggregators
 * and mode association collections as kernel-wide singletons. Only the two restriction classes are
 * transient.
 */
using Foundation.Interfaces;
using ModeManager;
using Ninject;
using Ninject.Modules;
using Utilities;


namespace PMShell
{
    public class PMStateMachineModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IStateMachine>().To<StateMachine>().InSingletonScope();
            Bind<IModeChangedEventAggregator>().To<ModeChangedEventAggregator>().InSingletonScope();
            Bind<IRestrictionChangedEventAggregator>().To<RestrictionChangedEventAggregator>().InSingletonScope();
            // ModeBindingProvider is requested by its concrete type, so it is bound to itself and
            // still shared.
            Bind<ModeBindingProvider>().ToSelf().InSingletonScope();
            Bind<IModeToScreenAssociationCollection>().To<ModeToScreenAssociationCollection>().InSingletonScope();
            Bind<IModeToFilterAssociationCollection>().To<ModeToFilterAssociationCollection>().InSingletonScope();

            Bind<IStateMachineBuilder>().To<StateMachineBuilder>().InSingletonScope();
            Bind<IStateRestrictionKeeper>().To<RestrictionKeeper>().InSingletonScope();
            Bind<IStateMachineNavigator>().To<StateMachineNavigator>().InSingletonScope();
            Bind<IEnumToModeTranslator>().To<EnumToModeTranslator>().InSingletonScope();

            // Each request creates a fresh BasicRestriction or AdvancedRestriction rather than
            // handing out a shared one.
            Bind<BasicRestriction>().ToSelf().InTransientScope();
            Bind<AdvancedRestriction>().ToSelf().InTransientScope();

            Bind<IModeTransitionManager>().To<PMModeTransitionManager>().InSingletonScope();
        }
    }
}
