/*
 * Exercises the AVB stream helpers and the BLU link bus manager through their public calls. The
 * stream-ID and configuration-string tests pass strings straight to EthernetAVUtilities. The
 * talker tests build state variables, hand them to AVBTalkerStreamFactory, then rewrite the
 * configuration variable and fire its change notification to drive the talker. Third-party streams
 * go through the singleton NonHiQNetAVBTalkerStreamManager, which the teardown recreates after
 * each test along with destroying the node collection. The bus manager tests use Moq buses from
 * Bus, whose slots report a chosen number of transmitting devices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.AVB;
using TELTANEX.VALRIBEX.Storage.BLULink;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace PMShell.Tests
{
   /// <summary>
   /// 015's AVB talker streams (stream IDs, configuration strings, third-party streams saved with
   /// the venue) and the BLU link bus manager.
   /// </summary>
   [TestFixture]
   public class TeltanexAvbTests
   {
      /// <summary>
      /// One stream ID written as eight colon-separated hex bytes with no style prefix; it decodes
      /// to 0x001CAB1234560001.
      /// </summary>
      private const string ID = "00:1C:AB:12:34:56:00:01";

      [TearDown]
      public void TearDown()
      {
         // Both shared instances are reset after every test, because several tests set up node 12
         // and add streams to the same third-party manager.
         NodeCollectionManager.DestroyInstance();
         NonHiQNetAVBTalkerStreamManager.CreateInstance();
      }

      [Test]
      public void StreamIDs_DecodeWithAndWithoutTheirStyle_AndMalformedOnesAreNoStream()
      {
         // A plain ID and one with a style prefix decode to the same 64-bit number: the eight
         // bytes in order, most significant first.
         Assert.That(EthernetAVUtilities.DecodeStreamIDFromString(ID), Is.EqualTo(0x001CAB1234560001UL));
         Assert.That(EthernetAVUtilities.DecodeStreamIDFromString("Direct:" + ID), Is.EqualTo(0x001CAB1234560001UL));
         Assert.That(EthernetAVUtilities.ValidateStreamIDMode("direct:" + ID), Is.True, "style names are not case sensitive");

         // Each bad input decodes to 0 and fails validation: empty, null, only seven bytes, an
         // unknown style, a one-digit byte, a non-hex digit, and two style prefixes.
         foreach (string bad in new[] { "", null, "00:1C:AB:12:34:56:00", "Sideways:" + ID, "00:1C:AB:12:34:56:00:1", "00:1C:AB:12:34:56:00:G1", "Direct:Auto:" + ID })
         {
            Assert.That(EthernetAVUtilities.DecodeStreamIDFromString(bad), Is.EqualTo(0UL), bad);
            Assert.That(EthernetAVUtilities.ValidateStreamIDMode(bad), Is.False, bad);
         }
      }

      [Test]
      public void ConfigurationStrings_DecodeIntoIdStyleSlotsAndInputs()
      {
         // The configuration format is "stream= ", the styled ID, "@" and comma-separated slot
         // numbers, then " inputs=" and comma-separated input names, which may contain spaces.
         const string config = "stream= Direct:" + ID + "@0,1,2 inputs=In 1,In 2,In 3";
         Assert.That(EthernetAVUtilities.DecodeStreamIDWithTypeFromString(config), Is.EqualTo("Direct:" + ID));
         Assert.That(EthernetAVUtilities.DecodeStreamIdentificationStyle(config), Is.EqualTo(AvbStreamMode.Direct));
         Assert.That(EthernetAVUtilities.DecodeSlotMapFromString(config), Is.EqualTo(new ushort[] { 0, 1, 2 }));
         Assert.That(EthernetAVUtilities.DecodeInputMapString(config), Is.EqualTo(new[] { "In 1", "In 2", "In 3" }));

         // A missing style gives Unknown, a missing "@" gives no slots and a missing "inputs="
         // gives no inputs, all without an exception.
         Assert.That(EthernetAVUtilities.DecodeStreamIdentificationStyle("stream= " + ID), Is.EqualTo(AvbStreamMode.Unknown));
         Assert.That(EthernetAVUtilities.DecodeSlotMapFromString("stream= " + ID), Is.Empty);
         Assert.That(EthernetAVUtilities.DecodeInputMapString("stream= " + ID + "@0"), Is.Empty);
         // A missing stream part, or a slot that is not a number, throws FormatException instead.
         Assert.Throws<System.FormatException>(() => EthernetAVUtilities.DecodeStreamIDWithTypeFromString("inputs=a"));
         Assert.Throws<System.FormatException>(() => EthernetAVUtilities.DecodeSlotMapFromString("stream= " + ID + "@0,x inputs=a"));
      }

      [Test]
      public void HiQNetTalker_ReadsItsConfigurationVariable_AndAnUnreadableOneLeavesItUnconfigured()
      {
         StorageTests.CreateManagerWithNode12();
         var config = new StateVariable(1, 1, null) { Value = "stream= Direct:" + ID + "@0,1 inputs=a,b" };
         var name = new StateVariable(1, 4, null) { Value = "Main" };
         // The talker reads the configuration variable when it is made; the variable with ID 4
         // supplies StreamName.
         IHiQNetAVBTalkerStream talker = AVBTalkerStreamFactory.Create(0, config, new StateVariable(1, 2, null), new StateVariable(1, 3, null), name);

         Assert.That(talker.IsConfigured, Is.True);
         Assert.That(talker.StreamIDWithType, Is.EqualTo("Direct:" + ID));
         Assert.That(talker.StreamMode, Is.EqualTo(AvbStreamMode.Direct));
         Assert.That(talker.StreamName, Is.EqualTo("Main"));

         // Each rewrite is followed by FireChangeNotification before the talker is checked. An
         // unparsable slot unconfigures it, a style-less ID configures it with Unknown mode, and
         // an all-zero ID unconfigures it again.
         config.Value = "stream= Direct:" + ID + "@0,x inputs=a,b";
         config.FireChangeNotification(this, eSvChangeType.Programmatic);
         Assert.That(talker.IsConfigured, Is.False);

         config.Value = "stream= " + ID + "@0 inputs=a";
         config.FireChangeNotification(this, eSvChangeType.Programmatic);
         Assert.That(talker.IsConfigured, Is.True);
         Assert.That(talker.StreamMode, Is.EqualTo(AvbStreamMode.Unknown));

         config.Value = "stream= 00:00:00:00:00:00:00:00@0 inputs=a";
         config.FireChangeNotification(this, eSvChangeType.Programmatic);
         Assert.That(talker.IsConfigured, Is.False, "stream ID 0 is no stream");

         // The device's own Set writes the configuration that a talker on the same variable reads.
         talker.GetType().GetMethod("Set").Invoke(talker, new object[] { new ushort[] { 4, 5 }, new[] { "x", "y" }, AvbStreamMode.Direct, "Direct:" + ID, "Main", null });
         Assert.That(config.Value, Is.EqualTo("stream= Direct:" + ID + "@4,5 inputs=x,y"));
         // A second talker built on the same variable reads the written configuration back.
         IHiQNetAVBTalkerStream reader = AVBTalkerStreamFactory.Create(0, config, new StateVariable(1, 2, null), new StateVariable(1, 3, null), name);
         Assert.That(reader.IsConfigured, Is.True);
         Assert.That(reader.StreamIDWithType, Is.EqualTo("Direct:" + ID));
      }

      [Test]
      public void HiQNetTalker_AModeChangeIsAnnouncedAsTheModeAndTheIdChangeCarriesTheId()
      {
         StorageTests.CreateManagerWithNode12();
         var config = new StateVariable(1, 1, null) { Value = "stream= Direct:" + ID + "@0,1 inputs=a,b" };
         IHiQNetAVBTalkerStream talker = AVBTalkerStreamFactory.Create(0, config, new StateVariable(1, 2, null), new StateVariable(1, 3, null), new StateVariable(1, 4, null) { Value = "Main" });
         var changes = new List<StreamChangesEventArgs>();
         // Every argument is cast to StreamChangesEventArgs, so an event raised with any other
         // argument type would throw InvalidCastException inside this handler.
         talker.PropertyChanged += (s, e) => changes.Add((StreamChangesEventArgs)e);

         // Switching Direct to MultiCast must raise exactly one StreamMode change with old and new
         // modes and exactly one StreamId change with the full styled ID; Single fails on none or
         // two.
         config.Value = "stream= MultiCast:" + ID + "@0,1 inputs=a,b";
         config.FireChangeNotification(this, eSvChangeType.Programmatic);

         var mode = changes.Single(c => c.PropertyName == "StreamMode");
         Assert.That(mode.OldValue, Is.EqualTo(AvbStreamMode.Direct));
         Assert.That(mode.NewValue, Is.EqualTo(AvbStreamMode.MultiCast));
         var id = changes.Single(c => c.PropertyName == "StreamId");
         Assert.That(id.NewValue, Is.EqualTo("MultiCast:" + ID));
      }

      [Test]
      public void ThirdPartyTalkers_AreSavedWithTheVenueAndReadBackOncePerStreamId()
      {
         StorageTests.CreateManagerWithNode12();
         var manager = NonHiQNetAVBTalkerStreamManager.Instance;
         // The third-party factory takes device name, stream name, ID and channel names.
         INonHiQNetAVBTalkerStream stream = AVBTalkerStreamFactory.Create("Console", "Mains", ID, new[] { "L", "R" });
         Assert.That(manager.TryAddToTPSManager(stream), Is.True);
         // The second stream is refused only because it shares the ID; its device, name and
         // channels all differ.
         Assert.That(manager.TryAddToTPSManager(AVBTalkerStreamFactory.Create("Other", "Copy", ID, new[] { "M" })), Is.False, "same stream ID");

         var text = new StringWriter();
         // Disposing the writer before reading ensures the XML text is complete.
         using (var writer = new XmlTextWriter(text))
         {
            manager.ToXml(writer);
         }

         // The manager is recreated and the same XML is read twice; Single proves the second read
         // adds no duplicate for that stream ID.
         NonHiQNetAVBTalkerStreamManager.CreateInstance();
         NonHiQNetAVBTalkerStreamManager.Instance.FromXml(new XmlTextReader(new StringReader(text.ToString())));
         NonHiQNetAVBTalkerStreamManager.Instance.FromXml(new XmlTextReader(new StringReader(text.ToString())));

         var read = NonHiQNetAVBTalkerStreamManager.Instance.NonHiQNetTalkerStreams.Single();
         Assert.That(read.DeviceName, Is.EqualTo("Console"));
         Assert.That(read.StreamName, Is.EqualTo("Mains"));
         Assert.That(read.StreamIDWithType, Is.EqualTo(ID));
         // Tx reports the device name the stream was made with.
         Assert.That(read.Tx, Is.EqualTo("Console"));
      }

      [Test]
      public void StreamIds_AreTakenByAnyOtherTalkerOfTheSameRawId()
      {
         StorageTests.CreateManagerWithNode12();
         INonHiQNetAVBTalkerStream stream = AVBTalkerStreamFactory.Create("Console", "Mains", ID, new[] { "L" });
         NonHiQNetAVBTalkerStreamManager.Instance.TryAddToTPSManager(stream);

         // Taken-ness compares raw IDs: the style prefix is ignored, a null exclude checks against
         // every stream, and passing the stream itself excludes it.
         Assert.That(EthernetAVUtilities.CheckIfStreamIDIsAlreadyTaken("Direct:" + ID, null), Is.True, "the style is not part of the ID");
         Assert.That(EthernetAVUtilities.CheckIfStreamIDIsAlreadyTaken(ID, stream), Is.False, "a talker does not take its own ID");
         Assert.That(EthernetAVUtilities.CheckIfStreamIDIsAlreadyTaken("00:1C:AB:12:34:56:00:02", null), Is.False);

         var streams = new List<IAVBStreamInfo>
         {
            new AVBStreamInfo { StreamIDWithType = "00:1C:AB:12:34:56:01:00" },
            new AVBStreamInfo { StreamIDWithType = "Direct:00:1C:AB:12:34:56:00:FF" },
         };
         // As text "00:…" would sort before "Direct:…", but the comparer orders by decoded number,
         // so 0xFF comes before 0x100.
         streams.Sort(new AVBStreamInfoComparer());
         Assert.That(streams[0].StreamIDWithType, Does.EndWith("00:FF"), "ordered by number, not by text");
      }

      [Test]
      public void AvbHealthPanel_ListsTheVenueStreamsByStreamId()
      {
         StorageTests.CreateManagerWithNode12();
         NonHiQNetAVBTalkerStreamManager.Instance.TryAddToTPSManager(AVBTalkerStreamFactory.Create("B", "Second", "00:00:00:00:00:00:01:00", new[] { "L" }));
         NonHiQNetAVBTalkerStreamManager.Instance.TryAddToTPSManager(AVBTalkerStreamFactory.Create("A", "First", "Direct:00:00:00:00:00:00:00:FF", new[] { "L" }));
         var panel = new EthernetAVBHealthPanelViewModel();

         // Refreshing twice still lists each stream once, ordered by ID: A's 0xFF before B's
         // 0x100, though A was added second.
         panel.RefreshStreams();
         panel.RefreshStreams();

         Assert.That(panel.Streams.Select(s => s.StreamName), Is.EqualTo(new[] { "First", "Second" }));
      }

      [Test]
      public void AvbCompatibleDevices_AreTheAvbBluLinkDevicesAndProductsWithAvb()
      {
         StorageTests.CreateManagerWithNode12();
         // The AVB variant of the 824 counts as AVB compatible and the plain one does not.
         Assert.That(EthernetAVUtilities.IsAVBCompatibleDevice((ushort)RALRAREXNodeClassID.BluLink824AVB), Is.True);
         Assert.That(EthernetAVUtilities.IsAVBCompatibleDevice((ushort)RALRAREXNodeClassID.BLULink824), Is.False);
         // Each byte becomes two upper-case hex digits, keeping leading zeros, joined by colons.
         Assert.That(EthernetAVUtilities.ConvertMacAddressInBytesToString(new byte[] { 0, 0x1c, 0xab, 1, 2, 0xff }), Is.EqualTo("00:1C:AB:01:02:FF"));
      }

      /// <summary>
      /// Builds a mocked bus with the given ID; each later argument adds one slot, numbered from 1
      /// by slotId++, whose TxDevices lists that many mocked nodes. Id is settable, and ToXml
      /// returns an empty BusData element the XML test looks for.
      /// </summary>
      private static IBLULinkBus Bus(ushort id, params int[] transmittersPerSlot)
      {
         var slots = new ObservableCollection<IBLULinkBusSlot>();
         ushort slotId = 1;
         foreach (int transmitters in transmittersPerSlot)
         {
            var slot = new Mock<IBLULinkBusSlot>();
            slot.Setup(s => s.SlotId).Returns(slotId++);
            slot.Setup(s => s.TxDevices).Returns(Enumerable.Range(0, transmitters).Select(i => new Mock<INode>().Object).ToList());
            slots.Add(slot.Object);
         }
         var bus = new Mock<IBLULinkBus>();
         bus.SetupProperty(b => b.Id, id);
         bus.Setup(b => b.Name).Returns("Bus " + id);
         bus.Setup(b => b.BusSlots).Returns(slots);
         bus.Setup(b => b.ToXml()).Returns(new System.Xml.Linq.XElement("BusData"));
         return bus.Object;
      }

      [Test]
      public void BluLinkBusManager_KeepsTheBusesAndTheirSelection_AndBlocksGoingOnlineOnASharedSlot()
      {
         var manager = new BLULinkBusManager();
         var added = new List<IBLULinkBus>();
         var removed = new List<IBLULinkBus>();
         manager.BLuLinkBusAdded += added.Add;
         manager.BLuLinkBusRemoved += removed.Add;
         // Bus 1 has one transmitter on slot 1 and none on slot 2; bus 2 has one on slot 1.
         IBLULinkBus first = Bus(1, 1, 0), second = Bus(2, 1);

         manager.AddBluLinkBus(first);
         manager.AddBluLinkBus(second);
         // Adding an already held bus raises no second added event.
         manager.AddBluLinkBus(first);
         Assert.That(added, Is.EqualTo(new[] { first, second }));
         Assert.That(manager.GetBusById(2), Is.SameAs(second));
         Assert.That(manager.CanGoOnlineBusState(false), Is.True);

         manager.SelectedBluLinkBus = first;
         // Removing the selected bus moves the selection to the remaining bus; removing it again
         // raises no event.
         manager.RemoveBluLinkBus(first);
         manager.RemoveBluLinkBus(first);
         Assert.That(removed, Is.EqualTo(new[] { first }));
         Assert.That(manager.SelectedBluLinkBus, Is.SameAs(second));

         // Bus 3's slot 2 has two transmitters, which is enough to block going online.
         manager.AddBluLinkBus(Bus(3, 0, 2));
         Assert.That(manager.CanGoOnlineBusState(false), Is.False, "two devices transmit on slot 2 of bus 3");

         // RevertToDefault clears both the buses and the selection.
         manager.RevertToDefault();
         Assert.That(manager.BluLinkBusList, Is.Empty);
         Assert.That(manager.SelectedBluLinkBus, Is.Null);
      }

      [Test]
      public void BluLinkBusManager_ReadsItsSavedBusesIntoTheBusesOfTheirIds()
      {
         var saved = new BLULinkBusManager { BusCreationCounter = 5 };
         saved.AddBluLinkBus(Bus(2));
         var text = new StringWriter();
         using (var writer = new XmlTextWriter(text))
         {
            // The test supplies the BLULinkBusInfo element around what the manager writes,
            // including counter 5 and bus 2's BusData.
            writer.WriteStartElement("BLULinkBusInfo");
            saved.ToXml(writer);
            writer.WriteEndElement();
         }

         // Mock.Get recovers the mocks so their FromXml calls can be verified; the reading manager
         // already holds buses 2 and 3.
         var busMock = Mock.Get(Bus(2));
         var other = Mock.Get(Bus(3));
         var manager = new BLULinkBusManager();
         manager.AddBluLinkBus(busMock.Object);
         manager.AddBluLinkBus(other.Object);
         var reader = new XmlTextReader(new StringReader(text.ToString()));
         // MoveToContent places the reader on the root element before the manager reads.
         reader.MoveToContent();
         manager.FromXml(reader);

         Assert.That(manager.BusCreationCounter, Is.EqualTo(5));
         // Only the bus whose ID matches the saved one receives the BusData element, exactly once.
         busMock.Verify(b => b.FromXml(It.Is<System.Xml.Linq.XElement>(x => x.Name == "BusData")), Times.Once());
         other.Verify(b => b.FromXml(It.IsAny<System.Xml.Linq.XElement>()), Times.Never());
      }
   }
}
