/*
 * Tests firmware checks, device state checks and the synchronization mediator against Moq stubs.
 * SetUp swaps the Caliburn.Micro IoC.GetInstance locator so that a request for
 * IPMToolsRibbonViewModel yields the mock ribbon, and TearDown restores the saved locator. The
 * tests that verify ribbon calls depend on this per-test swap. The Mediator and Online helpers
 * build a mediator from stubs and drive it into and out of the Online mode by passing mode
 * messages to Handle. Each test then checks the sync properties of the device and collection state
 * machines the mediator hands out.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NetworkSynchronization;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class NetworkSynchronizationTests
    {
        /// <summary>
        /// Recreated in every SetUp, so the Times.Once counts in one test never include calls from
        /// another.
        /// </summary>
        Mock<IPMToolsRibbonViewModel> _tools;
        /// <summary>
        /// Holds the locator that was in place before SetUp, so TearDown can put it back.
        /// </summary>
        Func<Type, string, object> _getInstance;

        [SetUp]
        public void HandTheToolsRibbonOut()
        {
            _tools = new Mock<IPMToolsRibbonViewModel>();
            _getInstance = IoC.GetInstance;
            // Every other service type resolves to null.
            IoC.GetInstance = (service, key) => service == typeof(IPMToolsRibbonViewModel) ? _tools.Object : null;
        }

        [TearDown]
        public void Restore()
        {
            IoC.GetInstance = _getInstance;
        }

        [Test]
        public void TheFirmwareUpdateIsOfferedForTheDeviceWithTheMostSevereProblemOnly()
        {
            var ncm = new Mock<INodeAggregator>();
            ushort address = 12;
            // Moq writes the value address holds at setup time, 12, to the out parameter, so the
            // Flash result must produce a message naming device 12.
            ncm.Setup(n => n.CheckFirmware(out address)).Returns(FirmwareStatus.Flash);
            var verification = new PMGoOnlineVerificationManager(ncm.Object, new Mock<IPMNodeCollectionManager>().Object);

            verification.CheckIfFirmwareAllowsUsOnline();
            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.Is<string>(m => m.Contains("12"))), Times.Once());

            ushort none = 0;
            // The second Verify still demands exactly one call across both checks, so the Unknown
            // status with address 0 must add no message.
            ncm.Setup(n => n.CheckFirmware(out none)).Returns(FirmwareStatus.Unknown);
            verification.CheckIfFirmwareAllowsUsOnline();
            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.IsAny<string>()), Times.Once());
        }

        [Test]
        public void ADeviceIsOfferedTheFirmwareUpdateOnlyWhenItNeedsOne()
        {
            var pmNcm = new Mock<IPMNodeCollectionManager>();
            // Only address 7 is set up; the loose mock returns false for 8, so checking 8 must
            // show nothing.
            pmNcm.Setup(n => n.IsFirmwareUpdateRequired(7)).Returns(true);
            var verification = new PMGoOnlineVerificationManager(new Mock<INodeAggregator>().Object, pmNcm.Object);

            verification.CheckFirmwareStatus(8);
            verification.CheckFirmwareStatus(7);

            // The first Verify pins the single message to device 7, and the second confirms that
            // checking 8 added no other message.
            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.Is<string>(m => m.Contains("7"))), Times.Once());
            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.IsAny<string>()), Times.Once());
        }

        [Test]
        public void ADeviceCheckedOutsideItsCheckStateFailsAndStillNeedsItsParameters()
        {
            var node = new Mock<INode>().Object;
            using (var early = new CheckDeviceState(node))
            using (var due = new CheckDeviceState(node))
            {
                // Only due starts in CHECK_STATE; early keeps its default state, which is what
                // makes its check fail.
                due.DeviceStateAttr.DeviceState = DeviceStateEnum.CHECK_STATE;
                early.Start();
                due.Start();
                // Each Wait has a 5000 ms timeout, and && skips waiting on due if early timed out.
                Assert.That(early.Wait(5000) && due.Wait(5000), Is.True);

                // Single also asserts that early produced exactly one result.
                Assert.That(early.Result.Single().Code, Is.EqualTo(ThreadedActionResult.Codes.DeviceCheckFailed));
                Assert.That(early.IsError, Is.True);
                Assert.That(due.IsError, Is.False);
                // Both checks leave the device in NEEDS_PARAMETER_SYNC, whether or not the check
                // failed.
                Assert.That(new[] { early.DeviceStateAttr.DeviceState, due.DeviceStateAttr.DeviceState },
                    Is.EqualTo(new[] { DeviceStateEnum.NEEDS_PARAMETER_SYNC, DeviceStateEnum.NEEDS_PARAMETER_SYNC }));
            }
            // The constructor rejects a null node.
            Assert.Throws<ArgumentNullException>(() => new CheckDeviceState(null));
        }

        /// <summary>
        /// Uses a real EventAggregator and one PMNetworkSyncEvents shared by the driver factory and
        /// the mediator; the caller's node mock decides which addresses count as matched.
        /// </summary>
        static PMNetworkSynchronizationMediator Mediator(Mock<INodeAggregator> nodes)
        {
            var events = new PMNetworkSyncEvents();
            return new PMNetworkSynchronizationMediator(new EventAggregator(), new Mock<IStateMachine>().Object,
                nodes.Object, new Mock<INodeEvents>().Object, new PMGoOnlineDriverFactory(events), new Mock<IDiscoveryManager>().Object,
                new Mock<System.ComponentModel.ISynchronizeInvoke>().Object, events);
        }

        /// <summary>
        /// Leaving Online is signalled with Offline in the set of entered modes.
        /// </summary>
        static void Online(PMNetworkSynchronizationMediator mediator, bool online)
        {
            if (online)
                mediator.Handle(Mock.Of<IModeEnteredMessage>(m => m.CallingMode == (Enum)PMPreShowWorkflow.Online));
            else
                mediator.Handle(Mock.Of<IModeLeftMessage>(m => m.CallingMode == (Enum)PMPreShowWorkflow.Online && m.ModesEntered == new System.Collections.Generic.HashSet<Enum> { PMPreShowWorkflow.Offline }));
        }

        [Test]
        public void AMatchedDeviceNeedsSynchronizingOnlyWhileTheProgramIsOnline()
        {
            var nodes = new Mock<INodeAggregator>();
            // Only address 5 is matched; 6 and 7 fall back to the loose mock's false.
            nodes.Setup(n => n.IsMatched(5)).Returns(true);
            var mediator = Mediator(nodes);
            var matched = mediator.FindOrCreateDeviceStateMachine(5);
            var unmatched = mediator.FindOrCreateDeviceStateMachine(6);

            // Before the program goes online, even a matched device is Uninitialized and cannot
            // send.
            Assert.That(matched.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Uninitialized));
            Assert.That(matched.CanSendSync.Value, Is.False);

            Online(mediator, true);
            Assert.That(matched.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.NeedsSynchronizing));
            Assert.That(matched.CanSendSync.Value && matched.CanReceiveSync.Value && matched.ReadyForActionSync.Value, Is.True);
            Assert.That(unmatched.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Uninitialized));
            // A machine first created after going online stays Uninitialized when its address is
            // unmatched.
            Assert.That(mediator.FindOrCreateDeviceStateMachine(7).CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Uninitialized));

            Online(mediator, false);
            // Leaving Online returns the matched machine to Uninitialized.
            Assert.That(matched.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Uninitialized));
        }

        [Test]
        public void ADeviceSentToThroughItsViewModelIsBusyUntilTheSynchronizationIsCancelled()
        {
            var nodes = new Mock<INodeAggregator>();
            nodes.Setup(n => n.IsMatched(5)).Returns(true);
            var mediator = Mediator(nodes);
            Online(mediator, true);
            // The view model's Send is reached through ISynchronizeDevices, so the cast is needed.
            var viewModel = (ISynchronizeDevices)new StateMachineViewModelFactory(mediator).CreateNodeSynchronization(5, NetworkSynchronizationType.None);

            viewModel.Send();
            var machine = mediator.FindDeviceStateMachine(5);
            Assert.That(machine.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Sending));
            Assert.That(machine.IsProgressIndeterminateSync.Value, Is.True);
            Assert.That(machine.CanSendSync.Value || machine.CanReceiveSync.Value, Is.False);
            Assert.That(mediator.IsAnyoneSyncing, Is.True);

            // Cancelling puts the machine back in NeedsSynchronizing rather than Uninitialized and
            // clears IsAnyoneSyncing.
            Assert.That(mediator.CancelSynchronization(), Is.True);
            Assert.That(machine.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.NeedsSynchronizing));
            Assert.That(mediator.IsAnyoneSyncing, Is.False);
        }

        [Test]
        public void CollectionsAndDevicesOffTheNetworkHaveNothingToExchangeAndANewSessionDropsEveryMachine()
        {
            var mediator = Mediator(new Mock<INodeAggregator>());
            Online(mediator, true);
            var key = new VenueElementKey("rack", VenueElementKeyType.NULL_KEY);
            var collection = mediator.FindOrCreateCollectionStateMachine(key);

            // With no network behind the collection, Send and Receive leave it Synchronized with
            // no send, receive or load allowed.
            collection.Send();
            collection.Receive();
            Assert.That(collection.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Synchronized));
            Assert.That(collection.CanSendSync.Value || collection.CanReceiveSync.Value || collection.CanLoadSync.Value, Is.False);
            // The lookup returns the created instance, and the key is not registered as a
            // non-network machine.
            Assert.That(mediator.FindCollectionStateMachine(key), Is.SameAs(collection));
            Assert.That(mediator.FindNonNetworkStateMachine(key), Is.Null);
            // Creates a device machine so the session change has one to drop.
            mediator.FindOrCreateDeviceStateMachine(5);

            // Any session-changed message clears both collection and device machines.
            mediator.Handle(new Mock<ISessionChangedMessage>().Object);
            Assert.That(mediator.FindCollectionStateMachine(key), Is.Null);
            Assert.That(mediator.FindDeviceStateMachine(5), Is.Null);
        }
    }
}
