/*
 * Builds the workflow trees on a StateMachine with its own aggregators and RestrictionKeeper.
 * ChangeMode is then driven to check which modes become active, which handlers hear a mode being
 * left, how a restriction stops a change and what RevertToDefault brings back.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using ModeManager;
using NUnit.Framework;

namespace PMShell.Tests
{
    /// <summary>
    /// The state machine on the main workflow tree as the bootstrapper builds it.
    /// </summary>
    [TestFixture]
    public class ShellStateMachineTests
    {
        /// <summary>
        /// Records the CallingMode of each IModeLeftMessage it handles, in order, so a test can
        /// assert exactly which subscribed modes were left.
        /// </summary>
        private class LeftHandler : IHandleModeChanged<IModeLeftMessage>
        {
            public readonly List<Enum> Left = new List<Enum>();
            public void Handle(IModeLeftMessage message) { Left.Add(message.CallingMode); }
        }

        private StateMachine _stateMachine;
        /// <summary>
        /// Kept in a field so a test can add restrictions to the same keeper the machine consults.
        /// </summary>
        private RestrictionKeeper _keeper;

        [SetUp]
        public void BuildTree()
        {
            _keeper = new RestrictionKeeper(new RestrictionChangedEventAggregator());
            _stateMachine = new StateMachine(new ModeChangedEventAggregator(), _keeper, new EnumToModeTranslator());
            // StartNewTree opens the root tree, and each AppendToTree hangs a child tree's root
            // under a mode that is already in a tree, so a parent must be appended before its
            // children. Here OnlineControl gets the PMOnlineControl tree and OperateShow gets the
            // PMRunShow tree.
            _stateMachine.StartNewTree((PMRootWorkflow)PMMainWorkflow.RootMode, false);
            _stateMachine.AppendToTree((PMMainWorkflow)PMMainWorkflow.RootMode, (PMRootWorkflow)PMMainWorkflow.RootMode);
            _stateMachine.AppendToTree((PMPreShowWorkflow)PMPreShowWorkflow.RootMode, (PMMainWorkflow)PMMainWorkflow.RootMode);
            _stateMachine.AppendToTree((PMOfflineDesign)PMOfflineDesign.RootMode, (PMPreShowWorkflow)PMPreShowWorkflow.RootMode);
            _stateMachine.AppendToTree((PMOnlineControl)PMOnlineControl.RootMode, (PMPreShowWorkflow)PMPreShowWorkflow.OnlineControl);
            _stateMachine.AppendToTree((PMRunShow)PMRunShow.RootMode, (PMMainWorkflow)PMMainWorkflow.OperateShow);
        }

        [Test]
        public void ChangeMode_ActivatesTheModeItsAncestorsAndDefaults_AndLeavesTheOldBranch()
        {
            // Entering a leaf also activates its ancestors. PMOfflineDesign's root is not on that
            // path, so it stays inactive.
            _stateMachine.ChangeMode(PMOnlineControl.MatchingDevices);

            Assert.IsTrue(_stateMachine.IsInMode(PMPreShowWorkflow.OnlineControl));
            Assert.IsTrue(_stateMachine.IsInMode(PMMainWorkflow.RootMode));
            Assert.IsFalse(_stateMachine.IsInMode(PMOfflineDesign.RootMode));
            Assert.AreEqual(PMOnlineControl.MatchingDevices, _stateMachine.LowestActiveModeInTree((PMRootWorkflow)PMMainWorkflow.RootMode));
            Assert.IsTrue(_stateMachine.IsModeASubmode(PMOnlineControl.MatchingDevices, PMMainWorkflow.RootMode));

            var handler = new LeftHandler();
            // Subscribed for OnlineControl alone, so the handler records that mode leaving and no
            // other mode left by the next change.
            _stateMachine.Subscribe(handler, PMPreShowWorkflow.OnlineControl);
            _stateMachine.ChangeMode(PMMainWorkflow.OperateShow);

            Assert.IsTrue(_stateMachine.IsInMode(PMRunShow.RootMode));
            Assert.IsFalse(_stateMachine.IsInMode(PMOnlineControl.MatchingDevices));
            CollectionAssert.AreEqual(new Enum[] { PMPreShowWorkflow.OnlineControl }, handler.Left);
        }

        [Test]
        public void ChangeMode_RefusedByARestriction_LeavesTheModesAsTheyWere()
        {
            _stateMachine.ChangeMode(PMMainWorkflow.OperateShow);
            var mayLeave = false;
            // The restriction is read at each change attempt. Flipping the captured flag later
            // lets the same restriction allow leaving OperateShow.
            _keeper.AddRestriction(PMMainWorkflow.OperateShow, () => mayLeave);

            _stateMachine.ChangeMode(PMPreShowWorkflow.OnlineControl);
            Assert.IsTrue(_stateMachine.IsInMode(PMMainWorkflow.OperateShow));

            mayLeave = true;
            _stateMachine.ChangeMode(PMPreShowWorkflow.OnlineControl);
            Assert.IsTrue(_stateMachine.IsInMode(PMPreShowWorkflow.OnlineControl));
        }

        [Test]
        public void ChangeMode_ToAModeNotInTheTrees_Throws_AndRevertGoesBackToTheDefaults()
        {
            // PMDeviceMode.LPF was appended to no tree in BuildTree.
            Assert.Throws<ArgumentException>(() => _stateMachine.ChangeMode(PMDeviceMode.LPF));

            _stateMachine.ChangeMode(PMMainWorkflow.OperateShow);
            // After reverting, the default branch is active again, which puts PMOfflineDesign's
            // root back in and takes OperateShow out.
            _stateMachine.RevertToDefault();

            Assert.IsTrue(_stateMachine.IsInMode(PMOfflineDesign.RootMode));
            Assert.IsFalse(_stateMachine.IsInMode(PMMainWorkflow.OperateShow));
        }
    }
}
