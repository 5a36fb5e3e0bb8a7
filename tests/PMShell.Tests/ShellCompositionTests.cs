/*
 * Loads PMStateMachineModule into a Ninject kernel the way the composition root does, and checks
 * that IStateMachine resolves to one StateMachine. The IStateMachineNavigator and
 * IStateMachineBuilder resolved from the same kernel must see and change that same instance.
 */
using Foundation;
using Foundation.Interfaces;
using ModeManager;
using Ninject;
using NUnit.Framework;

namespace PMShell.Tests
{
    /// <summary>
    /// The state machine module of the composition root, loaded into a kernel as the root loads it.
    /// </summary>
    [TestFixture]
    public class ShellCompositionTests
    {
        [Test]
        public void StateMachineModule_ResolvesOneStateMachineThatItsServicesShare()
        {
            var kernel = new StandardKernel(new PMStateMachineModule());

            var stateMachine = kernel.Get<IStateMachine>();
            Assert.IsInstanceOf<StateMachine>(stateMachine);
            // A second resolution returning the same object shows the binding is a singleton
            // within this kernel.
            Assert.AreSame(stateMachine, kernel.Get<IStateMachine>());

            stateMachine.StartNewTree((PMRootWorkflow)PMMainWorkflow.RootMode, false);
            stateMachine.AppendToTree((PMMainWorkflow)PMMainWorkflow.RootMode, (PMRootWorkflow)PMMainWorkflow.RootMode);
            var navigator = kernel.Get<IStateMachineNavigator>();
            CollectionAssert.AreEqual(new object[] { (PMRootWorkflow)PMMainWorkflow.RootMode, PMMainWorkflow.OperateShow },
                                      navigator.GetActivationLine(PMMainWorkflow.OperateShow));

            // This subtree is appended through the builder rather than the machine. The mode check
            // after ChangeMode passes only if the builder shares the machine's tree.
            kernel.Get<IStateMachineBuilder>().AppendToTree((PMRunShow)PMRunShow.RootMode, (PMMainWorkflow)PMMainWorkflow.OperateShow);
            stateMachine.ChangeMode(PMMainWorkflow.OperateShow);
            Assert.IsTrue(stateMachine.IsInMode(PMRunShow.RootMode));
        }
    }
}
