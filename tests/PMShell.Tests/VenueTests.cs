/*
 * NUnit fixtures, built on Moq mocks, check three areas. The first is how the venue option
 * classes, the time zone settings and the audio options write themselves to XML and read
 * themselves back. The second is how the device state mediators turn node, discovery and
 * workflow-mode events into a state, a text, a colour, an enabled kind and an LED. The third is
 * how the venue model, the node memento, the unmatch undo and the CM1 version parser behave.
 * DeviceStateMediatorTests rebuilds its mocks in SetUp, and its mode and discovery mocks read the
 * `_mode` and `_onlineNode` fields lazily, so a test can change either field after the mediator
 * exists. The shared `DeviceLEDState.Instance` flags and the static `loadingVersion` are reset or
 * restored around the tests that touch them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using Venue;
using Venue.IFNetwork.Extensions;
using Venue.Models;

namespace PMShell.Tests
{
    /// <summary>
    /// Round-trip checks for the venue file. Each test writes with an `XmlTextWriter` into a string
    /// and reads back through an `XmlTextReader` positioned by `ReaderOn`.
    /// </summary>
    [TestFixture]
    public class VenueTests
    {
        /// <summary>
        /// Wraps the options in a `VenuePreferences` root, so that the element the options write
        /// becomes its child, as it would be inside a venue file. The string is taken only after
        /// the using block disposes the writer, which flushes its buffered output into `s`.
        /// </summary>
        private static string Write(SelfHealingVenueOptions options)
        {
            var s = new StringWriter();
            using (var w = new XmlTextWriter(s))
            {
                w.WriteStartElement("VenuePreferences");
                options.ToXml(w);
                w.WriteEndElement();
            }
            return s.ToString();
        }

        /// <summary>
        /// Advances until the current node has the given name, and returns the reader still on that
        /// start tag with its attributes unread. If no node has the name, the loop stops when
        /// `Read` returns false and the reader is left at the end. For example, `ReaderOn(xml,
        /// "VenuePreferences")` leaves the reader one node before `SelfHealingSettings`.
        /// </summary>
        private static XmlTextReader ReaderOn(string xml, string elementName)
        {
            var r = new XmlTextReader(new StringReader(xml));
            while (r.Read() && r.Name != elementName) { }
            return r;
        }

        /// <summary>
        /// A flag saved as true must come back as true in a fresh instance, which by default starts
        /// with the flag off.
        /// </summary>
        [Test]
        public void SelfHealingOptions_RoundTripThroughTheVenueFile()
        {
            var saved = new SelfHealingVenueOptions { EnableSelfHealing = true };
            var loaded = new SelfHealingVenueOptions();

            // Here the reader sits on the `SelfHealingSettings` element itself.
            loaded.FromXml(ReaderOn(Write(saved), "SelfHealingSettings"));

            Assert.IsTrue(loaded.EnableSelfHealing);
        }

        /// <summary>
        /// `FromXml` also works when the reader is on the parent element, because it looks at the
        /// next node. In the second document that next node is `&lt;Other/&gt;`, so the
        /// `SelfHealingSettings` element that follows it is never reached and the flag keeps its
        /// earlier true value.
        /// </summary>
        [Test]
        public void SelfHealingOptions_ReaderOneNodeBeforeTheElementStillReads_AMissingElementChangesNothing()
        {
            var xml = Write(new SelfHealingVenueOptions { EnableSelfHealing = true });

            var fromParent = new SelfHealingVenueOptions();
            fromParent.FromXml(ReaderOn(xml, "VenuePreferences"));
            Assert.IsTrue(fromParent.EnableSelfHealing);

            var untouched = new SelfHealingVenueOptions { EnableSelfHealing = true };
            untouched.FromXml(ReaderOn("<VenuePreferences><Other/><SelfHealingSettings EnableSelfHealing=\"False\"/></VenuePreferences>", "VenuePreferences"));
            Assert.IsTrue(untouched.EnableSelfHealing, "only one node ahead is read");
        }

        /// <summary>
        /// An attribute value that does not parse as a boolean ("yes") sets the flag to false,
        /// rather than leaving the earlier true value in place.
        /// </summary>
        [Test]
        public void SelfHealingOptions_UnreadableFlagReadsAsOff()
        {
            var options = new SelfHealingVenueOptions { EnableSelfHealing = true };

            options.FromXml(ReaderOn("<SelfHealingSettings EnableSelfHealing=\"yes\"/>", "SelfHealingSettings"));

            Assert.IsFalse(options.EnableSelfHealing);
        }

        /// <summary>
        /// The clone is independent of the original. `Declone` ignores an argument that is not
        /// `SelfHealingVenueOptions` and copies the flag back only from a real options object.
        /// </summary>
        [Test]
        public void SelfHealingOptions_EditsOfTheCloneReachTheOriginalOnlyThroughDeclone()
        {
            var original = new SelfHealingVenueOptions();
            var clone = (SelfHealingVenueOptions)original.Clone();

            clone.EnableSelfHealing = true;
            Assert.IsFalse(original.EnableSelfHealing);

            original.Declone("not options");
            Assert.IsFalse(original.EnableSelfHealing);

            original.Declone(clone);
            Assert.IsTrue(original.EnableSelfHealing);
        }

        /// <summary>
        /// `Find` matches keys by value. A key rebuilt from its attribute string finds the stored
        /// item, and a freshly made key that was never added gives null instead of throwing.
        /// </summary>
        [Test]
        public void VenueElementCollection_FindGivesTheElementOrNullForAnUnknownKey()
        {
            var elements = new VenueElementCollection();
            var keys = VenueElementKeyFactory.Instance;
            var key = keys.MakeNewKey(VenueElementKeyType.Node);
            var item = new Mock<IVenueItem>().Object;
            elements.Add(key, item);

            // The key goes through `ToXmlAttributeString` and `MakeKeyFromString`, so the lookup
            // uses an equal but separate key object.
            Assert.AreSame(item, elements.Find(keys.MakeKeyFromString(key.ToXmlAttributeString(), VenueElementKeyType.Node)));
            Assert.IsNull(elements.Find(keys.MakeNewKey(VenueElementKeyType.Node)));
        }

        /// <summary>
        /// The first load reads `FitToGrid` as true and raises `FitToGridChanged` once. The second
        /// load, from a `General` element without the value, leaves the property true and raises
        /// nothing, so `announced` holds exactly one entry.
        /// </summary>
        [Test]
        public void GeneralVenueOptions_FitToGridGoesThroughTheVenueFileAndIsAnnounced_AMissingValueChangesNothing()
        {
            var s = new StringWriter();
            using (var w = new XmlTextWriter(s))
            {
                w.WriteStartElement("General");
                new GeneralVenueOptions { FitToGrid = true }.ToXml(w);
                w.WriteEndElement();
            }
            var loaded = new GeneralVenueOptions();
            var announced = new List<bool>();
            // Records every value the event passes, so the test can count announcements as well as
            // check their values.
            loaded.FitToGridChanged += v => announced.Add(v);

            loaded.FromXml(ReaderOn(s.ToString(), "General"));
            loaded.FromXml(ReaderOn("<General/>", "General"));

            Assert.IsTrue(loaded.FitToGrid);
            CollectionAssert.AreEqual(new[] { true }, announced);
        }

        /// <summary>
        /// Writes no wrapper element. The tests below find a `TimeZoneInformation` element in this
        /// output, so `ToXml` writes its own element.
        /// </summary>
        private static string Write(TimeZoneSettings settings)
        {
            var s = new StringWriter();
            using (var w = new XmlTextWriter(s))
            {
                settings.ToXml(w);
            }
            return s.ToString();
        }

        /// <summary>
        /// Starts from the legacy US defaults, changes three values, and expects a loaded copy that
        /// `Equals` the saved one. The copy reports `DSTType.US` even though its defaults came from
        /// `USA_Legacy`, and it differs from a default-constructed instance.
        /// </summary>
        [Test]
        public void TimeZoneSettings_RoundTripThroughTheVenueFile()
        {
            var saved = new TimeZoneSettings();
            saved.SetDefaults(DSTType.USA_Legacy);
            saved.StartHour = 3;
            saved.EndMinute = 30;
            // Set to a non-default value so that the serialized zone is part of what gets written
            // and read back.
            saved.SerializedStandardTimeZone = "Zone;60;Zone;Zone;Zone;;";

            var loaded = new TimeZoneSettings();
            loaded.FromXml(ReaderOn(Write(saved), "TimeZoneInformation"));

            Assert.AreEqual(saved, loaded);
            Assert.AreEqual(DSTType.US, loaded.DSTType);
            Assert.AreNotEqual(new TimeZoneSettings(), loaded);
        }

        /// <summary>
        /// Values that fail to parse ("two", "Marchember") read as 0, a valid `EndHour` of 4 is
        /// taken as given, and an absent serialized-zone attribute keeps the value the constructor
        /// set.
        /// </summary>
        [Test]
        public void TimeZoneSettings_UnreadableValuesReadAsZero_AMissingSerializedZoneKeepsTheCurrentOne()
        {
            var settings = new TimeZoneSettings();
            // Captured before the read, so the last assert can show that `FromXml` left this value
            // unchanged.
            var utc = settings.SerializedStandardTimeZone;

            settings.FromXml(ReaderOn("<TimeZoneInformation StartHour=\"two\" StartMonth=\"Marchember\" EndHour=\"4\"/>", "TimeZoneInformation"));

            Assert.AreEqual(0, settings.StartHour);
            Assert.AreEqual((MonthOfYear)0, settings.StartMonth);
            Assert.AreEqual(4, settings.EndHour);
            Assert.AreEqual(utc, settings.SerializedStandardTimeZone);
        }

        /// <summary>
        /// The expected array is the exact 17-byte output for a default-constructed instance. Any
        /// change to the defaults or to the byte layout changes it.
        /// </summary>
        [Test]
        public void TimeZoneSettings_TheDeviceGetsTheRuleAsSeventeenBytes()
        {
            var settings = new TimeZoneSettings();

            CollectionAssert.AreEqual(
                new byte[] { 1, 1, 3, 1, 11, 2, 1, 0, 0, 2, 0, 2, 0, 0, 0, 0, 0 },
                settings.ToByteAray());
        }

        /// <summary>
        /// Compares count, month and hour for both the start and the end in one assert, by packing
        /// them into object arrays.
        /// </summary>
        [Test]
        public void TimeZoneSettings_TheLegacyUSRuleRunsFromTheFirstSundayOfAprilToTheLastSundayOfOctober_At2AM()
        {
            var settings = new TimeZoneSettings();
            settings.SetDefaults(DSTType.USA_Legacy);

            // Expected: start in the first week of April at hour 2, end in the last week of
            // October at hour 2.
            Assert.AreEqual(new object[] { WeekCount.First, MonthOfYear.April, 2, WeekCount.Last, MonthOfYear.October, 2 },
                new object[] { settings.StartCount, settings.StartMonth, settings.StartHour, settings.EndCount, settings.EndMonth, settings.EndHour });
        }

        /// <summary>
        /// `AudioVenueOptions.FromXml` gates what it reads on the static
        /// `Utilities.VenueFileHeader.loadingVersion`. At 15 all four saved values load. At 14.9
        /// the prefix and the shown-on-first-drop flag keep their defaults.
        /// </summary>
        [Test]
        public void AudioVenueOptions_RoundTripThroughTheVenueFile_AFileBeforeVersion15KeepsTheDefaults()
        {
            var saved = new AudioVenueOptions
            {
                AVBRoutingMechanism = AvbStreamMode.Endpoint,
                SelectedPrefixScheme = StreamIDPrefixScheme.UserDefined,
                Prefix = "00:1C:AB:00:00:01",
                AVBVenueOptionsShownOnFirstDrop = true
            };
            // No wrapper element is written, because the tests find the `AudioVenueOptions`
            // element directly in this output.
            var s = new StringWriter();
            using (var w = new XmlTextWriter(s))
                saved.ToXml(w);
            // A default instance supplies the expected values for the file loaded as an older
            // version.
            var defaults = new AudioVenueOptions();
            // `loadingVersion` is static and shared, so the current value is saved here and
            // restored in the finally block, even when an assert fails.
            var version = Utilities.VenueFileHeader.loadingVersion;
            try
            {
                var loaded = new AudioVenueOptions();
                Utilities.VenueFileHeader.loadingVersion = 15f;
                loaded.FromXml(ReaderOn(s.ToString(), "AudioVenueOptions"));
                Assert.AreEqual(AvbStreamMode.Endpoint, loaded.AVBRoutingMechanism);
                Assert.AreEqual(StreamIDPrefixScheme.UserDefined, loaded.SelectedPrefixScheme);
                Assert.AreEqual("00:1C:AB:00:00:01", loaded.Prefix);
                Assert.IsTrue(loaded.AVBVenueOptionsShownOnFirstDrop);

                var old = new AudioVenueOptions();
                // Any version below 15 counts as older. 14.9 is the closest such value.
                Utilities.VenueFileHeader.loadingVersion = 14.9f;
                old.FromXml(ReaderOn(s.ToString(), "AudioVenueOptions"));
                Assert.AreEqual(defaults.Prefix, old.Prefix);
                Assert.IsFalse(old.AVBVenueOptionsShownOnFirstDrop);
            }
            finally
            {
                Utilities.VenueFileHeader.loadingVersion = version;
            }
        }
    }

    /// <summary>
    /// Device state mediators built on a mocked node at address 7, a mocked discovery manager, node
    /// events and a state machine. Tests change what the mocks return and then raise events or send
    /// mode messages.
    /// </summary>
    [TestFixture]
    public class DeviceStateMediatorTests
    {
        /// <summary>
        /// Used for the node, for every detected node and for the aggregator lookup, so every mock
        /// refers to one device.
        /// </summary>
        private const ushort Address = 7;
        private Mock<INode> _node;
        private Mock<INodeEvents> _nodeEvents;
        private Mock<IDiscoveryManager> _discovery;
        private Mock<IStateMachine> _modes;
        private ProductInfoCollection _products;
        /// <summary>
        /// Read lazily by the discovery mock. Null means nothing is detected at the address.
        /// </summary>
        private IDetectedNode _onlineNode;
        /// <summary>
        /// The mode most recently entered. The `IsInMode` mock answers from this field.
        /// </summary>
        private Enum _mode;

        /// <summary>
        /// `IsInMode` is true for the exact entered mode, for `MainWorkflow.Online` when that mode
        /// is an `Online` value, and for `MainWorkflow.Offline` when it is an `Offline` value. For
        /// example, with `_mode = Online.RunVenueMode`, `IsInMode(MainWorkflow.Online)` is true and
        /// `IsInMode(MainWorkflow.Offline)` is false.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
            _node = new Mock<INode>();
            _node.SetupGet(n => n.Address).Returns(Address);
            _node.SetupGet(n => n.ClassName).Returns("AmpA");
            _nodeEvents = new Mock<INodeEvents>();
            _discovery = new Mock<IDiscoveryManager>();
            // Returns through a lambda, so later assignments to `_onlineNode` change what
            // discovery reports.
            _discovery.Setup(d => d.GetOnlineNode(Address)).Returns(() => _onlineNode);
            _modes = new Mock<IStateMachine>();
            _modes.Setup(m => m.IsInMode(It.IsAny<Enum>())).Returns((Enum m) =>
                m.Equals(_mode) || (_mode is Online && m.Equals(MainWorkflow.Online)) || (_mode is Offline && m.Equals(MainWorkflow.Offline)));
            _products = new ProductInfoCollection();
            _onlineNode = null;
            // `DeviceLEDState.Instance` is a process-wide singleton. Its flags are cleared so that
            // no earlier test's LED setting leaks in.
            DeviceLEDState.Instance.IsShowingMatchedLEDs = false;
            DeviceLEDState.Instance.IsShowingUnmatchedLEDs = false;
        }

        /// <summary>
        /// Clears the singleton flags again so that tests in other fixtures start with them off.
        /// </summary>
        [TearDown]
        public void TearDown()
        {
            DeviceLEDState.Instance.IsShowingMatchedLEDs = false;
            DeviceLEDState.Instance.IsShowingUnmatchedLEDs = false;
        }

        /// <summary>
        /// A detected node at the shared address, reporting the given class name.
        /// </summary>
        private static IDetectedNode Detected(string className)
        {
            var detected = new Mock<IDetectedNode>();
            detected.SetupGet(d => d.NodeAddress).Returns(Address);
            detected.SetupGet(d => d.ClassName).Returns(className);
            return detected.Object;
        }

        /// <summary>
        /// The aggregator maps the shared address to `_node`. `NodeAddress` is set before the first
        /// mode message, so the mediator already knows its node when it handles that message.
        /// </summary>
        private DeviceStateMediator Mediator(Enum mode)
        {
            var aggregator = new Mock<INodeAggregator>();
            aggregator.Setup(a => a.GetByHiQnetAddress(Address)).Returns(_node.Object);
            var mediator = new DeviceStateMediator(aggregator.Object, _nodeEvents.Object, _discovery.Object,
                new Mock<IEventAggregator>().Object, _modes.Object, _products);
            mediator.NodeAddress = Address;
            EnterMode(mediator, mode);
            return mediator;
        }

        /// <summary>
        /// `_mode` is assigned before `Handle` runs, so any `IsInMode` call inside the handler
        /// already sees the new mode.
        /// </summary>
        private void EnterMode(DeviceStateMediator mediator, Enum mode)
        {
            _mode = mode;
            var message = new Mock<IModeEnteredMessage>();
            message.SetupGet(m => m.CallingMode).Returns(mode);
            mediator.Handle(message.Object);
        }

        /// <summary>
        /// A matched device that was online in run-venue mode and then drops off shows OFFLINE and
        /// flashes dark red. `ClearFlashingState` acknowledges the loss, which leaves an Offline
        /// state that is MatchedOnly and drawn transparent.
        /// </summary>
        [Test]
        public void RunVenue_ADeviceLostAfterSyncFlashesDarkRedUntilAcknowledged()
        {
            _onlineNode = Detected("AmpA");
            _node.SetupGet(n => n.Online).Returns(true);
            _node.SetupGet(n => n.IsMatched).Returns(true);
            var mediator = Mediator(Online.RunVenueMode);

            // Both the node's `Online` flag and the discovery lookup are switched before the event
            // is raised, so the mediator sees a consistent offline device when it reacts.
            _node.SetupGet(n => n.Online).Returns(false);
            _onlineNode = null;
            _discovery.Raise(d => d.NodeOffline += null, Detected("AmpA"));

            Assert.AreEqual("OFFLINE", mediator.DeviceStateText);
            Assert.AreEqual(DeviceStateEnabledType.FlashingWasOnline, mediator.DeviceStateEnabled);
            Assert.AreEqual(Color.DarkRed, mediator.DeviceStateColor);

            mediator.ClearFlashingState();

            Assert.AreEqual(DeviceStateType.Offline, mediator.DeviceState);
            Assert.AreEqual(DeviceStateEnabledType.MatchedOnly, mediator.DeviceStateEnabled);
            Assert.AreEqual(Color.Transparent, mediator.DeviceStateColor, "an acknowledged state is hidden");
        }

        /// <summary>
        /// Device-state flags are shown only while they are set and only outside the offline
        /// workflow. The dirty bit with an audio client error gives JobError in yellow, and the
        /// dirty bit with the offline flag gives dark red.
        /// </summary>
        [Test]
        public void RunVenue_AFlaggedSyncedDeviceShowsTheColourOfItsError_TheOfflineWorkflowIgnoresDeviceStates()
        {
            _onlineNode = Detected("AmpA");
            _node.SetupGet(n => n.Online).Returns(true);
            var mediator = Mediator(Online.RunVenueMode);

            var state = enDeviceState.DeviceDirtyBit | enDeviceState.AudioClientError;
            // The lambda reads the local `state` on every call, so each later assignment is what
            // the mediator reads back after the event.
            _node.SetupGet(n => n.CurrentDeviceState).Returns(() => state);
            _nodeEvents.Raise(e => e.DeviceStateChanged += null, Address, state);
            Assert.IsTrue(mediator.IsDeviceStateVisible);
            Assert.AreEqual(DeviceStateType.JobError, mediator.DeviceState);
            Assert.AreEqual(Color.Yellow, mediator.DeviceStateColor);

            state = enDeviceState.DeviceDirtyBit | enDeviceState.leDeviceOffline;
            _nodeEvents.Raise(e => e.DeviceStateChanged += null, Address, state);
            Assert.AreEqual(Color.DarkRed, mediator.DeviceStateColor);

            // With no flags set, the state indicator is hidden.
            state = enDeviceState.None;
            _nodeEvents.Raise(e => e.DeviceStateChanged += null, Address, state);
            Assert.IsFalse(mediator.IsDeviceStateVisible);

            // Switching to the offline workflow hides even the dirty bit.
            EnterMode(mediator, MainWorkflow.Offline);
            state = enDeviceState.DeviceDirtyBit;
            _nodeEvents.Raise(e => e.DeviceStateChanged += null, Address, state);
            Assert.IsFalse(mediator.IsDeviceStateVisible);
        }

        /// <summary>
        /// A different class name detected at the address is a conflict. Once a product lists
        /// `AmpB` as a secondary class of `AmpA`, the same detection is accepted and the state
        /// falls back to Discovered.
        /// </summary>
        [Test]
        public void AnotherProductAtTheAddressIsAConflict_AnEquivalentClassIsNot()
        {
            _onlineNode = Detected("AmpB");
            var conflicting = Mediator(MainWorkflow.Online);
            Assert.AreEqual(DeviceStateType.Conflict, conflicting.DeviceState);
            Assert.AreEqual("CONFLICT", conflicting.DeviceStateText);

            var product = new Mock<IProductInfo>();
            product.SetupGet(p => p.ProductName).Returns("Amp");
            product.SetupGet(p => p.NodeClassName).Returns("AmpA");
            product.SetupGet(p => p.SecondaryClassNames).Returns(new[] { "AmpB" });
            // The product collection is shared with the next mediator through `_products`, so the
            // mediator built below sees this product.
            _products.Add(product.Object);
            var equivalent = Mediator(MainWorkflow.Online);

            Assert.AreEqual(DeviceStateType.Discovered, equivalent.DeviceState, "no row fits: the default row of a device on the network");
        }

        /// <summary>
        /// In offline configuration mode, a detected device that is not matched shows UNMATCHED,
        /// because `IsMatched` is never set up and so reads false. In the online workflow, with
        /// nothing detected, the state is NotConnected and the text is "Uninitialized".
        /// </summary>
        [Test]
        public void MatchedDevicesMode_AnUnmatchedDeviceOnTheNetworkIsUnmatched_NoRowFitsADeviceOffIt()
        {
            _onlineNode = Detected("AmpA");
            var mediator = Mediator(Online.OfflineConfigurationMode);
            Assert.AreEqual("UNMATCHED", mediator.DeviceStateText);

            _onlineNode = null;
            var absent = Mediator(MainWorkflow.Online);
            Assert.AreEqual(DeviceStateType.NotConnected, absent.DeviceState);
            Assert.AreEqual("Uninitialized", absent.DeviceStateText);
        }

        /// <summary>
        /// No event is raised between the two asserts, so the second result comes from the mediator
        /// reading the node's `Online` flag again.
        /// </summary>
        [Test]
        public void OfflineWorkflow_AnOnlineNodeCountsAsMatched()
        {
            var mediator = Mediator(MainWorkflow.Offline);
            Assert.AreEqual(DeviceStateType.UnMatched, mediator.DeviceState);

            _node.SetupGet(n => n.Online).Returns(true);
            Assert.AreEqual(DeviceStateType.Matched, mediator.DeviceState);
        }

        /// <summary>
        /// A matched device shows green, and blinks green once matched LEDs are shown. An unmatched
        /// device stays green while only matched LEDs are shown, and turns red once unmatched LEDs
        /// are shown.
        /// </summary>
        [Test]
        public void TheLedFollowsTheMatchedFlagAndWhichLedsAreShown()
        {
            _node.SetupGet(n => n.IsMatched).Returns(true);
            var matched = Mediator(Online.OfflineConfigurationMode);
            Assert.AreEqual(DeviceStateLEDType.Green, matched.DeviceStateLED);
            matched.IsShowingMatchedLEDs = true;
            Assert.AreEqual(DeviceStateLEDType.BlinkingGreen, matched.DeviceStateLED);

            _node.SetupGet(n => n.IsMatched).Returns(false);
            var unmatched = Mediator(Online.OfflineConfigurationMode);
            Assert.AreEqual(DeviceStateLEDType.Green, unmatched.DeviceStateLED, "showing matched LEDs leaves an unmatched one green");
            unmatched.IsShowingUnmatchedLEDs = true;
            Assert.AreEqual(DeviceStateLEDType.Red, unmatched.DeviceStateLED);
        }

        /// <summary>
        /// This mediator takes only an event aggregator and a state machine, so its enabled kind
        /// depends on the current modes alone. It is Disabled in the offline workflow and while
        /// browsing, and Online otherwise. Leaving a mode other than those two changes nothing.
        /// </summary>
        [Test]
        public void ADeviceOutsideTheControlNetworkIsDisabledOfflineAndWhileBrowsing()
        {
            var modes = new HashSet<Enum>();
            // Replaces the SetUp answer, so `IsInMode` here is true only for members of the
            // `modes` set.
            _modes.Setup(m => m.IsInMode(It.IsAny<Enum>())).Returns((Enum m) => modes.Contains(m));
            var mediator = new NonHiQnetDeviceStateMediator(new Mock<IEventAggregator>().Object, _modes.Object);
            // `CallingMode` is never set up on this message, so the outcome depends on `modes`,
            // not on the message.
            var entered = new Mock<IModeEnteredMessage>().Object;
            var left = new Mock<IModeLeftMessage>();

            modes.Add(MainWorkflow.Offline);
            mediator.Handle(entered);
            Assert.AreEqual(DeviceStateEnabledType.Disabled, mediator.DeviceStateEnabled);

            modes.Clear();
            modes.Add(MainWorkflow.Online);
            left.SetupGet(m => m.CallingMode).Returns(MainWorkflow.Offline);
            mediator.Handle(left.Object);
            Assert.AreEqual(DeviceStateEnabledType.Online, mediator.DeviceStateEnabled);

            modes.Add(Offline.Browse);
            mediator.Handle(entered);
            Assert.AreEqual(DeviceStateEnabledType.Disabled, mediator.DeviceStateEnabled);

            left.SetupGet(m => m.CallingMode).Returns(Online.RunVenueMode);
            mediator.Handle(left.Object);
            Assert.AreEqual(DeviceStateEnabledType.Disabled, mediator.DeviceStateEnabled, "leaving another mode changes nothing");
        }

        /// <summary>
        /// In activate-devices mode, a switch that comes online is MatchedOnly, and a switch that
        /// then goes offline is UnMatched and Enabled.
        /// </summary>
        [Test]
        public void Switch_MatchedDevicesModeShowsASwitchThatLeftTheNetworkUnmatchedAndEnabled()
        {
            var device = new Mock<IVenueDevice>();
            // `As<IGenericSwitch>` makes the same mock object implement the switch interface, so
            // the mediator can subscribe to `SwitchOnlineStatusChanged` through the device it was
            // given.
            var networkSwitch = device.As<IGenericSwitch>();
            var mediator = new NetworkSwitchStateMediator(device.Object, new Mock<INodeAggregator>().Object,
                new Mock<IEventAggregator>().Object, _modes.Object, _products, new Mock<INetworkSwitchMonitor>().Object);
            _mode = Online.ActivateDevices;
            mediator.Handle(new Mock<IModeEnteredMessage>().Object);

            networkSwitch.Raise(s => s.SwitchOnlineStatusChanged += null, networkSwitch.Object, true);
            Assert.AreEqual(DeviceStateEnabledType.MatchedOnly, mediator.DeviceStateEnabled);

            networkSwitch.Raise(s => s.SwitchOnlineStatusChanged += null, networkSwitch.Object, false);
            Assert.AreEqual(DeviceStateType.UnMatched, mediator.DeviceState);
            Assert.AreEqual(DeviceStateEnabledType.Enabled, mediator.DeviceStateEnabled);
        }

        /// <summary>
        /// In match-and-sync mode, a matched device reports Matching with the text "Matching..".
        /// </summary>
        [Test]
        public void PMDevice_MatchAndSyncModeShowsAMatchedDeviceAsMatching()
        {
            var modes = new HashSet<Enum> { PMPreShowWorkflow.MatchAndSyncDevices };
            _modes.Setup(m => m.IsInMode(It.IsAny<Enum>())).Returns((Enum m) => modes.Contains(m));
            var aggregator = new Mock<INodeAggregator>();
            aggregator.Setup(a => a.GetByHiQnetAddress(Address)).Returns(_node.Object);
            var mediator = new PMDeviceStateMediator(aggregator.Object, _nodeEvents.Object, _discovery.Object,
                new Mock<IEventAggregator>().Object, _modes.Object, _products);
            _node.SetupGet(n => n.IsMatched).Returns(true);
            mediator.NodeAddress = Address;
            var entered = new Mock<IModeEnteredMessage>();
            entered.SetupGet(m => m.CallingMode).Returns(PMPreShowWorkflow.MatchAndSyncDevices);
            mediator.Handle(entered.Object);

            Assert.AreEqual(DeviceStateType.Matching, mediator.DeviceState);
            Assert.AreEqual("Matching..", mediator.DeviceStateText);
        }

        /// <summary>
        /// With offline devices mode active, an unmatched device is Previous_Sync even before any
        /// mode message arrives. Once it is matched it becomes Matching and SyncNoToggle. After the
        /// mode is left, an unmatched device shows OFFLINE and is Disabled. A device that is online
        /// with a fault is Error in yellow.
        /// </summary>
        [Test]
        public void PMDevice_OfflineDevicesModeShowsMatchingOrPreviousSync_OutsideItAFaultySyncedDeviceIsYellow()
        {
            var modes = new HashSet<Enum> { PMPreShowWorkflow.OfflineDevices };
            _modes.Setup(m => m.IsInMode(It.IsAny<Enum>())).Returns((Enum m) => modes.Contains(m));
            var aggregator = new Mock<INodeAggregator>();
            aggregator.Setup(a => a.GetByHiQnetAddress(Address)).Returns(_node.Object);
            var mediator = new PMDeviceStateMediator(aggregator.Object, _nodeEvents.Object, _discovery.Object,
                new Mock<IEventAggregator>().Object, _modes.Object, _products);
            var matched = false;
            // `IsMatched` reads the local flag on every call, so each `IsMatchedChanged` raise
            // below reports the value set just before it.
            _node.SetupGet(n => n.IsMatched).Returns(() => matched);
            mediator.NodeAddress = Address;
            Assert.AreEqual(DeviceStateType.Previous_Sync, mediator.DeviceState);

            matched = true;
            _nodeEvents.Raise(e => e.IsMatchedChanged += null, _node.Object);
            Assert.AreEqual(DeviceStateType.Matching, mediator.DeviceState);
            Assert.AreEqual(DeviceStateEnabledType.SyncNoToggle, mediator.DeviceStateEnabled);

            // The set is cleared before the leave message, so `IsInMode` is already false when the
            // mediator handles it.
            modes.Clear();
            var left = new Mock<IModeLeftMessage>();
            left.SetupGet(m => m.CallingMode).Returns(PMPreShowWorkflow.OfflineDevices);
            mediator.Handle(left.Object);
            matched = false;
            _nodeEvents.Raise(e => e.IsMatchedChanged += null, _node.Object);
            Assert.AreEqual("OFFLINE", mediator.DeviceStateText);
            Assert.AreEqual(DeviceStateEnabledType.Disabled, mediator.DeviceStateEnabled);

            _node.SetupGet(n => n.Online).Returns(true);
            _node.SetupGet(n => n.CurrentDeviceState).Returns(enDeviceState.Fault);
            _nodeEvents.Raise(e => e.DeviceStateChanged += null, Address, enDeviceState.Fault);
            Assert.AreEqual(DeviceStateType.Error, mediator.DeviceState);
            Assert.AreEqual(Color.Yellow, mediator.DeviceStateColor);
        }
    }

    /// <summary>
    /// Tests of the venue model, the node memento, the unmatch undo and CM1 version parsing. They
    /// use mocked factories and aggregators and a minimal device type.
    /// </summary>
    [TestFixture]
    public class VenueModelTests
    {
        /// <summary>
        /// A minimal device. `ToXml` writes its name inside a `Device` element, which the memento
        /// tests look for. `FromXml` reads nothing, so a reload leaves its properties as they were.
        /// </summary>
        public class MementoTestDevice : IVenueDevice, IStreamXml
        {
            public IVenueElementKey Key { get; set; }
            public string Name { get; set; }
            public IVenueItem Parent { get; set; }
            public Point LocationHint { get; set; }
            public string Path { get { return Name; } }
            public string FolderPath { get { return string.Empty; } }
            public string ClassName { get { return "TestDevice"; } }
            public string ParentPath { get { return string.Empty; } }
            public bool DimBluLinkDevice { get { return false; } }
            public DeviceContainerType ContainerType { get { return DeviceContainerType.None; } }
            public IProductInfo ProductInfo { get { return null; } }
            public int ItemWidth { get { return 0; } }
            public int ItemHeight { get { return 0; } }
            public bool IsReadonly { get { return false; } }
            public System.Drawing.Image ItemImage { get { return null; } }
            public bool IsVisible { get; set; }
            public int ZIndex { get; set; }
            public void Dispose() { }
            public void ToXml(XmlTextWriter w) { w.WriteElementString("Device", Name); }
            public void FromXml(XmlTextReader r) { }
        }

        /// <summary>
        /// Returns a device whose parent is a mocked rack with the key "rack-1". That key is passed
        /// out, so tests can compare it with `ParentKey`.
        /// </summary>
        private static MementoTestDevice DeviceInRack(out IVenueElementKey rackKey)
        {
            rackKey = new VenueElementKey("rack-1", VenueElementKeyType.CollectionKey);
            var rack = new Mock<IVenueItem>();
            rack.Setup(x => x.Key).Returns(rackKey);
            return new MementoTestDevice { Name = "Amp A", Parent = rack.Object };
        }


        /// <summary>
        /// `CreateAndAdd` names the container from its key ("rack-1" gives "Rack 1"), stores it
        /// under that key and hands it to the aggregator. `ChangeElementKey` moves it to the new
        /// key. A second move from the now-absent old key returns false.
        /// </summary>
        [Test]
        public void VenueModel_AddsContainersByKeyAndMovesThemToANewKey()
        {
            var collectionFactory = new Mock<INodeCollectionFactory>();
            // The factory mock returns a rack carrying exactly the name and key it was asked for,
            // so the asserts test the model's naming and storage.
            collectionFactory.Setup(x => x.Create(DeviceContainerType.Rack, It.IsAny<string>(), It.IsAny<IVenueElementKey>()))
                .Returns((DeviceContainerType t, string name, IVenueElementKey key) =>
                {
                    var rack = new Mock<INodeCollection>();
                    rack.Setup(x => x.Key).Returns(key);
                    rack.Setup(x => x.Name).Returns(name);
                    return rack.Object;
                });
            var aggregator = new Mock<INodeAggregator>();
            var model = new VenueModel(new Mock<IProductFactory>().Object, collectionFactory.Object,
                new Mock<INodeWindowHelper>().Object, aggregator.Object, new Mock<IEventAggregator>().Object,
                new Mock<INodeEvents>().Object, new Mock<IExplorer>().Object, new VenueElementCollection());

            var oldKey = new VenueElementKey("rack-1", VenueElementKeyType.CollectionKey);
            var newKey = new VenueElementKey("rack-2", VenueElementKeyType.CollectionKey);
            var created = model.CreateAndAdd(DeviceContainerType.Rack, oldKey);

            Assert.AreEqual("Rack 1", created.Name);
            Assert.AreSame(created, model.Find(oldKey));
            aggregator.Verify(x => x.AddCollection(created));

            Assert.IsTrue(model.ChangeElementKey(oldKey, newKey));
            Assert.AreSame(created, model.Find(newKey));
            Assert.IsNull(model.Find(oldKey));
            Assert.IsFalse(model.ChangeElementKey(oldKey, newKey));
        }

        /// <summary>
        /// A location with a negative X is written out and restored when the model loads again.
        /// `LocationHint` is cleared between the save and the load, so the final assert can only
        /// pass if `FromXml` set it.
        /// </summary>
        [Test]
        public void VenueModel_ADeviceLeftOfTheOriginIsSavedAndLoadedAtItsPlace()
        {
            var root = new Mock<INodeCollection>();
            root.Setup(x => x.Key).Returns(new VenueElementKey("root", VenueElementKeyType.CollectionKey));
            var aggregator = new Mock<INodeAggregator>();
            aggregator.Setup(x => x.Root).Returns(root.Object);
            var device = new MementoTestDevice { Name = "Amp A", Key = new VenueElementKey("amp-1", VenueElementKeyType.DeviceKey), LocationHint = new Point(-40, 25) };
            // Any key element resolves to the root. The later setup, for keys containing "amp-1",
            // overrides it for those keys and returns the device, so the model finds the device
            // while loading.
            root.Setup(x => x.GetByElementKey(It.IsAny<System.Xml.Linq.XElement>())).Returns(root.Object);
            root.Setup(x => x.GetByElementKey(It.Is<System.Xml.Linq.XElement>(k => k.ToString().Contains("amp-1")))).Returns(device);
            var model = new VenueModel(new Mock<IProductFactory>().Object, new Mock<INodeCollectionFactory>().Object,
                new Mock<INodeWindowHelper>().Object, aggregator.Object, new Mock<IEventAggregator>().Object,
                new Mock<INodeEvents>().Object, new Mock<IExplorer>().Object, new VenueElementCollection());
            model.AddDevice(device);
            var s = new StringWriter();
            using (var w = new XmlTextWriter(s))
                model.ToXml(w);

            device.LocationHint = Point.Empty;
            model.FromXml(new XmlTextReader(new StringReader(s.ToString())));

            Assert.AreEqual(new Point(-40, 25), device.LocationHint);
        }

        /// <summary>
        /// The factory mock records each address and each XML snapshot it is given. The aggregator
        /// hands out 40 as a new address. A plain `GetState` passes address 0 and keeps the rack
        /// key. Inside a coordinator that has the rack's key change recorded, `GetState` passes 40
        /// and reports the copied rack's key as the parent.
        /// </summary>
        [Test]
        public void NodeMemento_RebuildsTheDeviceFromItsSnapshot_AtANewAddressOnlyWhenCopying()
        {
            IVenueElementKey rackKey;
            var device = DeviceInRack(out rackKey);
            var aggregator = new Mock<INodeAggregator>();
            aggregator.Setup(x => x.GetNewNodeAddress()).Returns(40);
            var ids = new List<ushort>();
            string snapshot = null;
            var factory = new Mock<IProductFactory>();
            factory.Setup(x => x.CreateProduct(typeof(MementoTestDevice).Assembly, typeof(MementoTestDevice), It.IsAny<ushort>(), It.IsAny<Stream>()))
                .Returns((System.Reflection.Assembly a, Type t, ushort id, Stream s) =>
                {
                    ids.Add(id);
                    // Reads the stream the memento passes in, so the test can check that the saved
                    // device XML reaches the factory.
                    snapshot = new StreamReader(s).ReadToEnd();
                    return new MementoTestDevice();
                });

            var memento = new NodeMemento(device, aggregator.Object, factory.Object);
            try
            {
                Assert.AreEqual(typeof(MementoTestDevice), memento.NodeType);
                // The memento saves the device's XML to a file at `FilePath`. The finally block
                // deletes that file.
                StringAssert.Contains("<Device>Amp A</Device>", File.ReadAllText(memento.FilePath));

                // An undo (no copy) keeps the address (none here) and the parent.
                memento.GetState();
                Assert.AreEqual(rackKey, memento.ParentKey);
                StringAssert.Contains("Amp A", snapshot);

                // A paste makes a copy: a new address, and the parent's new key once it was copied.
                var copiedRackKey = new VenueElementKey("rack-2", VenueElementKeyType.CollectionKey);
                // The coordinator applies only inside this using block, so the first `GetState`
                // ran without it.
                using (Utilities.DeserializationGlobalService.SetCoordinator(new Utilities.DeserializationCoordinator(true)))
                {
                    Utilities.DeserializationGlobalService.Coordinator.RecordIdentityChange<INodeCollection, IVenueElementKey>(rackKey, copiedRackKey);
                    memento.GetState();
                    Assert.AreEqual(copiedRackKey, memento.ParentKey);
                }
                // One call to the factory per `GetState`: address 0 without the coordinator, then
                // 40 with it.
                CollectionAssert.AreEqual(new ushort[] { 0, 40 }, ids);
            }
            finally
            {
                File.Delete(memento.FilePath);
            }
        }

        /// <summary>
        /// After a round trip through `BinaryFormatter`, the memento keeps its file path, node type
        /// and parent key. `FilePaths` holds just that one path.
        /// </summary>
        [Test]
        public void NodeMemento_CrossesTheClipboardWithItsFileTypeAndParent()
        {
            IVenueElementKey rackKey;
            var memento = new NodeMemento(DeviceInRack(out rackKey));
            try
            {
                var stream = new MemoryStream();
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, memento);
                stream.Position = 0;
                var read = (INodeMemento)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);

                Assert.AreEqual(memento.FilePath, read.FilePath);
                Assert.AreEqual(typeof(MementoTestDevice), read.NodeType);
                Assert.AreEqual(rackKey, read.ParentKey);
                CollectionAssert.AreEqual(new[] { memento.FilePath }, read.FilePaths);
            }
            finally
            {
                File.Delete(memento.FilePath);
            }
        }

        /// <summary>
        /// `Execute` clears both `IsMatched` and `WasMatched`, and `Unexecute` sets both again.
        /// Once the venue no longer finds the device by key, `Execute` returns false and the device
        /// is left as it was.
        /// </summary>
        [Test]
        public void UnmatchingADeviceIsUndoneByMatchingItAgain_ADeviceGoneFromTheVenueIsLeft()
        {
            var key = new Mock<IVenueElementKey>().Object;
            var device = new Mock<IAddressableDevice>();
            device.SetupGet(d => d.Key).Returns(key);
            // `SetupProperty` makes these mock properties keep whatever the command assigns,
            // starting from true.
            device.SetupProperty(d => d.IsMatched, true);
            device.SetupProperty(d => d.WasMatched, true);
            var venue = new Mock<IVenueModel>();
            venue.Setup(v => v.Find(key)).Returns(device.Object);
            var unmatch = new Venue.ViewModels.UndoUnmatchDevice(device.Object, venue.Object);

            Assert.IsTrue(unmatch.Execute());
            Assert.IsFalse(device.Object.IsMatched);
            Assert.IsFalse(device.Object.WasMatched, "not matched again by itself when it comes back");

            Assert.IsTrue(unmatch.Unexecute());
            Assert.IsTrue(device.Object.IsMatched);
            Assert.IsTrue(device.Object.WasMatched);

            // The device is gone from the venue, so the lookup now gives null.
            venue.Setup(v => v.Find(key)).Returns((IVenueItem)null);
            Assert.IsFalse(unmatch.Execute());
            Assert.IsTrue(device.Object.IsMatched);
        }

        /// <summary>
        /// A null `reported` value makes `GetAttribute` return null. Any other value is wrapped as
        /// the CM1 software version attribute, either as bytes or as a string.
        /// </summary>
        private static string CM1Version(object reported, out SampleRate rate)
        {
            var node = new Mock<IDetectedNode>();
            var id = (ushort)Explorer.BLU_CUSTOM_ATTRIBUTES.BLU_CM1_SOFTWARE_VERSION_STRING;
            node.Setup(n => n.GetAttribute(id)).Returns(reported == null ? null : new ATTRIB_DATA { ID = id, Val = reported });
            return Venue.ViewModels.BLUFirmwareHelper.GetCM1Version(node.Object, out rate);
        }

        [Test]
        public void CM1VersionAndSampleRateComeFromTheReportedVersionString()
        {
            SampleRate rate;
            Assert.AreEqual("2.1.7", CM1Version(System.Text.Encoding.BigEndianUnicode.GetBytes("2.1.7.96\0"), out rate));
            Assert.AreEqual(SampleRate.SR_96, rate);

            Assert.AreEqual("2.1.7", CM1Version("2.1.7.48", out rate));
            Assert.AreEqual(SampleRate.SR_48, rate);
        }

        /// <summary>
        /// A fourth part that is not a known rate (44) still gives the version but a rate of NONE.
        /// A three-part string, or no attribute at all, gives a null version and NONE.
        /// </summary>
        [Test]
        public void CM1_AnUnknownRateIsNone_AStringOfOtherShapeOrNoneAtAllGivesNoVersion()
        {
            SampleRate rate;
            Assert.AreEqual("2.1.7", CM1Version("2.1.7.44", out rate));
            Assert.AreEqual(SampleRate.NONE, rate);

            Assert.IsNull(CM1Version("2.1.7", out rate));
            Assert.AreEqual(SampleRate.NONE, rate);

            Assert.IsNull(CM1Version(null, out rate));
            Assert.AreEqual(SampleRate.NONE, rate);
        }
    }
}
