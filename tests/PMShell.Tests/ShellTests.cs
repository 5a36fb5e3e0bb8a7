/*
 * Drives small shell services one at a time through recording handlers or Moq mocks and asserts
 * the exact calls they pass on. Covered are mode and restriction message routing, the info bar's
 * device counts, end-of-load callbacks, nested context tracking and per-address disposal notices.
 */
using System;
using System.Collections.Generic;
using Foundation.Interfaces;
using ModeManager;
using Moq;
using NUnit.Framework;
using PMShell.ViewModels;

namespace PMShell.Tests
{
    [TestFixture]
    public class ShellTests
    {
        /// <summary>
        /// Any enum works as a mode key for the aggregators. TestMode gives two keys that are
        /// unrelated to the workflow trees.
        /// </summary>
        private enum TestMode { Off, On }

        /// <summary>
        /// Records each message it handles as its kind followed by the CallingMode, so one list
        /// shows both what arrived and how often.
        /// </summary>
        private class ModeHandler : IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeavingMessage>,
                                    IHandleModeChanged<IModeChangedMessage>
        {
            public readonly List<string> Heard = new List<string>();
            public void Handle(IModeEnteredMessage message) { Heard.Add("entered " + message.CallingMode); }
            public void Handle(IModeLeavingMessage message) { Heard.Add("leaving " + message.CallingMode); }
            public void Handle(IModeChangedMessage message) { Heard.Add("changed " + message.CallingMode); }
        }

        private class RestrictionHandler : IHandleRestrictionChanged<ICanEnterChangedMessage>
        {
            public readonly List<bool> CanEnter = new List<bool>();
            public void Handle(ICanEnterChangedMessage message) { CanEnter.Add(message.CanEnter); }
        }

        [Test]
        public void ModeMessages_ReachTheHandlersOfTheirModeOnly_AndGeneralHandlersHearEveryKind()
        {
            var aggregator = new ModeChangedEventAggregator();
            var onHandler = new ModeHandler();
            var offHandler = new ModeHandler();
            aggregator.Subscribe(onHandler, TestMode.On);
            aggregator.Subscribe(offHandler, TestMode.Off);

            // Three messages produce five entries. Leaving and entered each reach their own Handle
            // and also the IModeChangedMessage one, while entering reaches only the
            // IModeChangedMessage one, so "changed On" appears three times. AreEquivalent ignores
            // the order.
            aggregator.Publish(new ModeLeavingMessage(TestMode.On, new HashSet<Enum>()));
            aggregator.Publish(new ModeEnteredMessage(TestMode.On, new HashSet<Enum>()));
            aggregator.Publish(new ModeEnteringMessage(TestMode.On, new HashSet<Enum>()));

            CollectionAssert.AreEquivalent(new[] { "leaving On", "changed On", "entered On", "changed On", "changed On" }, onHandler.Heard);
            // offHandler is subscribed under Off and hears nothing from messages about On.
            CollectionAssert.IsEmpty(offHandler.Heard);

            aggregator.Unsubscribe(onHandler, TestMode.On);
            aggregator.Publish(new ModeEnteredMessage(TestMode.On, new HashSet<Enum>()));
            // The count stays at five, so the ModeEnteredMessage sent after Unsubscribe reached no
            // handler.
            Assert.AreEqual(5, onHandler.Heard.Count);
        }

        [Test]
        public void RestrictionMessages_ReachTheHandlersOfTheAffectedMode()
        {
            var aggregator = new RestrictionChangedEventAggregator();
            var handler = new RestrictionHandler();
            aggregator.Subscribe(handler, TestMode.On);

            // The message for Off does not reach a handler subscribed under On, so only one
            // CanEnter, false, is recorded.
            aggregator.Publish(new RestrictionChangedMessage(TestMode.On, false));
            aggregator.Publish(new RestrictionChangedMessage(TestMode.Off, true));

            CollectionAssert.AreEqual(new[] { false }, handler.CanEnter);
        }
        /// <summary>
        /// Records each count as the state and the number, for example "Venue 3".
        /// </summary>
        private class CountReceiver : IReceiveDeviceCountUpdates
        {
            public readonly List<string> Heard = new List<string>();
            public void DeviceCountChanged(DeviceState deviceState, int newCount) { Heard.Add(deviceState + " " + newCount); }
        }

        [Test]
        public void InfoBar_HearsItsCountSources_AndPassesEachCountOnceToTheSubscribersOfThatCount()
        {
            var venueSource = new Mock<INotifyOfVenueDeviceCount>();
            var discoveredSource = new Mock<INotifyOfDiscoveredDeviceCount>();
            var aggregator = new Mock<INodeAggregator>();
            aggregator.Setup(a => a.OnlineDeviceCount).Returns(5);

            // The venue view model's interface names WPF types, which Mono cannot load: without it
            // the matched count has no source.
            var infoBar = new PMShellInfoBar(aggregator.Object, Mock.Of<INodeEvents>(), venueSource.Object, discoveredSource.Object, null);
            // The constructor subscribes the info bar itself to both count sources, and each
            // Verify checks that one subscription.
            venueSource.Verify(s => s.SubscribeForVenueCount(infoBar));
            discoveredSource.Verify(s => s.SubscribeForDiscoveredCount(infoBar));

            var all = new CountReceiver();
            var syncedOnly = new CountReceiver();
            infoBar.SubscribeForAll(all);
            // The same receiver is subscribed twice, yet each count is recorded once below, so a
            // repeated subscription does not double the calls.
            infoBar.SubscribeForAll(all);
            infoBar.SubscribeForSyncedCount(syncedOnly);

            // Venue 3 reaches the receiver subscribed for all counts only. The synced-only
            // receiver hears just the recount.
            infoBar.DeviceCountChanged(DeviceState.Venue, 3);
            // A node going on- or offline recounts the synced devices from the aggregator.
            infoBar.NodeOnlineHandler(Mock.Of<INode>());

            // The 5 comes from the mocked OnlineDeviceCount, not from any value passed to the info
            // bar.
            CollectionAssert.AreEqual(new[] { "Venue 3", "Synced 5" }, all.Heard);
            CollectionAssert.AreEqual(new[] { "Synced 5" }, syncedOnly.Heard);
            Assert.AreEqual(3, infoBar.VenueDeviceCount);
            Assert.AreEqual(5, infoBar.SyncedDeviceCount);
        }
        [Test]
        public void FileLoadNotifier_CallsItsSubscribersWhenALoadEnds_LowestPriorityValueFirst()
        {
            var notifier = new FileLoadNotifier();
            var heard = new List<string>();
            Action linking = () => heard.Add("linking");
            Action circuits = () => heard.Add("circuits");
            Action gone = () => heard.Add("gone");
            // Callbacks run from the lowest priority value up: circuits at 0, then linking at
            // int.MaxValue. gone is unsubscribed before any load ends.
            notifier.Subscribe(linking, int.MaxValue);
            notifier.Subscribe(circuits, 0);
            notifier.Subscribe(gone, 1);
            notifier.Unsubscribe(gone);

            // Neither setting false while idle nor setting true calls a subscriber. The later
            // change from true to false does.
            notifier.IsFileLoading = false;
            notifier.IsFileLoading = true;
            Assert.IsTrue(notifier.IsFileLoading);
            CollectionAssert.IsEmpty(heard);

            notifier.IsFileLoading = false;
            CollectionAssert.AreEqual(new[] { "circuits", "linking" }, heard);
        }
        /// <summary>
        /// Records whether it was disposed, so the test can see that ending a declaration disposes
        /// the declared context.
        /// </summary>
        private class NamedContext : IGlobalContext
        {
            public readonly string Name;
            public NamedContext(string name) { Name = name; }
            public bool IsDisposed { get; private set; }
            public void Dispose() { IsDisposed = true; }
        }

        [Test]
        public void GlobalContextTracker_TheInnermostDeclarationIsCurrent_AndSubscribersHearItsStartAndEnd()
        {
            var tracker = new GlobalContextTracker();
            var heard = new List<string>();
            Action<NamedContext> started = c => heard.Add("start " + c.Name);
            Action<NamedContext> ended = c => heard.Add("end " + c.Name);
            tracker.SubscribeForContextNotification(started, ended);

            var outer = new NamedContext("outer");
            // While the inner declaration lasts it is the current context. Ending it makes outer
            // current again.
            using (tracker.DeclareContext(outer))
            {
                using (tracker.DeclareContext(new NamedContext("inner")))
                {
                    Assert.AreEqual("inner", tracker.GetCurrentContextOfType<NamedContext>().Name);
                }
                Assert.AreSame(outer, tracker.GetCurrentContextOfType<NamedContext>());
                // Unsubscribing here, inside the outer scope, is why "end outer" is missing from
                // the recorded list.
                tracker.UnSubscribeForContextNotification(started, ended);
            }

            Assert.IsTrue(outer.IsDisposed);
            Assert.IsFalse(tracker.IsContextActive<NamedContext>());
            Assert.IsNull(tracker.GetCurrentContextOfType<NamedContext>());
            CollectionAssert.AreEqual(new[] { "start outer", "start inner", "end inner" }, heard);
        }

        [Test]
        public void AnObjectsDisposalIsToldOnlyToWhoeverStillListensToItsAddress()
        {
            var provider = new ObjectNotificationProvider();
            // Subscriptions match by address value. The disposed handler is registered under a
            // separate IQNetAddress with the same three parts and still fires for obj.
            var address = new Utilities.IQNetAddress(3, 1, 7);
            var heard = new List<string>();
            HandleObjectDisposing disposing = a => heard.Add("disposing " + a.node);
            HandleObjectDisposed disposed = a => heard.Add("disposed " + a.node);
            provider.SubscribeForObjectDisposingNotification(address, disposing);
            provider.SubscribeForObjectDisposedNotification(new Utilities.IQNetAddress(3, 1, 7), disposed);
            var obj = Mock.Of<Foundation.ISVObject>(o => o.IQAddress == new Utilities.IQNetAddress(3, 1, 7));
            // other differs in its first part, so neither handler is called for it.
            var other = Mock.Of<Foundation.ISVObject>(o => o.IQAddress == new Utilities.IQNetAddress(4, 1, 7));

            provider.ObjectDisposing(obj);
            provider.ObjectDisposed(obj);
            provider.ObjectDisposing(other);
            // Once the disposing handler is removed, the second ObjectDisposing(obj) adds nothing.
            // The list ends with the two calls for obj, each printing its node part, 3.
            provider.UnubscribeFromObjectDisposingNotification(address, disposing);
            provider.ObjectDisposing(obj);

            Assert.That(heard, Is.EqualTo(new[] { "disposing 3", "disposed 3" }));
        }
    }
}
