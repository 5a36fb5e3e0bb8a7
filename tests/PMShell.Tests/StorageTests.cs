/*
 * NUnit tests for the stored venue models: speaker circuits and the bands their models and array
 * modes give, stacking rules, venue keys, IO cards, container panels, node naming and addressing,
 * the preferences file, venue preset choices, panel presets, node sort order and the stored
 * speaker names. Most tests build plain objects with Moq mocks for their services. Several tests
 * reach process-wide singletons instead: NodeCollectionManager, PMCompositionRoot, Caliburn's
 * IoC.GetInstance, the utilities ServiceLocator, Presets.VenuePresetRecall and
 * PresetServiceProvider. Each test that sets one of these restores or destroys it in a finally
 * block or a TearDown, so the state does not carry over into the next test.
 * CreateManagerWithNode12 is the shared setup for the node-manager tests, and each of its callers
 * destroys the manager afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using Storage.Models;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using FormId = Utilities.FormId;
using IQNetAddress = Utilities.IQNetAddress;

namespace PMShell.Tests
{
   /// <summary>
   /// The storage models of part 015: rack templates and racks, speaker bandpass rules,
   /// stacking rules, venue keys, IO cards and node addressing.
   /// </summary>
   [TestFixture]
   public class StorageTests
   {
      [Test]
      public void SpeakerCircuit_PairsFreeBandpassesOfItsTypeAndSurvivesXml()
      {
         // The next test maps labels such as "L1 + L2" to BandpassChannelTypes through this cache,
         // and the circuit is expected to map its labels the same way. The cache is registered
         // only when none is present, so a cache added earlier in the run is kept.
         if (Utilities.ServiceLocator.Instance.GetService<IEnumDescConverterCache>() == null)
            Utilities.ServiceLocator.Instance.AddService<IEnumDescConverterCache>(new global::Storage.EnumDescConverterCache());
         // Three labels give three bandpasses: index 0 is L1L2, index 1 is M and index 2 is H. The
         // arguments left null are not used by anything this test checks.
         var circuit = new SpeakerCircuit(null, 3, new SpeakerModel(Model.VT4889), null, new[] { "L1 + L2", "M", "H" }, null, null);
         Assert.That(circuit.Bandpasses.Select(b => b.Type), Is.EqualTo(new[] { BandpassChannelTypes.L1L2, BandpassChannelTypes.M, BandpassChannelTypes.H }));

         var mid = new SpeakerBandpass(null, 9, 0, "M", null, null);
         // Associating by type alone picks the free bandpass with the same type. For an "M" that
         // is index 1, so the call returns the circuit's own bandpass at 1 and not the argument.
         Assert.That(circuit.Associate(mid), Is.SameAs(circuit.GetBandpass(1)));
         Assert.That(circuit.HasUnassociatedType(BandpassChannelTypes.M), Is.False);
         Assert.That(circuit.Associate(new SpeakerBandpass(null, 9, 1, "M", null, null)), Is.Null, "no free bandpass of that type is left");
         // The overload that takes an index tries only that slot. Slot 2 holds H, so an L1L2
         // bandpass is refused there even though slot 0 has the matching type.
         Assert.That(circuit.Associate(2, new SpeakerBandpass(null, 9, 2, "L1L2", null, null)), Is.Null, "the bandpass at 2 is of another type");
         Assert.That(circuit.IndexOf(mid), Is.EqualTo(-1));

         // Index 1 held the only association, so removing it leaves the circuit with nothing
         // associated. The XML round trip below therefore copies a circuit with no associations.
         circuit.RemoveAssociation(1);
         Assert.That(circuit.HasAssociatedBandpass, Is.False);

         // FromXml gets null for its other arguments. The copy is checked only for its id, its
         // speaker model and the order of its band types, all of which it must read back from the
         // XML.
         var copy = SpeakerCircuit.FromXml(circuit.ToXml(), null, null, null);
         Assert.That(copy.Id, Is.EqualTo(3));
         Assert.That(copy.SpeakerModel, Is.EqualTo(new SpeakerModel(Model.VT4889)));
         Assert.That(copy.Bandpasses.Select(b => b.Type), Is.EqualTo(circuit.Bandpasses.Select(b => b.Type)));
      }

      [Test]
      public void BandpassFactory_BandsFollowTheModelAndTheArrayModes()
      {
         var passive = new SpeakerModel(Model.VT4889);
         // For a passive VT4889, LowFrequencyModes.Discrete keeps two separate low bands (L1, L2).
         // SingleModel on the next call merges them into the single "L1 + L2" band, so the result
         // has three bands instead of four.
         Assert.That(BandpassFactory.Make(passive, SubwooferModes.Parallel, LowFrequencyModes.Discrete, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "L1", "L2", "M", "H" }));
         Assert.That(BandpassFactory.Make(passive, SubwooferModes.Parallel, LowFrequencyModes.SingleModel, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "L1 + L2", "M", "H" }));
         Assert.That(BandpassFactory.Make(new SpeakerModel(Model.VT4889, PoweredInput.DPDA), SubwooferModes.Discrete, LowFrequencyModes.Discrete, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "L", "M", "H" }), "a powered box ignores the array's modes");
         // With SmallboxModes.TwoWay this model splits into two bands, "2W L" and "2W MH". The
         // subwoofer, low-frequency and V20 modes passed alongside do not change the result.
         Assert.That(BandpassFactory.Make(new SpeakerModel(Model.VRX932LA_1), SubwooferModes.Parallel, LowFrequencyModes.Discrete, SmallboxModes.TwoWay, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "2W L", "2W MH" }));
         // A VT4880 gives the sub bands S1 and S2 under these modes.
         Assert.That(BandpassFactory.Make(new SpeakerModel(Model.VT4880), SubwooferModes.Discrete, LowFrequencyModes.Discrete, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "S1", "S2" }));
      }

      [Test]
      public void BandpassLabels_SpeakerLabelsAndRackNamesAreOneBandpassType()
      {
         var cache = new global::Storage.EnumDescConverterCache();
         // The speaker-side label with spaces and plus sign ("L1 + L2") and the bare rack name
         // ("L1L2") both parse to the same enum value. This is what lets circuit labels and rack
         // bandpasses be compared as one type.
         Assert.That(cache.StringToEnum<BandpassChannelTypes>("L1 + L2"), Is.EqualTo(BandpassChannelTypes.L1L2));
         Assert.That(cache.StringToEnum<BandpassChannelTypes>("L1L2"), Is.EqualTo(BandpassChannelTypes.L1L2));
         Assert.That(cache.StringToEnum<BandpassChannelTypes>("2W MH"), Is.EqualTo(BandpassChannelTypes.TwoWayMH));
         // IsCompatible is not symmetric: a SUB slot accepts an S1S2 bandpass, but an S1S2 slot
         // does not accept SUB. Callers must therefore pass the two arguments in the right order.
         Assert.That(BandpassTypesTests.IsCompatible("SUB", "S1S2"), Is.True);
         Assert.That(BandpassTypesTests.IsCompatible("S1S2", "SUB"), Is.False);
      }

      [Test]
      public void StackableSpeakers_OnlyLighterBoxesOfTheFamilyHangBelow()
      {
         var sub = new SpeakerModel(Model.VT4880);
         var top = new SpeakerModel(Model.VT4889);
         var downfill = new SpeakerModel(Model.VT4886);

         // "Lighter" runs one way only. The sub lists both the top and the downfill below it,
         // while the top lists the downfill but not the sub.
         Assert.That(StackableSpeakers.GetLighterModels(sub), Does.Contain(top).And.Contain(downfill));
         Assert.That(StackableSpeakers.GetLighterModels(top), Does.Contain(downfill).And.Not.Contain(sub));
         // Only models of the sub's own family are offered as lighter boxes.
         Assert.That(StackableSpeakers.GetLighterModels(sub), Has.None.Matches<SpeakerModel>(m => m.Family != Family.VerTec));
         // Two models for which AmbiguousOrder is true cannot be ranked against each other by this
         // rule.
         Assert.That(StackableSpeakers.AmbiguousOrder(top, new SpeakerModel(Model.VT4888)), Is.True);
         // A combination that mixes a VTX_V25 with a VT4889 is reported as not buildable.
         Assert.That(StackableSpeakers.IsSpeakerCombinationBuildable(new[] { top, new SpeakerModel(Model.VTX_V25) }), Is.False);
      }

      [Test]
      public void StackableSpeakers_SubsBelongAtTheHeavyEndAndPresetsTakeOneModelOfEach()
      {
         var sub = new SpeakerModel(Model.VT4880);
         var top = new SpeakerModel(Model.VT4889);

         // In a flown array (second argument false) subs must come first, at the heavy end: sub,
         // top, top passes.
         Assert.That(StackableSpeakers.CombinationFollowsSubRules(new[] { sub, top, top }, false), Is.True);
         // The same two boxes with the sub after the top fail when flown. The next line shows that
         // this order passes when the second argument is true.
         Assert.That(StackableSpeakers.CombinationFollowsSubRules(new[] { top, sub }, false), Is.False);
         Assert.That(StackableSpeakers.CombinationFollowsSubRules(new[] { top, sub }, true), Is.True, "a ground stack stands on its subs");
         // Repeating one top model next to a sub is acceptable for presets. Two different top
         // models (VT4889 with VT4888) are flagged as a bad combination.
         Assert.That(StackableSpeakers.IsBadCombinationForPresets(new[] { sub, top, top }), Is.False);
         Assert.That(StackableSpeakers.IsBadCombinationForPresets(new[] { top, new SpeakerModel(Model.VT4888) }), Is.True);
      }

      [Test]
      public void VenueKeys_CollectionKeysAreVenueCollectionKeysEqualById()
      {
         // The factory's key type decides the concrete class: CollectionKey gives a
         // VenueCollectionKey, while DeviceKey gives some other key class.
         IVenueElementKey key = VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.CollectionKey);
         Assert.That(key, Is.InstanceOf<VenueCollectionKey>());
         Assert.That(VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey), Is.Not.InstanceOf<VenueCollectionKey>());

         // A hand-built element carrying only the key's attribute string parses back into a key
         // that equals the original. Equality therefore rests on the stored value and not on
         // object identity.
         var saved = new XElement("VenueCollectionKey", new XAttribute("Value", key.ToXmlAttributeString()));
         Assert.That(new VenueCollectionKey(saved), Is.EqualTo(key));
         // MakeKeyFromXml chooses the key class from the XML itself, so a saved collection key
         // comes back as a VenueCollectionKey.
         Assert.That(VenueElementKeyFactory.Instance.MakeKeyFromXml(key.ToXml()), Is.InstanceOf<VenueCollectionKey>());
      }

      [Test]
      public void IOCardConfiguration_XmlRoundTripKeepsCardsAndKeys()
      {
         // Two slots are set up: slot 0 holds an input card and slot 1 is empty (null).
         var cards = new IOCardConfiguration(new KnownProcessingObjectTypes?[] { KnownProcessingObjectTypes.InputCard, null });
         // Keys are created only for occupied slots, which is why Keys[1] stays null below.
         cards.CreateKeysForCurrentDevice();
         Assert.That(cards.Keys[0], Is.Not.Null);
         Assert.That(cards.Keys[1], Is.Null, "an empty slot has no keys");

         // A configuration built with null types gets its slot types, keys and buddy keys from the
         // XML alone.
         var copy = new IOCardConfiguration(null);
         copy.FromXml(cards.ToXml());

         Assert.That(copy.TypesAreEqual(cards), Is.True);
         Assert.That(copy.Keys, Is.EqualTo(cards.Keys));
         Assert.That(copy.BuddyKeys, Is.EqualTo(cards.BuddyKeys));
         // A configuration whose two slots are both empty differs in type from the saved one, so
         // TypesAreEqual really compares each slot.
         Assert.That(new IOCardConfiguration(new KnownProcessingObjectTypes?[] { null, null }).TypesAreEqual(cards), Is.False);
      }

      [Test]
      public void AContainerSavedWhileItsPanelPaneIsClosedKeepsItsPanelId()
      {
         // The panel id is set on the container, and the container is then read back into a new
         // model that has an empty name and the same key. Only the id's survival through
         // ToXml/FromXml is checked, since the rack's panel pane is never opened.
         var rack = new ContainerPanelModel("Rack", null) { ContainerPanelId = new FormId(3, 4, 7) };

         var read = new ContainerPanelModel(string.Empty, rack.Key);
         read.FromXml(rack.ToXml());

         Assert.That(read.ContainerPanelId, Is.EqualTo(new FormId(3, 4, 7)));
      }

      [Test]
      public void Node_IsFoundByAddressAndRenamedInItsFolder()
      {
         // The tree is root, then folder "Hall", then node 12. Folder membership sets node.Parent,
         // and the root searches its folders by address.
         var root = new RootNodeCollection();
         var hall = new NodeCollection { Name = "Hall" };
         root.Add(hall);
         var node = new Node(12, false, null);
         hall.Add(node);

         var renames = new List<string>();
         // The handler records each rename as old>new.
         node.NodeNameChanged += (n, oldName, newName) => renames.Add(oldName + ">" + newName);
         node.SetName("Amp 1", false);
         // The second SetName uses the same name, and the assertion expects it to raise no event.
         // The single entry ">Amp 1" also shows that the first rename started from an empty name.
         node.SetName("Amp 1", false);

         Assert.That(renames, Is.EqualTo(new[] { ">Amp 1" }));
         Assert.That(node.Parent, Is.SameAs(hall));
         // Path joins the folder names and the node name with backslashes, starting with one.
         // GetName takes the last segment back out.
         Assert.That(node.Path, Is.EqualTo("\\Hall\\Amp 1"));
         Assert.That(NodeCollectionManager.GetName(node.Path), Is.EqualTo("Amp 1"));
         Assert.That(root.FindByAddress(12), Is.SameAs(node));

         // Setting the address through this property re-indexes the node. The root finds it at 14
         // and no longer at 12.
         node.AddressSetAndFireNotification = 14;
         Assert.That(root.FindByAddress(14), Is.SameAs(node));
         Assert.That(root.FindByAddress(12), Is.Null);
      }

      /// <summary>
      /// Creates the node collection manager with node 12 added at the root.
      /// </summary>
      internal static Node CreateManagerWithNode12()
      {
         var sync = new Mock<System.ComponentModel.ISynchronizeInvoke>();
         NodeCollectionManager.CreateInstance(new NodeAggregatorArgs
         {
            products = new ProductInfoCollection(),
            networkPrefs = new Mock<INetworkPreferences>().Object,
            FirmwareBundleHelper = new Mock<IFirmwareUpdateBundle>().Object,
            synchronizeInvoke = sync.Object,
            syncPrefs = new SyncPreferences(),
         });
         // The node gets a device key so that GetNodeByKey can find it. It also gets one virtual
         // device from its own factory at index 0 before it is added under the root path "\\".
         var node = new Node(12, false, null, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey));
         node.VirtualDevices.Add(node.VirtualDeviceFactory(0));
         NodeCollectionManager.Instance.AddNode(node, "\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);
         return node;
      }

      [Test]
      public void NodeCollectionManager_FindsNodesByAddressAndKeyAndReaddressesThem()
      {
         var node = StorageTests.CreateManagerWithNode12();
         try
         {
            var manager = NodeCollectionManager.Instance;

            Assert.That(manager.GetNodeByAddress(12), Is.SameAs(node));
            Assert.That(manager.GetNodeByKey(node.Key), Is.SameAs(node));
            Assert.That(manager.RootNodeCollection.Contains(node), Is.True);

            // Readdressing returns true on success. Afterwards the node is found only under its
            // new address, 20.
            Assert.That(manager.PMUpdateVenueNodeAddress(12, 20), Is.True);
            Assert.That(manager.GetNodeByAddress(20), Is.SameAs(node));
            Assert.That(manager.GetNodeByAddress(12), Is.Null);
            // The source address 30 belongs to no node and 20 is now in use, so the call reports
            // false and changes nothing.
            Assert.That(manager.PMUpdateVenueNodeAddress(30, 20), Is.False, "the address is taken");
         }
         finally
         {
            NodeCollectionManager.DestroyInstance();
         }
      }

      [Test]
      public void AGenericSpeakerSavedWithTheVenueKeepsItsAvbAndVenueDataVersionsAndItsFrameFlag()
      {
         var library = new global::Utilities.DeviceInfo();
         // The device description carries a model name, AVB talker and listener block versions, a
         // venue-data version and the suppressArrayFrame flag. ReadDeviceInfo must accept all of
         // them.
         Assert.That(library.ReadDeviceInfo(new StringReader("<deviceInfo><model>Fill 8</model><hasAvb talkerBlockVersion=\"2\" listenerBlockVersion=\"3\" />" +
            "<implementsVenueData>1.4</implementsVenueData><suppressArrayFrame>true</suppressArrayFrame></deviceInfo>")), Is.True);
         var saved = new GenericSpeakerManager(new Mock<IProductHost>().Object);
         saved.Add(library);

         var loaded = new GenericSpeakerManager(new Mock<IProductHost>().Object);
         // A second manager reads the first one's XML. Its single user-created device must keep
         // all four values, so each of them has to be written by ToXml and read by FromXml.
         loaded.FromXml(saved.ToXml());

         var read = (global::Utilities.DeviceInfo)loaded.UserCreatedDevices.Single();
         Assert.That(read.SuppressArrayFrame, Is.True);
         Assert.That(read.AvbTalkerBlockVersion, Is.EqualTo(2));
         Assert.That(read.AvbListenerBlockVersion, Is.EqualTo(3));
         Assert.That(read.VenueDataAwareVersion, Is.EqualTo("1.4"));
      }

      [Test]
      public void NodeCollectionManager_DeletingAGroupFreesTheAddressesOfItsDevices()
      {
         CreateManagerWithNode12();
         try
         {
            var manager = NodeCollectionManager.Instance;
            var node = new Node(20, false, null, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey));
            node.VirtualDevices.Add(node.VirtualDeviceFactory(0));
            // The path "\\Stage\\" puts node 20 in a Stage folder, which is why node.Parent is a
            // collection that can be removed on its own.
            manager.AddNode(node, "\\Stage\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);

            // Removing the folder must also unregister its devices: afterwards neither address 20
            // nor the node's key resolves, while node 12 at the root is untouched.
            manager.RemoveCollection((INodeCollection)node.Parent);

            Assert.That(manager.GetNodeByAddress(20), Is.Null);
            Assert.That(manager.GetNodeByKey(node.Key), Is.Null);
         }
         finally
         {
            NodeCollectionManager.DestroyInstance();
         }
      }

      [Test]
      public void AChannelOfADeviceWithoutFilterTablesHasNoEqBands()
      {
         var node = StorageTests.CreateManagerWithNode12();
         try
         {
            // Node 12 is built without any filter tables, so channel 1 has no EQ bands and no
            // bypass parameters. The result is an empty collection, not null.
            var bands = PMAmplifierSVTable.GetBandsForChannel(node.Key, 1);

            Assert.That(bands, Is.Empty);
            Assert.That(bands.BypassParameters, Is.Empty);
         }
         finally
         {
            NodeCollectionManager.DestroyInstance();
         }
      }
   }

   #region Preferences

   [TestFixture]
   public class PMPreferencesTests
   {
      private static PMPreferences SaveAndLoad(PMPreferences prefs)
      {
         // The preferences file is written and read with this serializer.
         var serializer = new XmlSerializer(typeof(PMPreferences), new System.Type[] { });
         // The preferences are written to a string and read back with the same serializer, with no
         // extra types. What does not survive this round trip is not kept in the file.
         var writer = new StringWriter();
         serializer.Serialize(writer, prefs);
         return (PMPreferences)serializer.Deserialize(new StringReader(writer.ToString()));
      }

      [Test]
      public void SavedPreferencesLoadBackIntoTheLiveObject()
      {
         var prefs = new PMPreferences();
         prefs.DPDAVersion = 7;
         prefs.DefaultRack = "Rack A";
         prefs.MeterSubscriptionRate = 250;
         prefs.EthernetInfo.Add("All Adapters");
         prefs.LogPrefs.DiagnosticsLevel = 4;
         prefs.SaveToDeviceNetwork = false;
         prefs.DevicePanel_DefaultMode = Foundation.FormTypes.BASIC_DEVICE_PANEL;
         prefs.WindowSize = new System.Drawing.Size(1024, 768);

         var live = new PMPreferences();
         // The deserialized object is copied into a fresh instance. The assertions therefore check
         // Copy as well as the serializer: a value lost by either step fails the test.
         live.Copy(SaveAndLoad(prefs));

         Assert.AreEqual(7, live.DPDAVersion);
         Assert.AreEqual("Rack A", live.DefaultRack);
         Assert.AreEqual(250, live.MeterSubscriptionRate);
         CollectionAssert.AreEqual(new[] { "All Adapters" }, live.EthernetInfo);
         Assert.AreEqual(4, live.LogPrefs.DiagnosticsLevel);
         Assert.AreEqual(false, live.SaveToDeviceNetwork);
         Assert.AreEqual(Foundation.FormTypes.BASIC_DEVICE_PANEL, live.DevicePanel_DefaultMode);
         Assert.AreEqual(new System.Drawing.Size(1024, 768), live.WindowSize);
      }

      [Test]
      public void ProxiesAndStaticRoutesAreNotWrittenToThePreferencesFile()
      {
         var prefs = new PMPreferences();
         prefs.ProxyInfo.Add(new Mock<IProxyInfo>().Object);

         var loaded = SaveAndLoad(prefs);

         Assert.AreEqual(0, loaded.ProxyInfo.Count);
      }

      [Test]
      public void CopyTurnsHexDisplayOffAndKeepsItsOwnLists()
      {
         var source = new PMPreferences();
         source.DisplayAddressesInHex = true;
         source.DisplayMessageInHex = true;
         source.QATItems.Add("Save");

         var copy = new PMPreferences();
         // Copy sets both hex-display flags to false even though the source has them true.
         copy.Copy(source);
         // The source list changes after the copy is made. The copy's QATItems still holding only
         // "Save" shows that Copy fills lists of the copy's own and does not share the source's.
         source.QATItems.Add("Open");

         Assert.IsFalse(copy.DisplayAddressesInHex);
         Assert.IsFalse(copy.DisplayMessageInHex);
         // The options dialog compares its working copy with the live lists.
         CollectionAssert.AreEqual(new[] { "Save" }, copy.QATItems);
      }

      [Test]
      public void DeviceNamesStayOffWhateverIsStored()
      {
         var prefs = new PMPreferences();
         // Setting ShowDeviceNames to true does not hold: it reads false both on this object and
         // after a save and load.
         prefs.ShowDeviceNames = true;

         Assert.IsFalse(SaveAndLoad(prefs).ShowDeviceNames);
         Assert.IsFalse(prefs.ShowDeviceNames);
      }

      [Test]
      public void RemovingAVendorProductVersionKeepsTheListsInStep()
      {
         var prefs = new PMPreferences();
         // The three USB lists run in parallel, one entry per call: vendor, product and version at
         // the same index. V1/P1 appears twice here with different versions.
         prefs.AddVendorProductVersion("V1", "P1", "1.0");
         prefs.AddVendorProductVersion("V2", "P2", "2.0");
         prefs.AddVendorProductVersion("V1", "P1", "1.1");

         // Only the entry that matches all three values (index 0) is removed from each list. The
         // V1/P1/1.1 entry stays, now at index 1 behind V2.
         prefs.RemoveVendorProductVersion("V1", "P1", "1.0");

         CollectionAssert.AreEqual(new[] { "V2", "V1" }, prefs.USB20VendorID);
         CollectionAssert.AreEqual(new[] { "P2", "P1" }, prefs.USB20ProductID);
         CollectionAssert.AreEqual(new[] { "2.0", "1.1" }, prefs.USB20VersionNumber);
      }
   }

   [TestFixture]
   public class VenuePresetStoreTests
   {
      private static MasterVenueRecallCollection NewCollection()
      {
         return new MasterVenueRecallCollection(new Mock<IFunctionStateVariableFactory>().Object, new Mock<ISVFunctionFactory>().Object,
            new Mock<IControlLinkManager>().Object, new Mock<Caliburn.Micro.IEventAggregator>().Object);
      }

      [TearDown]
      public void TearDown()
      {
         // The static recall service is cleared after each test, because one test sets it directly
         // and constructing a VenuePresetRecallManager sets it as well, as asserted in the recall
         // test below.
         Presets.VenuePresetRecall = null;
      }

      /// <summary>A state variable factory that makes a new key for each state variable and finds, for every key, one state variable with one function.</summary>
      private static Mock<IFunctionStateVariableFactory> FsvFactoryFindingOneFunction(out Mock<IFunctionStateVariable> fsv)
      {
         var fsvFactory = new Mock<IFunctionStateVariableFactory>();
         // MakeFunctionSV returns a new mock key on each call, because Returns is given a lambda.
         // FindFSV returns the same state variable for any key, and that variable lists exactly
         // one mock function.
         fsvFactory.Setup(f => f.MakeFunctionSV(It.IsAny<ushort>(), It.IsAny<string>(), It.IsAny<List<ISVFunction>>(), It.IsAny<FunctionSVMode>(),
               It.IsAny<FSVPathLabelBehaviorType>(), It.IsAny<SVFLAGS2>(), It.IsAny<IVenueElementKey>(), It.IsAny<IVenueElementKey>()))
            .Returns(() => new Mock<IVenueElementKey>().Object);
         fsv = new Mock<IFunctionStateVariable>();
         fsv.Setup(f => f.Functions).Returns(new System.Collections.ObjectModel.ReadOnlyCollection<ISVFunction>(new[] { new Mock<ISVFunction>().Object }));
         fsvFactory.Setup(f => f.FindFSV(It.IsAny<IVenueElementKey>())).Returns(fsv.Object);
         return fsvFactory;
      }

      [Test]
      public void ParameterPresetChoicesAreSavedAndLoadedWithTheVenue()
      {
         var saved = NewCollection();
         // Choices are stored per venue preset number and per group name. Numbers 3 and 5 each
         // choose a different preset of the Mixer group.
         saved.SetSelectedParameterPreset(3, "Mixer", "Loud");
         saved.SetSelectedParameterPreset(5, "Mixer", "Quiet");
         var text = new StringWriter();
         using (var w = new XmlTextWriter(text))
         {
            saved.ToXml(w);
         }

         var loaded = NewCollection();
         var r = new XmlTextReader(new StringReader(text.ToString()));
         // The reader is moved onto the root element first, because FromXml starts reading from
         // the reader's current position.
         r.MoveToContent();
         loaded.FromXml(r);

         Assert.AreEqual("Loud", loaded.GetSelectedParameterPreset(3, "Mixer"));
         Assert.AreEqual("Quiet", loaded.GetSelectedParameterPreset(5, "Mixer"));
         // A number with no stored choice gives an empty string. This is different from the "None"
         // a choice shows after its preset has been deleted.
         Assert.AreEqual(string.Empty, loaded.GetSelectedParameterPreset(4, "Mixer"));
      }

      /// <summary>
      /// A venue file's recall collection whose parameter presets carry keys, read into the root's
      /// recall collection: the keys are preset keys (a function variable they own is saved as a
      /// preset group's, one owned by a node as the node's) and are saved back as they were read.
      /// </summary>
      [Test]
      public void PresetKeysOfAVenueFileAreReadAsPresetKeysAndSavedBack()
      {
         var getInstance = Caliburn.Micro.IoC.GetInstance;
         // The root's recall service is reached through Caliburn's IoC and a freshly reset service
         // locator. The finally block destroys the root, puts back the previous GetInstance and
         // resets the locator again.
         Caliburn.Micro.IoC.GetInstance = (type, key) => PMCompositionRoot.Instance.Resolve(type, false);
         Utilities.ServiceLocator.UnitTesting_ResetServiceLocator();
         try
         {
            var recalls = ((IVenuePresetRecall)PMCompositionRoot.Instance.Resolve(typeof(IVenuePresetRecall), false)).GetVenuePresetCollection();
            // In the Mixer group, numbers 3 and 5 carry the same key "a1", and number 7 chose
            // "None" and has no key. In the Lights group, number 3 carries key "b2".
            const string file = "<MasterVenueRecallCollection><ParameterPresetStore>" +
               "<Group GroupName=\"Mixer\"><ParameterPreset PresetNumber=\"3\" PresetName=\"Loud\" PresetKey=\"a1\" />" +
               "<ParameterPreset PresetNumber=\"5\" PresetName=\"Loud\" PresetKey=\"a1\" /><ParameterPreset PresetNumber=\"7\" PresetName=\"None\" /></Group>" +
               "<Group GroupName=\"Lights\"><ParameterPreset PresetNumber=\"3\" PresetName=\"Dim\" PresetKey=\"b2\" /></Group>" +
               "</ParameterPresetStore></MasterVenueRecallCollection>";
            var r = new XmlTextReader(new StringReader(file));
            r.MoveToContent();
            recalls.FromXml(r);

            var mixer = recalls.ParameterPresetStore["Mixer"];
            var dim = recalls.ParameterPresetStore["Lights"].Single().PresetKey;
            // Equal key strings read back as equal keys, and different strings as different keys.
            // A choice without a PresetKey attribute reads back with a null key.
            Assert.That(mixer[0].PresetKey, Is.EqualTo(mixer[1].PresetKey).And.Not.EqualTo(dim));
            Assert.That(mixer[2].PresetKey, Is.Null);

            var fsvFactory = (IFunctionStateVariableFactory)PMCompositionRoot.Instance.Resolve(typeof(IFunctionStateVariableFactory), false);
            var nodeKey = VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.Node);
            // Makes a function state variable owned by the given key, finds it again, and returns
            // the FunctionSVOwnerType attribute of its XML, i.e. the owner type under which it
            // would be saved.
            System.Func<IVenueElementKey, string> ownerType = owner => fsvFactory.FindFSV(fsvFactory.MakeFunctionSV(45648, "Group", new List<ISVFunction>(),
               FunctionSVMode.Normal, FSVPathLabelBehaviorType.UsePathFromActive, SVFLAGS2.NONE, owner)).ToXml().Attribute("FunctionSVOwnerType").Value;
            // A key read from the venue file is saved as the owner type of a preset group. A fresh
            // node key is saved as a node's.
            Assert.That(ownerType((IVenueElementKey)dim), Is.EqualTo("ParameterPresetGroup"));
            Assert.That(ownerType(nodeKey), Is.EqualTo("Node"));

            var text = new StringWriter();
            using (var w = new XmlTextWriter(text))
            {
               recalls.ToXml(w);
            }
            // The written choices keep the file's order and keys: "a1" twice, no attribute for the
            // "None" choice, then "b2".
            Assert.That(XElement.Parse(text.ToString()).Descendants("ParameterPreset").Select(p => (string)p.Attribute("PresetKey")),
               Is.EqualTo(new[] { "a1", "a1", null, "b2" }));
         }
         finally
         {
            PMCompositionRoot.DestroyInstance();
            Caliburn.Micro.IoC.GetInstance = getInstance;
            Utilities.ServiceLocator.UnitTesting_ResetServiceLocator();
         }
      }

      [Test]
      public void AGroupEmptiedByRemovingAVenuePresetLeavesTheOtherGroupsChoicesInPlaceOnLoad()
      {
         Mock<IFunctionStateVariable> fsv;
         var fsvFactory = FsvFactoryFindingOneFunction(out fsv);
         var manager = new VenuePresetRecallManager(fsvFactory.Object, new Mock<ISVFunctionFactory>().Object,
            new Mock<IControlLinkManager>().Object, new Mock<Caliburn.Micro.IEventAggregator>().Object);
         manager.Initialize();
         var recalls = manager.GetVenuePresetCollection();
         // Only number 3 has a venue recall. Number 5 gets a Lights choice without any recall of
         // its own.
         recalls.Add(new MasterVenueRecall("Show", 3));
         recalls.SetSelectedParameterPreset(3, "Mixer", "Loud");
         recalls.SetSelectedParameterPreset(5, "Lights", "Dim");
         // Removing recall 3 takes its Mixer choice with it, which leaves the Mixer group empty in
         // the saved XML.
         recalls.Remove(3);
         var text = new StringWriter();
         using (var w = new XmlTextWriter(text))
         {
            recalls.ToXml(w);
         }

         // The manager is initialized again and the collection cleared, so the load starts from an
         // empty store, as a newly opened venue would.
         manager.Initialize();
         recalls.Clear();
         var r = new XmlTextReader(new StringReader(text.ToString()));
         r.MoveToContent();
         recalls.FromXml(r);

         // The emptied Mixer group still comes back as a key with no entries. Number 5's Lights
         // choice is read back despite the empty group before it.
         Assert.That(recalls.ParameterPresetStore["Mixer"], Is.Empty);
         Assert.AreEqual("Dim", recalls.GetSelectedParameterPreset(5, "Lights"));
      }

      [Test]
      public void ChoosingAgainForAVenuePresetReplacesTheEarlierChoice()
      {
         var recalls = NewCollection();
         recalls.SetSelectedParameterPreset(3, "Mixer", "Loud");
         // A second choice for the same number and group replaces the first instead of adding a
         // second entry.
         recalls.SetSelectedParameterPreset(3, "Mixer", "Soft");

         Assert.AreEqual(1, recalls.ParameterPresetStore["Mixer"].Count);
         Assert.AreEqual("Soft", recalls.GetSelectedParameterPreset(3, "Mixer"));
      }

      [Test]
      public void RenamingAPresetGroupKeepsItsChoices()
      {
         var recalls = NewCollection();
         recalls.SetSelectedParameterPreset(3, "Mixer", "Loud");

         // The arguments run key, new name, old name. The choice moves from "Mixer" to "Desk", and
         // the old group key is removed.
         recalls.HandleGroupNameChanged(new Mock<IRalrarexPresetKey>().Object, "Desk", "Mixer");

         Assert.AreEqual("Loud", recalls.GetSelectedParameterPreset(3, "Desk"));
         Assert.IsFalse(recalls.ParameterPresetStore.ContainsKey("Mixer"));
      }

      [Test]
      public void UndoingARemovedColumnPutsThePresetChoiceBack()
      {
         var recalls = NewCollection();
         var recall = new Mock<IVenuePresetRecall>();
         recall.Setup(x => x.GetVenuePresetCollection()).Returns(recalls);
         // The undo object is given only a group, a key, a name and a number, not the collection.
         // The static recall service is therefore pointed at a mock that returns this collection.
         Presets.VenuePresetRecall = recall.Object;
         var key = new Mock<IRalrarexPresetKey>().Object;
         recalls.SetSelectedParameterPreset(3, "Mixer", "Loud", key);
         var undo = new UndoVenueParameterPresetRemoval("Mixer", key, "Loud", 3);

         // Deleting the preset behind a key turns each choice holding that key into "None".
         recalls.HandlePresetDeleted(key);
         Assert.AreEqual("None", recalls.GetSelectedParameterPreset(3, "Mixer"));

         // Unexecute restores "Loud" together with the same key object. Execute then removes the
         // choice again, giving the "None" state back.
         Assert.IsTrue(undo.Unexecute());
         Assert.AreEqual("Loud", recalls.GetSelectedParameterPreset(3, "Mixer"));
         Assert.AreSame(key, recalls.ParameterPresetStore["Mixer"].Single().PresetKey);

         Assert.IsTrue(undo.Execute());
         Assert.AreEqual("None", recalls.GetSelectedParameterPreset(3, "Mixer"));
      }

      [Test]
      public void RecallingAVenuePresetRecallsTheChosenPresetOfEachGroupAndShowsIt()
      {
         Mock<IFunctionStateVariable> fsv;
         var fsvFactory = FsvFactoryFindingOneFunction(out fsv);
         var presetService = new Mock<IRalrarexPresetService>();
         // Preset recalls go to a mock service, so each call can be counted. The finally block
         // returns the provider to its default.
         PresetServiceProvider.SetRalrarexPresetServiceForUnitTestingPurposes(presetService.Object);
         try
         {
            var manager = new VenuePresetRecallManager(fsvFactory.Object, new Mock<ISVFunctionFactory>().Object,
               new Mock<IControlLinkManager>().Object, new Mock<Caliburn.Micro.IEventAggregator>().Object);
            // Constructing the manager registers it as the static Presets.VenuePresetRecall.
            Assert.AreSame(manager, Presets.VenuePresetRecall);
            manager.Initialize();
            var recalls = manager.GetVenuePresetCollection();
            recalls.Add(new MasterVenueRecall("Rehearsal", 5));
            recalls.Add(new MasterVenueRecall("Show", 3));
            var loud = new Mock<IRalrarexPresetKey>().Object;
            var quiet = new Mock<IRalrarexPresetKey>().Object;
            recalls.SetSelectedParameterPreset(3, "Mixer", "Loud", loud);
            recalls.SetSelectedParameterPreset(3, "Lights", "None");
            recalls.SetSelectedParameterPreset(5, "Mixer", "Quiet", quiet);

            // Presets are listed as "number : name" in ascending number order, although 5 was
            // added before 3.
            Assert.AreEqual(new[] { "3 : Show", "5 : Rehearsal" }, manager.GetVenuePresets());

            // Recalling 3 recalls Mixer's "Loud" through its key exactly once. Lights chose
            // "None", so nothing is recalled for it and the total stays at one call. The found
            // state variable is also set without its functions being called.
            manager.RecallVenuePreset(3);
            presetService.Verify(p => p.RecallPreset(loud), Times.Once());
            presetService.Verify(p => p.RecallPreset(It.IsAny<IRalrarexPresetKey>()), Times.Once());
            fsv.Verify(f => f.SetValueWithoutCallingFunctions(0));

            // Number 4 has no venue recall, so the recall count stays at one.
            manager.RecallVenuePreset(4);
            presetService.Verify(p => p.RecallPreset(It.IsAny<IRalrarexPresetKey>()), Times.Once(), "a number with no recall does nothing");
         }
         finally
         {
            PresetServiceProvider.ResetToDefault();
         }
      }
   }

   [TestFixture]
   public class PanelPresetTests
   {
      private static PanelPreset Preset(FormId panel, int number, string value)
      {
         // The preset is named "Scene <number>", its panel label is built from the panel id's Obj
         // part, and it holds one item at IQNet address 7.1.3 with the given value.
         return new PanelPreset(panel, number, "Scene " + number, "Panel " + panel.Obj,
            new[] { new PanelPreset.PresetItem(new IQNetAddress(7, 1, 3), value) });
      }

      [Test]
      public void APresetIsFoundByPanelAndNumber()
      {
         var presets = new PresetCollection();
         presets.Add(Preset(new FormId(1, 4, 1), 1, "0"));
         presets.Add(Preset(new FormId(1, 4, 2), 1, "1"));

         // GetPreset matches both the panel id and the preset number and returns the preset's
         // items. A number the panel lacks gives null, not an empty list.
         Assert.AreEqual("1", presets.GetPreset(new FormId(1, 4, 2), 1).Single().Value);
         Assert.IsNull(presets.GetPreset(new FormId(1, 4, 2), 2));
      }

      [Test]
      public void PresetsAreSeparatedPerPanelInTheOrderPanelsFirstAppear()
      {
         var presets = new PresetCollection();
         presets.Add(Preset(new FormId(1, 4, 2), 1, "0"));
         presets.Add(Preset(new FormId(1, 4, 1), 1, "0"));
         presets.Add(Preset(new FormId(1, 4, 2), 2, "0"));

         // Groups are made per panel in the order the panels first appear. Panel (1,4,2) comes
         // first and holds numbers 1 and 2; panel (1,4,1) follows with one preset.
         var separated = presets.SeparateById();

         Assert.AreEqual(2, separated.Count);
         CollectionAssert.AreEqual(new[] { 1, 2 }, separated[0].Select(p => p.Number));
         Assert.AreEqual(new FormId(1, 4, 1), separated[1].Single().PanelId);
      }

      [Test]
      public void ADevicePresetDiffersWhenAValueDiffers()
      {
         var model = Preset(new FormId(1, 4, 1), 1, "0");

         // Two presets with the same panel, number and item values are equal. Changing only an
         // item's value from "0" to "5" makes them differ.
         Assert.AreEqual(model, Preset(new FormId(1, 4, 1), 1, "0"));
         Assert.AreNotEqual(model, Preset(new FormId(1, 4, 1), 1, "5"));
      }

      [Test]
      public void ACopyMovedToANewPanelLeavesTheOriginal()
      {
         var original = Preset(new FormId(1, 4, 1), 1, "0");

         // The copy constructor gives the copy its own panel id: moving the copy to panel 9 leaves
         // the original on panel 1, while both still list equal items.
         var copy = new PanelPreset(original);
         copy.PanelId = new FormId(1, 4, 9);

         Assert.AreEqual(new FormId(1, 4, 1), original.PanelId);
         CollectionAssert.AreEqual(original.ToList(), copy.ToList());
      }
   }

   #endregion

   #region Node members

   [TestFixture]
   public class NodeMemberTests
   {
      /// <summary>
      /// The NodeFault attributes on the class are where Faults gets its entries from, as the fault
      /// test below checks.
      /// </summary>
      [NodeFault("Fan"), NodeFault("Over Temperature")]
      private class PrioritizedNode : Node, IHaveSortPriority
      {
         public PrioritizedNode(ushort address, int priority) : base(address, false, null) { SortPriority = priority; }

         public int SortPriority { get; private set; }
      }

      private static Node Named(Node node, string name)
      {
         node.SetName(name, true);
         return node;
      }

      [Test]
      public void PrioritizedNameOrder_PutsPrioritizedNodesFirstByPriorityThenTheRestByName()
      {
         // Worked example: the prioritized nodes sort first by ascending priority, so Omega (1)
         // comes first, then Alpha and Beta (both 5) by name. The unprioritized nodes follow by
         // name: Alpha (3), then Zeta (1).
         var nodes = new System.Collections.ArrayList
         {
            Named(new Node(1, false, null), "Zeta"),
            Named(new PrioritizedNode(2, 5), "Beta"),
            Named(new Node(3, false, null), "Alpha"),
            Named(new PrioritizedNode(4, 1), "Omega"),
            Named(new PrioritizedNode(5, 5), "Alpha"),
         };

         nodes.Sort(new NodeCollectionManager.PrioritizedNameOrderClass());

         Assert.That(nodes.Cast<Node>().Select(n => n.Name), Is.EqualTo(new[] { "Omega", "Alpha", "Beta", "Alpha", "Zeta" }));
         // The addresses tell the two "Alpha" nodes apart. The prioritized Alpha (5) sorts ahead
         // of the plain Alpha (3).
         Assert.That(nodes.Cast<Node>().Select(n => n.Address), Is.EqualTo(new ushort[] { 4, 5, 2, 3, 1 }));
      }

      [Test]
      public void Node_ListsTheFaultsItsKindDeclares()
      {
         // The fault names come from the class's attributes, in any order. A plain Node declares
         // none.
         Assert.That(new PrioritizedNode(1, 0).Faults.Select(f => f.Name), Is.EquivalentTo(new[] { "Fan", "Over Temperature" }));
         Assert.That(new Node(1, false, null).Faults, Is.Empty);
      }

      [Test]
      public void ReaddressingAVenueNode_TellsTheNodesListeners()
      {
         var node = StorageTests.CreateManagerWithNode12();
         try
         {
            var manager = NodeCollectionManager.Instance;
            var heard = new List<ushort>();
            node.NodeAddressChanged += n => heard.Add(n.Address);

            manager.PMUpdateVenueNodeAddress(12, 20);
            // The second readdress fails, because no node has address 30. It raises nothing, so
            // the listener hears only the move to 20.
            manager.PMUpdateVenueNodeAddress(30, 20);

            Assert.That(heard, Is.EqualTo(new ushort[] { 20 }));
         }
         finally
         {
            NodeCollectionManager.DestroyInstance();
         }
      }
   }

   #endregion

   #region Speaker, preset-table and array-calculator names

   /// <summary>
   /// The names the preset and array-calculator code give the stored speaker, table and tuning
   /// values.
   /// </summary>
   [TestFixture]
   public class SpeakerNameTests
   {
      [Test]
      public void EachSpellingOfAStoredValueIsThatValue()
      {
         // The preset tables are stored by ID: the short names the sending code uses are those IDs.
         Assert.AreEqual(ParserValueTable.Presets_VTX_F, ParserValueTable.VTX_F);
         // Like VTX_F, the Vertec preset-table name and its short name are the same stored value.
         Assert.AreEqual(ParserValueTable.Presets_Vertec, ParserValueTable.Vertec);
         // ST and ShortThrow are two names for one value, and so are None and CNone in Crossover.
         Assert.AreEqual(Throw.ST, Throw.ShortThrow);
         Assert.AreEqual(Crossover.None, Crossover.CNone);
         // The names added for the array calculator are new values after the stored ones, the
         // two choices of one calculator mode (Bw6_1, Bw6_2) included.
         foreach (var added in new[] { Throw.Wide, Throw.Fixed, Throw.Custom, Throw.Subwoofer })
            Assert.Greater((int)added, (int)Throw.LT3x);
         foreach (var added in new[] { Crossover.Bu12, Crossover.Bw6_1, Crossover.Bw6_2, Crossover.CUnknown, Crossover.KF2 })
            Assert.Greater((int)added, (int)Crossover.Natural);
         // The two choices of one calculator mode are separate values, not aliases.
         Assert.AreNotEqual(Crossover.Bw6_1, Crossover.Bw6_2);
      }

      [Test]
      public void AnUnknownProductNameIsAnInvalidSpeakerAndKnownHashesKeepTheirModel()
      {
         // A product name that matches no model gives Model.Invalid, while a known name such as
         // "VTX_V25_II" resolves to a real model.
         Assert.AreEqual(Model.Invalid, new SpeakerModel("NoSuchBox").Model);
         Assert.AreNotEqual(Model.Invalid, new SpeakerModel("VTX_V25_II").Model);

         // Speaker hashes stored before the series names came keep naming the same model.
         var stored = new SpeakerModel(Model.VPP100).GetHashCode();
         // A model's hash code is what gets stored, and the constructor that takes an int reads it
         // back as the same model. The series values below come after VPP100, so stored numbers up
         // to VPP100 keep their meaning.
         Assert.AreEqual(Model.VPP100, new SpeakerModel(stored).Model);
         foreach (var added in new[] { Model.F_SERIES, Model.VTX_A, Model.VERTEC })
            Assert.Greater((int)added, (int)Model.VPP100);
      }
   }

   #endregion
}
