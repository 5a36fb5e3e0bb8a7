using System;
using System.Collections.Generic;
using Foundation.Interfaces;
using ModeManager;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class ShellTests
    {
        private enum TestMode { Off, On }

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
        public void ModeMessages_ReachTheHandlersOfTheirModeOnly_AndGeneralHandlersHearOnlyCompletedChanges()
        {
            var aggregator = new ModeChangedEventAggregator();
            var onHandler = new ModeHandler();
            var offHandler = new ModeHandler();
            aggregator.Subscribe(onHandler, TestMode.On);
            aggregator.Subscribe(offHandler, TestMode.Off);

            aggregator.Publish(new ModeLeavingMessage(TestMode.On, new HashSet<Enum>()));
            aggregator.Publish(new ModeEnteredMessage(TestMode.On, new HashSet<Enum>()));
            aggregator.Publish(new ModeEnteringMessage(TestMode.On, new HashSet<Enum>()));

            CollectionAssert.AreEquivalent(new[] { "leaving On", "entered On", "changed On" }, onHandler.Heard);
            CollectionAssert.IsEmpty(offHandler.Heard);

            aggregator.Unsubscribe(onHandler, TestMode.On);
            aggregator.Publish(new ModeEnteredMessage(TestMode.On, new HashSet<Enum>()));
            Assert.AreEqual(3, onHandler.Heard.Count);
        }

        [Test]
        public void RestrictionMessages_ReachTheHandlersOfTheAffectedMode()
        {
            var aggregator = new RestrictionChangedEventAggregator();
            var handler = new RestrictionHandler();
            aggregator.Subscribe(handler, TestMode.On);

            aggregator.Publish(new RestrictionChangedMessage(TestMode.On, false));
            aggregator.Publish(new RestrictionChangedMessage(TestMode.Off, true));

            CollectionAssert.AreEqual(new[] { false }, handler.CanEnter);
        }
    }
}
