using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;
using PMComponents;

namespace PMShell.Tests
{
    /// <summary>
    /// The run show on the bootstrapper's mode tree, in the composition root's state machine: what
    /// the buttons enter is what the tab, the ribbon, the venue's mode handler and the mute
    /// mediator wait for. (The venue and ribbon view models are WPF types and do not load under
    /// Mono; the test enters the modes their methods enter.)
    /// </summary>
    [TestFixture]
    public class RunShowModesTests
    {
        private class VenueLikeHandler : IHandleModeChanged<IModeChangedMessage>
        {
            public readonly List<Enum> Heard = new List<Enum>();
            public void Handle(IModeChangedMessage message) { Heard.Add(message.CallingMode); }
        }

        [TearDown]
        public void DestroyRoot()
        {
            PMCompositionRoot.DestroyInstance();
        }

        [Test]
        public void OpenRunShow_ShowsTheRunShowTab_AndItsButtonsReachTheModesTheScreensWaitFor()
        {
            var root = PMCompositionRoot.Instance;
            var stateMachine = (IStateMachine)root.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(stateMachine);
            var muteMediator = (MuteMediator)root.Resolve(typeof(IMuteMediator), false);
            muteMediator.Initialize();
            // The venue view model hears the workflow tree through its root.
            var venue = new VenueLikeHandler();
            stateMachine.Subscribe(venue, PMRootWorkflow.RootPreShow);

            // PMVenueViewModel.OpenRunShow, for a user allowed to unmute all at launch.
            stateMachine.ChangeMode(PMRunShow.Show);
            stateMachine.ChangeMode(PMMuteProtection.PreventSound);
            stateMachine.ChangeMode(PMDeviceMode.FurtherExplore);
            stateMachine.ChangeMode(PMSoloMode.Deselect);

            var tabModes = General.GetEnumAttribute<ModeBindingTabAttribute>(RibbonTabs.RunShow).Modes;
            Assert.That(tabModes.Cast<Enum>().All(stateMachine.IsInMode), Is.True, "Run Show tab");
            Assert.That(stateMachine.IsInMode(PMMainWorkflow.RunShow), Is.True, "run show ribbon");
            Assert.That(stateMachine.IsInMode(PMMainWorkflow.PMPreShow), Is.False);
            Assert.That(muteMediator.IsMuteProtectionEnabled, Is.True);

            // Load, then Group EQ.
            venue.Heard.Clear();
            stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
            stateMachine.ChangeMode(PMRunShow.LoadMode);
            Assert.That(venue.Heard, Is.Not.Empty);
            Assert.That(stateMachine.IsInMode(PMRunShow.PMLoad), Is.True);
            stateMachine.ChangeMode(PMRunShow.Nothing);
            stateMachine.ChangeMode(PMModeFunctions.ShowGroupingTool);
            Assert.That(stateMachine.IsInMode(PMModeFunctions.PMEQTuningMode) && stateMachine.IsInMode(PMModeFunctions.EQ), Is.True);
            Assert.That(stateMachine.IsInMode(PMRunShow.LoadMode), Is.False);

            // The Mute Protection button, twice.
            foreach (var expected in new[] { false, true })
            {
                stateMachine.ChangeMode(stateMachine.IsInMode(PMMuteProtection.On) ? PMMuteProtection.Off : PMMuteProtection.On);
                Assert.That(muteMediator.IsMuteProtectionEnabled, Is.EqualTo(expected));
                Assert.That(stateMachine.IsInMode(PMMuteProtection.Active), Is.EqualTo(expected));
            }

            // Exit Run Show goes back to the pre-show tabs.
            stateMachine.ChangeMode(PMPreShowWorkflow.SystemIdentification);
            Assert.That(stateMachine.IsInMode(PMMainWorkflow.RunShow), Is.False);
            Assert.That(General.GetEnumAttribute<ModeBindingTabAttribute>(RibbonTabs.PMHome).Modes.Cast<Enum>().All(stateMachine.IsInMode), Is.True);
        }
    }
}
