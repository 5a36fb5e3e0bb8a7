using System.IO;
using System.Xml.Serialization;
using Moq;
using NUnit.Framework;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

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

   #endregion
}
