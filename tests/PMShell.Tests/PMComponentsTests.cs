/*
 * Checks three view-side parts: the range flag and equality of CircuitImpedanceData, how a
 * BandGroup sorts EQ bands, and what clearing and disposing a band do to its state variables. It
 * also checks how MuteMediator enables the toggle buttons as mute-protection and solo modes are
 * entered and left. Mode messages are Moq mocks that carry only a CallingMode, and the mediator
 * reads the current modes from a mocked IStateMachine.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;
using PMComponents;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;

namespace PMShell.Tests
{
    [TestFixture]
    public class PMComponentsTests
    {
        [Test]
        public void CircuitImpedance_OutOfRangeOnlyBeyondTwoToFiftyOhms_AndTheHighlightFollowsTheValue()
        {
            var data = new CircuitImpedanceData();
            var changed = new List<string>();
            data.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Both ends, 2 and 50, count as in range; only values below 2 or above 50 are flagged.
            foreach (var inRange in new[] { 2.0, 8.0, 50.0 })
            {
                data.Impedance = inRange;
                Assert.IsFalse(data.ImpedanceOutOfRange, inRange.ToString());
            }
            foreach (var outOfRange in new[] { 1.9, 0.0, 50.1 })
            {
                data.Impedance = outOfRange;
                Assert.IsTrue(data.ImpedanceOutOfRange, outOfRange.ToString());
            }
            // Crossing into and out of range raises PropertyChanged for ImpedanceOutOfRange, so a
            // bound view can follow the flag.
            CollectionAssert.Contains(changed, "ImpedanceOutOfRange");
        }

        [Test]
        public void CircuitImpedance_ReportEntryIsFoundByDeviceChannelAndCircuit_NotByImpedance()
        {
            var report = new List<CircuitImpedanceData>
            {
                new CircuitImpedanceData { ID = 5, ChannelNum = 1, CircuitName = "A", Impedance = 8 },
                new CircuitImpedanceData { ID = 5, ChannelNum = 2, CircuitName = "A", Impedance = 8 },
            };

            // IndexOf uses Equals, which matches on ID, ChannelNum and CircuitName, so an
            // impedance of 60 still finds the second entry.
            Assert.AreEqual(1, report.IndexOf(new CircuitImpedanceData { ID = 5, ChannelNum = 2, CircuitName = "A", Impedance = 60 }));
            Assert.AreEqual(-1, report.IndexOf(new CircuitImpedanceData { ID = 5, ChannelNum = 2, CircuitName = "B" }));
            Assert.AreEqual(-1, report.IndexOf(new CircuitImpedanceData { ID = 6, ChannelNum = 1, CircuitName = "A" }));
            // Comparing with an object of another type gives false rather than throwing.
            Assert.IsFalse(report[0].Equals("A"));
        }

        [Test]
        public void EqBands_SortIntoReservedUsedAndFree_AndClearingAUsedBandSwitchesItOffAtItsDefaults()
        {
            // Builds an unreserved band whose active variable holds the given value and whose gain
            // is 6 over a default of 0.
            Func<int, EqBand> band = active => new EqBand(new PEQ_Params
            {
                _ActiveSVI = new StateVariableItem(new StateVariable(1, 1, null) { DefaultValue = 0, Value = active }),
                _GainSVI = new StateVariableItem(new StateVariable(1, 3, null) { DefaultValue = 0, Value = 6 })
            }, false);
            // This band is both reserved (true) and active, so the sorting must put reserved ahead
            // of used.
            var reserved = new EqBand(new PEQ_Params { _ActiveSVI = new StateVariableItem(new StateVariable(1, 1, null) { Value = 1 }) }, true);
            var used = band(1);
            var free = band(0);
            var group = new BandGroup { reserved, used, free };

            // Each band falls into exactly one list: reserved ones apart, then active ones as used
            // and inactive ones as available.
            CollectionAssert.AreEqual(new[] { reserved }, group.ReservedBands);
            CollectionAssert.AreEqual(new[] { used }, group.UsedBands);
            CollectionAssert.AreEqual(new[] { free }, group.AvailableBands);

            var gain = used.Parameters._GainSVI.SV;
            // Clearing sets the gain back to its default of 0 and switches the band off, so it now
            // counts as available alongside the free one, making two.
            used.Clear();
            Assert.AreEqual(0, Convert.ToInt32(gain.Value));
            Assert.AreEqual(2, group.NumberOfBandsAvailable);

            used.Dispose();
            // Dispose detaches the band's state variable items.
            Assert.IsFalse(used.Parameters._GainSVI.isAttached);
        }

        /// <summary>
        /// Builds a mock of the given message interface whose only set-up member is CallingMode.
        /// </summary>
        private static IModeChangedMessage ModeMessage<T>(Enum mode) where T : class, IModeChangedMessage
        {
            var message = new Moq.Mock<T>();
            message.SetupGet(m => m.CallingMode).Returns(mode);
            return message.Object;
        }

        [Test]
        public void MuteMediator_ProtectionAndSoloLockTheToggleButtons_LeavingSoloReadsProtectionBackFromTheModes()
        {
            var modes = new Moq.Mock<IStateMachine>();
            var protectionActive = false;
            // The mocked mode check follows this local flag, which the test flips later.
            modes.Setup(m => m.IsInMode(PMMuteProtection.Default)).Returns(() => protectionActive);
            var mediator = new MuteMediator(new Moq.Mock<Caliburn.Micro.IEventAggregator>().Object, modes.Object);
            mediator.Initialize();
            var changed = new List<string>();
            mediator.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Entering protection enables it and disables the toggle buttons, with a change notice
            // for AreToggleButtonsEnabled.
            mediator.Handle(ModeMessage<IModeEnteringMessage>(PMMuteProtection.Default));
            Assert.IsTrue(mediator.IsMuteProtectionEnabled);
            Assert.IsFalse(mediator.AreToggleButtonsEnabled);
            CollectionAssert.Contains(changed, "AreToggleButtonsEnabled");

            // The modes now report protection as active, so when solo is left the mediator can
            // read protection back from them.
            protectionActive = true;
            mediator.Handle(ModeMessage<IModeEnteringMessage>(PMSoloMode.SoloSelection));
            mediator.Handle(ModeMessage<IModeLeavingMessage>(PMSoloMode.SoloSelection));
            Assert.IsFalse(mediator.IsSoloSelection);
            Assert.IsTrue(mediator.IsMuteProtectionEnabled, "protection is still active under solo");

            // Leaving protection re-enables the toggle buttons.
            mediator.Handle(ModeMessage<IModeLeavingMessage>(PMMuteProtection.Default));
            Assert.IsTrue(mediator.AreToggleButtonsEnabled);
            mediator.Dispose();
        }
    }
}
