using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Moq;
using NUnit.Framework;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace PMShell.Tests
{
   #region Preferences (spk8)

   [TestFixture]
   public class PMPreferencesTests
   {
      private static PMPreferences SaveAndLoad(PMPreferences prefs)
      {
         // The preferences file is written and read with this serializer.
         var serializer = new XmlSerializer(typeof(PMPreferences), new System.Type[] { });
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
         copy.Copy(source);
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
         prefs.ShowDeviceNames = true;

         Assert.IsFalse(SaveAndLoad(prefs).ShowDeviceNames);
         Assert.IsFalse(prefs.ShowDeviceNames);
      }

      [Test]
      public void RemovingAVendorProductVersionKeepsTheListsInStep()
      {
         var prefs = new PMPreferences();
         prefs.AddVendorProductVersion("V1", "P1", "1.0");
         prefs.AddVendorProductVersion("V2", "P2", "2.0");
         prefs.AddVendorProductVersion("V1", "P1", "1.1");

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
         Presets.VenuePresetRecall = null;
      }

      [Test]
      public void ParameterPresetChoicesAreSavedAndLoadedWithTheVenue()
      {
         var saved = NewCollection();
         saved.SetSelectedParameterPreset(3, "Mixer", "Loud");
         saved.SetSelectedParameterPreset(5, "Mixer", "Quiet");
         var text = new StringWriter();
         using (var w = new XmlTextWriter(text))
         {
            saved.ToXml(w);
         }

         var loaded = NewCollection();
         var r = new XmlTextReader(new StringReader(text.ToString()));
         r.MoveToContent();
         loaded.FromXml(r);

         Assert.AreEqual("Loud", loaded.GetSelectedParameterPreset(3, "Mixer"));
         Assert.AreEqual("Quiet", loaded.GetSelectedParameterPreset(5, "Mixer"));
         Assert.AreEqual(string.Empty, loaded.GetSelectedParameterPreset(4, "Mixer"));
      }

      [Test]
      public void ChoosingAgainForAVenuePresetReplacesTheEarlierChoice()
      {
         var recalls = NewCollection();
         recalls.SetSelectedParameterPreset(3, "Mixer", "Loud");
         recalls.SetSelectedParameterPreset(3, "Mixer", "Soft");

         Assert.AreEqual(1, recalls.ParameterPresetStore["Mixer"].Count);
         Assert.AreEqual("Soft", recalls.GetSelectedParameterPreset(3, "Mixer"));
      }

      [Test]
      public void RenamingAPresetGroupKeepsItsChoices()
      {
         var recalls = NewCollection();
         recalls.SetSelectedParameterPreset(3, "Mixer", "Loud");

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
         Presets.VenuePresetRecall = recall.Object;
         var key = new Mock<IRalrarexPresetKey>().Object;
         recalls.SetSelectedParameterPreset(3, "Mixer", "Loud", key);
         var undo = new UndoVenueParameterPresetRemoval("Mixer", key, "Loud", 3);

         recalls.HandlePresetDeleted(key);
         Assert.AreEqual("None", recalls.GetSelectedParameterPreset(3, "Mixer"));

         Assert.IsTrue(undo.Unexecute());
         Assert.AreEqual("Loud", recalls.GetSelectedParameterPreset(3, "Mixer"));
         Assert.AreSame(key, recalls.ParameterPresetStore["Mixer"].Single().PresetKey);

         Assert.IsTrue(undo.Execute());
         Assert.AreEqual("None", recalls.GetSelectedParameterPreset(3, "Mixer"));
      }
   }

   [TestFixture]
   public class PanelPresetTests
   {
      private static PanelPreset Preset(FormId panel, int number, string value)
      {
         return new PanelPreset(panel, number, "Scene " + number, "Panel " + panel.Obj,
            new[] { new PanelPreset.PresetItem(new IQNetAddress(7, 1, 3), value) });
      }

      [Test]
      public void APresetIsFoundByPanelAndNumber()
      {
         var presets = new PresetCollection();
         presets.Add(Preset(new FormId(1, 4, 1), 1, "0"));
         presets.Add(Preset(new FormId(1, 4, 2), 1, "1"));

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

         var separated = presets.SeparateById();

         Assert.AreEqual(2, separated.Count);
         CollectionAssert.AreEqual(new[] { 1, 2 }, separated[0].Select(p => p.Number));
         Assert.AreEqual(new FormId(1, 4, 1), separated[1].Single().PanelId);
      }

      [Test]
      public void ADevicePresetDiffersWhenAValueDiffers()
      {
         var model = Preset(new FormId(1, 4, 1), 1, "0");

         Assert.AreEqual(model, Preset(new FormId(1, 4, 1), 1, "0"));
         Assert.AreNotEqual(model, Preset(new FormId(1, 4, 1), 1, "5"));
      }

      [Test]
      public void ACopyMovedToANewPanelLeavesTheOriginal()
      {
         var original = Preset(new FormId(1, 4, 1), 1, "0");

         var copy = new PanelPreset(original);
         copy.PanelId = new FormId(1, 4, 9);

         Assert.AreEqual(new FormId(1, 4, 1), original.PanelId);
         CollectionAssert.AreEqual(original.ToList(), copy.ToList());
      }
   }

   #endregion
}
