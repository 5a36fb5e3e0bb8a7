using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ControlPanels;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Venue;
using Venue.IFNetwork.Extensions;

namespace PMShell.Tests
{
    [TestFixture]
    public class PMShellTests
    {
        private string _path;

        [SetUp]
        public void CreatePath()
        {
            _path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".5PM");
        }

        [TearDown]
        public void DeletePath()
        {
            File.Delete(_path);
        }

        private PMVenueFileWriter Writer()
        {
            return new PMVenueFileWriter(_path, 4, new Mock<IVenuePresetRecall>().Object, new Mock<ISupportSchedulerIO>().Object,
                new Mock<INodeAggregator>().Object, new Mock<IVenueModel>().Object, new Mock<IExplorer>().Object, new Mock<IGenericSpeakerManager>().Object);
        }

        /// <summary>
        /// The reader as LoadVenueFileNodes opens it: header and table of contents only.
        /// </summary>
        private class TableOfContentsReader : PMVenueFileReader
        {
            public TableOfContentsReader(string path) : base(path)
            {
            }
        }

        private PMVenueFileReader Reader()
        {
            return new TableOfContentsReader(_path);
        }

        [Test]
        public void VenueFile_PreferencesSavedAreLoadedBack()
        {
            var fileDialog = new Mock<IFileDialog>().Object;
            var writer = Writer();
            writer.WriteVenuePreferences(new TimeZoneSettings { DSTType = DSTType.None, StartHour = 3 }, new FileVersionSettings(fileDialog) { FileVersionEnabled = true, CurrentFileVersion = 7 });
            Assert.That(writer.Close(), Is.True);

            var timeZone = new TimeZoneSettings();
            var fileVersion = new FileVersionSettings(fileDialog);
            var reader = Reader();
            try
            {
                reader.ReadVenuePreferences(timeZone, fileVersion);
            }
            finally
            {
                reader.Close();
            }

            Assert.That(timeZone.DSTType, Is.EqualTo(DSTType.None));
            Assert.That(timeZone.StartHour, Is.EqualTo(3));
            Assert.That(fileVersion.FileVersionEnabled, Is.True);
            Assert.That(fileVersion.CurrentFileVersion, Is.EqualTo(7));
        }

        [Test]
        public void VenueFile_MasterPanelIsSavedUnderItsFormIdWithItsDevices_UnknownIdsAreSkipped()
        {
            var key = new Mock<IVenueElementKey>();
            key.Setup(k => k.ToXmlAttributeString()).Returns("device-1");
            var panel = new MasterControlPanelItem("Panel", "PMShell", "Front of house", new List<PanelNode> { new PanelNode(key.Object) }, default(PanelGenus));
            var manager = new MasterControlPanelManager();
            FormId formId = manager.AddPanel(panel);

            var writer = Writer();
            writer.WriteMasterControlPanels(new List<FormId> { formId, new FormId(0, 1, 999) });
            writer.Close();
            manager.RevertToDefault();

            var reader = Reader();
            List<MemoryStream> streams;
            try
            {
                Assert.That(reader.TableOfContents.Count(e => e.Type == EntryType.MasterControlPanels), Is.EqualTo(1));
                streams = FileHelper.GetStreamsFromEntry(EntryType.MasterControlPanels, reader.VenueFile, reader.TableOfContents);
            }
            finally
            {
                reader.Close();
            }
            var xml = XElement.Load(streams.Single());
            Assert.That((string)xml.Attribute("Name"), Is.EqualTo("Front of house"));
            Assert.That((string)xml.Attribute("FormId"), Is.EqualTo(formId.ToString()));
            Assert.That(xml.Elements("PanelNode").Select(n => (string)n.Attribute("Key")), Is.EqualTo(new[] { "device-1" }));
        }

        [Test]
        public void StateVariableItemService_SlugsTakeTheParameterNameAndValue_UnattachedItemsKeepTheText()
        {
            var service = new StateVariableItemService();
            var sv = new StateVariable(1, 2, null) { Name = "Gain", DataType = eSvValueTypes.Int, Min = -10, Max = 10 };
            sv.SetValue(this, 4);

            Assert.That(service.SlugParse("{Name}: {Value}", service.MakeStateVariableItem(sv)), Is.EqualTo("Gain: " + sv.GetUnitString(sv.UnitType, sv.UnitStringFormat, true)));
            Assert.That(service.SlugParse("{Name}", new StateVariableItem()), Is.EqualTo("{Name}"));
        }

        [Test]
        public void StateVariableItemService_ItemsWrittenAreReadBackWithTheirAddresses()
        {
            var service = new StateVariableItemService();
            var items = new List<IStateVariableItem>
            {
                new StateVariableItem(new IQNetAddress(5, 1, 0x100), 7, 0) { svClassID = 3 },
                new StateVariableItem(new IQNetAddress(6, 2, 0x200), 9, 1),
            };

            var read = service.CreateSVIsFromXml(service.SVIsToXml(items)).Cast<StateVariableItem>().ToList();

            Assert.That(read.Select(i => i.ObjectAddrStr), Is.EqualTo(new[] { "5.1.256", "6.2.512" }));
            Assert.That(read.Select(i => i.svID), Is.EqualTo(new[] { 7, 9 }));
            Assert.That(read.Select(i => i.nubIdx), Is.EqualTo(new[] { 0, 1 }));
            Assert.That(read[0].svClassID, Is.EqualTo(3));
        }

        [Test]
        public void StateVariable_UnitTextsAreSharedByVariablesOfOneKeyUntilTheTableIsCleared()
        {
            var given = new StateVariable(0x500, 1, new TELTANEX.VALRIBEX.Storage.Object(0x600, 1, null)) { UnitStrings = new[] { "Off", "On" } };
            var sameKind = new StateVariable(0x500, 1, new TELTANEX.VALRIBEX.Storage.Object(0x600, 2, null));
            var otherObject = new StateVariable(0x500, 1, new TELTANEX.VALRIBEX.Storage.Object(0x601, 3, null));
            var withoutObject = new StateVariable(0x500, 1, null);

            Assert.That(sameKind.UnitStrings, Is.EqualTo(given.UnitStrings));
            Assert.That(otherObject.UnitStrings, Is.Null);
            Assert.That(withoutObject.UnitStrings, Is.Null);

            StateVariable.ClearSVUnitTable();

            Assert.That(sameKind.UnitStrings, Is.Null);
            Assert.That(given.UnitStrings, Is.EqualTo(new[] { "Off", "On" }));
        }

        [Test]
        public void UpconvertScale_MapsTheOldRangeOntoTheZoomRange()
        {
            foreach (var pair in new[] { new[] { 0.0, 0.05 }, new[] { 1.0, 0.5 }, new[] { 0.5, 0.275 }, new[] { 3.0, 0.5 } })
            {
                double scale = pair[0];
                TeltaNexCommon.UpconvertScale(ref scale, 0.05, 0.5);
                Assert.That(scale, Is.EqualTo(pair[1]).Within(1e-9));
            }
        }
    }
}
