using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using Storage.Models;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;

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
         if (Utilities.ServiceLocator.Instance.GetService<IEnumDescConverterCache>() == null)
            Utilities.ServiceLocator.Instance.AddService<IEnumDescConverterCache>(new global::Storage.EnumDescConverterCache());
         var circuit = new SpeakerCircuit(null, 3, new SpeakerModel(Model.VT4889), null, new[] { "L1 + L2", "M", "H" }, null, null);
         Assert.That(circuit.Bandpasses.Select(b => b.Type), Is.EqualTo(new[] { BandpassChannelTypes.L1L2, BandpassChannelTypes.M, BandpassChannelTypes.H }));

         var mid = new SpeakerBandpass(null, 9, 0, "M", null, null);
         Assert.That(circuit.Associate(mid), Is.SameAs(circuit.GetBandpass(1)));
         Assert.That(circuit.HasUnassociatedType(BandpassChannelTypes.M), Is.False);
         Assert.That(circuit.Associate(new SpeakerBandpass(null, 9, 1, "M", null, null)), Is.Null, "no free bandpass of that type is left");
         Assert.That(circuit.Associate(2, new SpeakerBandpass(null, 9, 2, "L1L2", null, null)), Is.Null, "the bandpass at 2 is of another type");
         Assert.That(circuit.IndexOf(mid), Is.EqualTo(-1));

         circuit.RemoveAssociation(1);
         Assert.That(circuit.HasAssociatedBandpass, Is.False);

         var copy = SpeakerCircuit.FromXml(circuit.ToXml(), null, null, null);
         Assert.That(copy.Id, Is.EqualTo(3));
         Assert.That(copy.SpeakerModel, Is.EqualTo(new SpeakerModel(Model.VT4889)));
         Assert.That(copy.Bandpasses.Select(b => b.Type), Is.EqualTo(circuit.Bandpasses.Select(b => b.Type)));
      }

      [Test]
      public void BandpassFactory_BandsFollowTheModelAndTheArrayModes()
      {
         var passive = new SpeakerModel(Model.VT4889);
         Assert.That(BandpassFactory.Make(passive, SubwooferModes.Parallel, LowFrequencyModes.Discrete, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "L1", "L2", "M", "H" }));
         Assert.That(BandpassFactory.Make(passive, SubwooferModes.Parallel, LowFrequencyModes.SingleModel, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "L1 + L2", "M", "H" }));
         Assert.That(BandpassFactory.Make(new SpeakerModel(Model.VT4889, PoweredInput.DPDA), SubwooferModes.Discrete, LowFrequencyModes.Discrete, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "L", "M", "H" }), "a powered box ignores the array's modes");
         Assert.That(BandpassFactory.Make(new SpeakerModel(Model.VRX932LA_1), SubwooferModes.Parallel, LowFrequencyModes.Discrete, SmallboxModes.TwoWay, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "2W L", "2W MH" }));
         Assert.That(BandpassFactory.Make(new SpeakerModel(Model.VT4880), SubwooferModes.Discrete, LowFrequencyModes.Discrete, SmallboxModes.Passive, VTX_V20Modes.ThreeWay),
            Is.EqualTo(new[] { "S1", "S2" }));
      }

      [Test]
      public void BandpassLabels_SpeakerLabelsAndRackNamesAreOneBandpassType()
      {
         var cache = new global::Storage.EnumDescConverterCache();
         Assert.That(cache.StringToEnum<BandpassChannelTypes>("L1 + L2"), Is.EqualTo(BandpassChannelTypes.L1L2));
         Assert.That(cache.StringToEnum<BandpassChannelTypes>("L1L2"), Is.EqualTo(BandpassChannelTypes.L1L2));
         Assert.That(cache.StringToEnum<BandpassChannelTypes>("2W MH"), Is.EqualTo(BandpassChannelTypes.TwoWayMH));
         Assert.That(BandpassTypesTests.IsCompatible("SUB", "S1S2"), Is.True);
         Assert.That(BandpassTypesTests.IsCompatible("S1S2", "SUB"), Is.False);
      }

      [Test]
      public void StackableSpeakers_OnlyLighterBoxesOfTheFamilyHangBelow()
      {
         var sub = new SpeakerModel(Model.VT4880);
         var top = new SpeakerModel(Model.VT4889);
         var downfill = new SpeakerModel(Model.VT4886);

         Assert.That(StackableSpeakers.GetLighterModels(sub), Does.Contain(top).And.Contain(downfill));
         Assert.That(StackableSpeakers.GetLighterModels(top), Does.Contain(downfill).And.Not.Contain(sub));
         Assert.That(StackableSpeakers.GetLighterModels(sub), Has.None.Matches<SpeakerModel>(m => m.Family != Family.VerTec));
         Assert.That(StackableSpeakers.AmbiguousOrder(top, new SpeakerModel(Model.VT4888)), Is.True);
         Assert.That(StackableSpeakers.IsSpeakerCombinationBuildable(new[] { top, new SpeakerModel(Model.VTX_V25) }), Is.False);
      }

      [Test]
      public void StackableSpeakers_SubsBelongAtTheHeavyEndAndPresetsTakeOneModelOfEach()
      {
         var sub = new SpeakerModel(Model.VT4880);
         var top = new SpeakerModel(Model.VT4889);

         Assert.That(StackableSpeakers.CombinationFollowsSubRules(new[] { sub, top, top }, false), Is.True);
         Assert.That(StackableSpeakers.CombinationFollowsSubRules(new[] { top, sub }, false), Is.False);
         Assert.That(StackableSpeakers.CombinationFollowsSubRules(new[] { top, sub }, true), Is.True, "a ground stack stands on its subs");
         Assert.That(StackableSpeakers.IsBadCombinationForPresets(new[] { sub, top, top }), Is.False);
         Assert.That(StackableSpeakers.IsBadCombinationForPresets(new[] { top, new SpeakerModel(Model.VT4888) }), Is.True);
      }

      [Test]
      public void VenueKeys_CollectionKeysAreVenueCollectionKeysEqualById()
      {
         IVenueElementKey key = VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.CollectionKey);
         Assert.That(key, Is.InstanceOf<VenueCollectionKey>());
         Assert.That(VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey), Is.Not.InstanceOf<VenueCollectionKey>());

         var saved = new XElement("VenueCollectionKey", new XAttribute("Value", key.ToXmlAttributeString()));
         Assert.That(new VenueCollectionKey(saved), Is.EqualTo(key));
         Assert.That(VenueElementKeyFactory.Instance.MakeKeyFromXml(key.ToXml()), Is.InstanceOf<VenueCollectionKey>());
      }

      [Test]
      public void IOCardConfiguration_XmlRoundTripKeepsCardsAndKeys()
      {
         var cards = new IOCardConfiguration(new KnownProcessingObjectTypes?[] { KnownProcessingObjectTypes.InputCard, null });
         cards.CreateKeysForCurrentDevice();
         Assert.That(cards.Keys[0], Is.Not.Null);
         Assert.That(cards.Keys[1], Is.Null, "an empty slot has no keys");

         var copy = new IOCardConfiguration(null);
         copy.FromXml(cards.ToXml());

         Assert.That(copy.TypesAreEqual(cards), Is.True);
         Assert.That(copy.Keys, Is.EqualTo(cards.Keys));
         Assert.That(copy.BuddyKeys, Is.EqualTo(cards.BuddyKeys));
         Assert.That(new IOCardConfiguration(new KnownProcessingObjectTypes?[] { null, null }).TypesAreEqual(cards), Is.False);
      }

      [Test]
      public void Node_IsFoundByAddressAndRenamedInItsFolder()
      {
         var root = new RootNodeCollection();
         var hall = new NodeCollection { Name = "Hall" };
         root.Add(hall);
         var node = new Node(12, false, null);
         hall.Add(node);

         var renames = new List<string>();
         node.NodeNameChanged += (n, oldName, newName) => renames.Add(oldName + ">" + newName);
         node.SetName("Amp 1", false);
         node.SetName("Amp 1", false);

         Assert.That(renames, Is.EqualTo(new[] { ">Amp 1" }));
         Assert.That(node.Parent, Is.SameAs(hall));
         Assert.That(node.Path, Is.EqualTo("\\Hall\\Amp 1"));
         Assert.That(NodeCollectionManager.GetName(node.Path), Is.EqualTo("Amp 1"));
         Assert.That(root.FindByAddress(12), Is.SameAs(node));

         node.AddressSetAndFireNotification = 14;
         Assert.That(root.FindByAddress(14), Is.SameAs(node));
         Assert.That(root.FindByAddress(12), Is.Null);
      }

      [Test]
      public void NodeCollectionManager_FindsNodesByAddressAndKeyAndReaddressesThem()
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
         try
         {
            var manager = NodeCollectionManager.Instance;
            var node = new Node(12, false, null, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey));
            node.VirtualDevices.Add(node.VirtualDeviceFactory(0));
            manager.AddNode(node, "\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);

            Assert.That(manager.GetNodeByAddress(12), Is.SameAs(node));
            Assert.That(manager.GetNodeByKey(node.Key), Is.SameAs(node));
            Assert.That(manager.RootNodeCollection.Contains(node), Is.True);

            Assert.That(manager.PMUpdateVenueNodeAddress(12, 20), Is.True);
            Assert.That(manager.GetNodeByAddress(20), Is.SameAs(node));
            Assert.That(manager.GetNodeByAddress(12), Is.Null);
            Assert.That(manager.PMUpdateVenueNodeAddress(30, 20), Is.False, "the address is taken");
         }
         finally
         {
            NodeCollectionManager.DestroyInstance();
         }
      }
   }
}
