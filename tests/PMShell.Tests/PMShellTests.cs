/*
 * Tests of venue files and of a few helpers they depend on. Each venue test writes a file at a
 * fresh temporary path with PMVenueFileWriter, reads it back through a reader that opens only the
 * header and table of contents, and checks the entries. The path is created per test and deleted
 * after it. Tests that resolve from PMCompositionRoot.Instance destroy it in their own finally,
 * because the root is shared by every test that resolves from it. The last tests cover
 * StateVariableItemService slugs and XML, the shared unit-text table of StateVariable, and
 * TeltaNexCommon.UpconvertScale.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ControlPanels;
using Controls;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Products;
using Utilities;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Venue;
using Venue.IFNetwork.Extensions;
using Venue.ViewModels;

namespace PMShell.Tests
{
    [TestFixture]
    public class PMShellTests
    {
        /// <summary>
        /// Set before each test and deleted after it. The ".5PM" extension matches a venue file,
        /// and the random name keeps tests from sharing a file.
        /// </summary>
        private string _path;

        [SetUp]
        public void CreatePath()
        {
            _path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".5PM");
        }

        [TearDown]
        public void DeletePath()
        {
            // File.Delete does nothing if the file does not exist, so tests that never write the
            // file still tear down quietly.
            File.Delete(_path);
        }

        private PMVenueFileWriter Writer()
        {
            // Every collaborator is a bare mock, so only the Write call a test makes puts content
            // into the file. The version argument stays 4 in every test here.
            return new PMVenueFileWriter(_path, 4, new Mock<IVenuePresetRecall>().Object, new Mock<ISupportSchedulerIO>().Object,
                new Mock<INodeAggregator>().Object, new Mock<IVenueModel>().Object, new Mock<IExplorer>().Object, new Mock<IGenericSpeakerManager>().Object);
        }

        /// <summary>
        /// The reader as LoadVenueFileNodes opens it: header and table of contents only.
        /// </summary>
        internal class TableOfContentsReader : PMVenueFileReader
        {
            public TableOfContentsReader(string path) : base(path)
            {
            }
        }

        /// <summary>
        /// Each call opens _path anew, and the caller must Close it; the tests do so in finally
        /// blocks.
        /// </summary>
        private PMVenueFileReader Reader()
        {
            return new TableOfContentsReader(_path);
        }

        private T Resolve<T>()
        {
            // The first call creates the root singleton, so a test that calls this must call
            // PMCompositionRoot.DestroyInstance itself.
            return (T)PMCompositionRoot.Instance.Resolve(typeof(T), false);
        }

        /// <summary>
        /// Picks a colour for a row of the room colour page as its user does: the colour chooser
        /// opens, a swatch is clicked, then OK.
        /// </summary>
        private static void PickColor(RoomColorSettingsViewModel.RoomColorSettingsItemTemplate row, Color color)
        {
            // The timer's ticks run on the message loop that is active while the chooser is open.
            // On each tick, the handler returns until a ColorChooser1 form exists. Then it acts
            // once.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    var chooser = System.Windows.Forms.Application.OpenForms.OfType<ColorChooser1>().FirstOrDefault();
                    if (chooser == null)
                        return;
                    // Stopped before the clicks, so a later tick cannot click a second time in the
                    // same or another chooser.
                    timer.Stop();
                    var buttons = chooser.Controls[0].Controls.OfType<System.Windows.Forms.Button>().ToList();
                    // First throws if no swatch has exactly this colour, which ends the test with
                    // an exception and no assertion.
                    buttons.First(b => b.BackColor == color).PerformClick();
                    buttons.First(b => b.Text == "OK").PerformClick();
                };
                // Started before EditColor, because that call shows the chooser and only its
                // message loop delivers the ticks.
                timer.Start();
                row.EditColor();
            }
        }

        /// <summary>
        /// A value changed on each page of the venue options, as the options dialog is built from the
        /// root's settings; the venue saved, then opened again, which first reverts the settings.
        /// </summary>
        [Test]
        public void VenueFile_EveryVenueOptionsPageIsSavedAndLoadedBack_AFileWithoutThemKeepsTheDefaults()
        {
            try
            {
                var timeZone = Resolve<ITimeZoneSettings>();
                var fileVersion = Resolve<IFileVersionSettings>();
                var general = Resolve<IGeneralVenueOptions>();
                var selfHealing = Resolve<ISelfHealingVenueOptions>();
                var audio = Resolve<IAudioVenueOptions>();
                var roomColors = Resolve<IRoomColorSettings>();
                // Run after each save so that a value can pass the test only by being read back
                // from the file, not by staying in memory.
                System.Action revertAll = () =>
                {
                    timeZone.RevertToDefault();
                    fileVersion.RevertToDefault();
                    foreach (var options in new IHaveDefaultState[] { general, selfHealing, audio, roomColors })
                        options.RevertToDefault();
                };
                // The wizard is built from the same instances that are later written and read, so
                // its pages change what the writer saves.
                var wizard = new VenuePrefsWizardViewModel(timeZone, fileVersion, Resolve<INodeAggregator>(), selfHealing, roomColors, audio, general);

                wizard.DisplayGeneralOptions();
                ((GeneralVenueOptionsViewModel)wizard.CurrentPage).EnableFitToGrid = true;
                wizard.DisplayTimeZoneInfo();
                ((TimeZoneSettingsViewModel)wizard.CurrentPage).TimeZoneSettings.StartHour = 3;
                wizard.DisplayFileVersionInfo();
                ((FileVersionSettingsViewModel)wizard.CurrentPage).IsFileVersionEnabled = true;
                wizard.DisplaySelfHealingSettings();
                ((SelfHealingVenueOptionsViewModel)wizard.CurrentPage).EnableSelfHealing = true;
                wizard.DisplayAudioVenueOptions();
                var audioPage = (AudioVenueOptionsViewModel)wizard.CurrentPage;
                audioPage.AVBRoutingMechanism = AvbStreamMode.Endpoint;
                audioPage.SelectedPrefixScheme = StreamIDPrefixScheme.Manual;
                audioPage.Prefix = "0a-1b-2c-3d-4e-5f";
                wizard.DisplayRoomColorSettings();
                PickColor(((RoomColorSettingsViewModel)wizard.CurrentPage).ErrorStateColors[1], Color.Blue);
                // Assumed to push each page's edits into the settings objects before the writer
                // reads them.
                wizard.SaveVenuePreferences();

                var writer = Writer();
                writer.WriteVenuePreferences(timeZone, fileVersion, general, selfHealing, audio, roomColors);
                Assert.That(writer.Close(), Is.True);
                // Reverted between writing and reading, so every asserted value below has to come
                // from the file.
                revertAll();
                var reader = Reader();
                try
                {
                    reader.ReadVenuePreferences(timeZone, fileVersion, general, selfHealing, audio, roomColors);
                }
                finally
                {
                    reader.Close();
                }

                Assert.That(general.FitToGrid, Is.True);
                Assert.That(timeZone.StartHour, Is.EqualTo(3));
                Assert.That(fileVersion.FileVersionEnabled, Is.True);
                Assert.That(selfHealing.EnableSelfHealing, Is.True);
                Assert.That(audio.AVBRoutingMechanism, Is.EqualTo(AvbStreamMode.Endpoint));
                Assert.That(audio.SelectedPrefixScheme, Is.EqualTo(StreamIDPrefixScheme.Manual));
                // The prefix was entered as "0a-1b-2c-3d-4e-5f" and is expected back in upper case
                // with colons, so the audio options store it in that form.
                Assert.That(audio.Prefix, Is.EqualTo("0A:1B:2C:3D:4E:5F"));
                // Only the second entry was changed to Blue. The others are expected at Red,
                // Yellow, DodgerBlue and LimeGreen.
                Assert.That(roomColors.ErrorStateLogicColors.Select(c => c.ToArgb()),
                    Is.EqualTo(new[] { Color.Red, Color.Blue, Color.Yellow, Color.DodgerBlue, Color.LimeGreen }.Select(c => c.ToArgb())));

                // This overwrites _path with a file that has no preferences entry. The read below
                // then has to leave the reverted defaults as they are.
                Writer().Close();
                revertAll();
                reader = Reader();
                reader.ReadVenuePreferences(timeZone, fileVersion, general, selfHealing, audio, roomColors);
                reader.Close();
                // One assertion covers the three flags: it fails if any one of them came back
                // true.
                Assert.That(general.FitToGrid || selfHealing.EnableSelfHealing || fileVersion.FileVersionEnabled, Is.False);
                Assert.That(audio.SelectedPrefixScheme, Is.EqualTo(StreamIDPrefixScheme.ProductSpecific));
            }
            finally
            {
                PMCompositionRoot.DestroyInstance();
            }
        }

        [Test]
        public void VenueFile_MasterPanelIsSavedUnderItsFormIdWithItsDevices_UnknownIdsAreSkipped()
        {
            // The mocked key gives the panel node a known key string, which the saved XML must
            // carry.
            var key = new Mock<IVenueElementKey>();
            key.Setup(k => k.ToXmlAttributeString()).Returns("device-1");
            var panel = new MasterControlPanelItem("Panel", "PMShell", "Front of house", new List<PanelNode> { new PanelNode(key.Object) }, default(PanelGenus));
            var manager = new MasterControlPanelManager();
            // The returned id is the one the written entry must carry; FormId(0, 1, 999) is never
            // added, so the writer has no panel under that id.
            FormId formId = manager.AddPanel(panel);

            var writer = Writer();
            writer.WriteMasterControlPanels(new List<FormId> { formId, new FormId(0, 1, 999) });
            writer.Close();
            // The entry is read straight from the file below, so the manager's state cannot make
            // the test pass.
            manager.RevertToDefault();

            var reader = Reader();
            List<MemoryStream> streams;
            try
            {
                // There is exactly one entry of this type, although two ids were passed: the
                // unknown one produces nothing.
                Assert.That(reader.TableOfContents.Count(e => e.Type == EntryType.MasterControlPanels), Is.EqualTo(1));
                streams = FileHelper.GetStreamsFromEntry(EntryType.MasterControlPanels, reader.VenueFile, reader.TableOfContents);
            }
            finally
            {
                reader.Close();
            }
            // Single fails if the entry held more than one stream, so this also checks that only
            // one panel was saved.
            var xml = XElement.Load(streams.Single());
            Assert.That((string)xml.Attribute("Name"), Is.EqualTo("Front of house"));
            Assert.That((string)xml.Attribute("FormId"), Is.EqualTo(formId.ToString()));
            Assert.That(xml.Elements("PanelNode").Select(n => (string)n.Attribute("Key")), Is.EqualTo(new[] { "device-1" }));
        }

        /// <summary>
        /// Two device groups saved as WriteVenueFile saves them, one entry each, then each entry
        /// loaded as ReadDeviceGroups loads it.
        /// </summary>
        [Test]
        public void VenueFile_EachDeviceGroupIsSavedWholeInItsOwnEntry()
        {
            var writer = Writer();
            // The order of the list is the order expected back, one stream per group.
            writer.WriteDeviceGroups(new List<NodeCollection> { new NodeCollection("Stage left"), new NodeCollection("Balcony") });
            writer.Close();

            var reader = Reader();
            List<MemoryStream> streams;
            try
            {
                // The streams are MemoryStreams, so they can still be read after the reader is
                // closed below.
                streams = FileHelper.GetStreamsFromEntry(EntryType.NodeCollections, reader.VenueFile, reader.TableOfContents);
            }
            finally
            {
                reader.Close();
            }
            // Each stream is its own XML document whose root carries the group's Name attribute.
            Assert.That(streams.Select(s => XElement.Load(new XmlTextReader(s)).Attribute("Name").Value), Is.EqualTo(new[] { "Stage left", "Balcony" }));
        }

        /// <summary>
        /// Each device entry of a venue file as ReadDevices reads it: past its VenueData, on the
        /// device element. The reader is closed.
        /// </summary>
        internal static List<XmlTextReader> DeviceEntries(PMVenueFileReader reader)
        {
            try
            {
                // This works on in-memory copies of each entry, so the XmlTextReaders returned
                // stay usable after the finally closes the file.
                return FileHelper.GetStreamsFromEntry(EntryType.Devices, reader.VenueFile, reader.TableOfContents).Select(stream =>
                {
                    // Rewound in case the copy was left at its end after filling.
                    stream.Seek(0, SeekOrigin.Begin);
                    var xmlReader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.None };
                    // MoveToContent skips any declaration; ReadStartElement then steps inside the
                    // entry's root element.
                    xmlReader.MoveToContent();
                    xmlReader.ReadStartElement();
                    // An optional VenueData element comes first. FromXml consumes it and leaves
                    // the reader on the device element the product factory expects.
                    if (xmlReader.Name == "VenueData")
                        new VenueData().FromXml(xmlReader);
                    return xmlReader;
                }).ToList();
            }
            finally
            {
                // The reader is closed here, so callers pass in a freshly opened reader and must
                // not use it afterwards.
                reader.Close();
            }
        }

        /// <summary>
        /// Two amplifiers of the root's catalogue saved as the venue's devices, then read as
        /// ReadDevices reads each entry and has the product factory make it, at no address of its own
        /// (the factory's passive-device step does not load under Mono, so its node factory is called).
        /// </summary>
        [Test]
        public void VenueFile_DevicesAreReadBackAtTheAddressesTheyWereSavedAt()
        {
            try
            {
                ((DllLoader)PMCompositionRoot.Instance.Resolve(typeof(DllLoader), false)).Start();
                var products = Resolve<ProductInfoCollection>();
                var factory = new StorageNodeFactory();
                // The addresses 1 and 2 given here are the ones expected back after reading.
                var left = (Node)factory.CreateProduct(products["I-Tech HD Series"], 1, null, null);
                left.Name = "Amp Left";
                var right = (Node)factory.CreateProduct(products["I-Tech 4x3500 HD"], 2, null, null);
                right.Name = "Amp Right";
                var writer = Writer();
                writer.WriteDevices(new List<IVenueDevice> { left, right });
                writer.Close();

                // Address 0 is passed, so each device gets its address, name and class from its
                // saved XML alone.
                var read = DeviceEntries(Reader()).Select(xmlReader =>
                    (Node)factory.CreateProduct(products.GetProdInfoFromClassName(xmlReader.GetAttribute("ClassName")), 0, xmlReader, null)).ToList();

                Assert.That(read.Select(n => n.Name), Is.EqualTo(new[] { "Amp Left", "Amp Right" }));
                Assert.That(read.Select(n => n.Address), Is.EqualTo(new ushort[] { 1, 2 }));
            }
            finally
            {
                PMCompositionRoot.DestroyInstance();
            }
        }

        /// <summary>
        /// A venue file whose users have access control on (the admin has a password), opened as
        /// ReadAccessControl opens it: a user other than the default one logs on, then a wrong
        /// password is entered.
        /// </summary>
        [Test]
        public void VenueFile_AnAccessControlledFileLoadsAfterAUserLogsOn_AFailedLoginRefusesIt()
        {
            // The admin has a password, so the file is access controlled. foh is the default user,
            // and logging on as another user is what the mocked login stands for.
            var users = new[]
            {
                new AccessControl.AccessControlUserInfo { userName = "Admin", passwordHash = AccessControl.MD5HashPassword.hashPassword("venue") },
                new AccessControl.AccessControlUserInfo { userName = "foh", passwordHash = AccessControl.MD5HashPassword.hashPassword("foh"), IsDefaultUser = true },
                new AccessControl.AccessControlUserInfo { userName = "op", passwordHash = AccessControl.MD5HashPassword.hashPassword("op") }
            };
            var binary = new MemoryStream();
            // The user array is stored as BinaryFormatter bytes in Base64 inside the
            // AccessControlData element.
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(binary, users);
            var xml = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(string.Format(
                "<DataAccessControl Version=\"1.0.0.1\"><AccessControlData>{0}</AccessControlData></DataAccessControl>", System.Convert.ToBase64String(binary.ToArray()))));
            xml.Position = xml.Length;
            using (var file = new FileStream(_path, FileMode.Create))
            {
                var toc = new List<VenueFileEntry>();
                // This leaves 12 bytes for the header and 33 for one table-of-contents entry. The
                // entry data goes after them, and the header and entry are written last, once the
                // toc entry has been built.
                file.Seek(12 + 33, SeekOrigin.Begin);
                FileHelper.CreateVenueFileEntry(EntryType.AccessControl, xml, true, file, toc);
                file.Seek(0, SeekOrigin.Begin);
                // The header says the file holds one entry; only the first 12 bytes of its array
                // are written.
                file.Write(new PMVenueFileHeader(1, 4.0f, 0xDEADBEEF).ToByteArray(), 0, 12);
                file.Write(toc[0].ToByteArray(), 0, 33);
            }
            var login = new Mock<ISystemFunctions>();
            var preferences = TeltaNexApplication.PMPreferences;
            // The preferences are swapped for a mock for this test and restored in the finally
            // below.
            TeltaNexApplication.PMPreferences = new Mock<IPMPreferences>().Object;
            // Destroyed and then created again, so the session starts fresh and not from another
            // test's state.
            AccessControl.AccessControlManager.DestroyInstance();
            AccessControl.AccessControlManager.CreateInstance(null, null);
            System.Func<Foundation.Interfaces.Events.User.AuthenticationResult, bool> open = result =>
            {
                // The mock returns whatever result the caller chooses when ReadAccessControl asks
                // the user to log in.
                login.Setup(f => f.AuthenticateAndChangeUser(Foundation.Interfaces.Events.User.AuthenticationMode.Login)).Returns(result);
                // The full constructor's other services do not load under Mono; only the login one is used.
                var reader = Reader();
                // The reader is built with the path-only constructor, so the login service is set
                // through reflection on the private field.
                typeof(PMVenueFileReader).GetField("_systemFunctions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(reader, login.Object);
                try
                {
                    return reader.ReadAccessControl();
                }
                finally
                {
                    reader.Close();
                }
            };
            try
            {
                // A successful login loads the file and turns on access control for the session.
                Assert.That(open(Foundation.Interfaces.Events.User.AuthenticationResult.LoggedOn), Is.True);
                Assert.That(AccessControl.AccessControlManager.CurrentSession.IsAccessControlEnabled, Is.True);

                // A failed login makes ReadAccessControl return false and leaves access control
                // off.
                Assert.That(open(Foundation.Interfaces.Events.User.AuthenticationResult.Failed), Is.False);
                Assert.That(AccessControl.AccessControlManager.CurrentSession.IsAccessControlEnabled, Is.False);
            }
            finally
            {
                // Destroyed again so later tests do not inherit the access-controlled session.
                AccessControl.AccessControlManager.DestroyInstance();
                TeltaNexApplication.PMPreferences = preferences;
            }
        }

        [Test]
        public void StateVariableItemService_SlugsTakeTheParameterNameAndValue_UnattachedItemsKeepTheText()
        {
            var service = new StateVariableItemService();
            var sv = new StateVariable(1, 2, null) { Name = "Gain", DataType = eSvValueTypes.Int, Min = -10, Max = 10 };
            sv.SetValue(this, 4);

            // {Name} becomes the parameter name, and {Value} the unit string of the value set
            // above, here 4 within -10 to 10.
            Assert.That(service.SlugParse("{Name}: {Value}", service.MakeStateVariableItem(sv)), Is.EqualTo("Gain: " + sv.GetUnitString(sv.UnitType, sv.UnitStringFormat, true)));
            // An item with no state variable behind it leaves the slug text unchanged.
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

            // Writing to XML and reading back must give the same address, parameter id and index
            // for each item.
            var read = service.CreateSVIsFromXml(service.SVIsToXml(items)).Cast<StateVariableItem>().ToList();

            // The addresses are written as three decimal parts: 0x100 becomes 256 and 0x200
            // becomes 512.
            Assert.That(read.Select(i => i.ObjectAddrStr), Is.EqualTo(new[] { "5.1.256", "6.2.512" }));
            Assert.That(read.Select(i => i.svID), Is.EqualTo(new[] { 7, 9 }));
            Assert.That(read.Select(i => i.nubIdx), Is.EqualTo(new[] { 0, 1 }));
            // Only the first item set svClassID, so only it is checked.
            Assert.That(read[0].svClassID, Is.EqualTo(3));
        }

        [Test]
        public void StateVariable_UnitTextsAreSharedByVariablesOfOneKeyUntilTheTableIsCleared()
        {
            // The unit texts are shared through a static table keyed from the variable's ids and
            // its object, not stored per instance alone.
            var given = new StateVariable(0x500, 1, new TELTANEX.VALRIBEX.Storage.Object(0x600, 1, null)) { UnitStrings = new[] { "Off", "On" } };
            // This variable has the same ids and its object has id 0x600, so it sees the texts
            // given to the first variable.
            var sameKind = new StateVariable(0x500, 1, new TELTANEX.VALRIBEX.Storage.Object(0x600, 2, null));
            var otherObject = new StateVariable(0x500, 1, new TELTANEX.VALRIBEX.Storage.Object(0x601, 3, null));
            var withoutObject = new StateVariable(0x500, 1, null);

            Assert.That(sameKind.UnitStrings, Is.EqualTo(given.UnitStrings));
            // The object id 0x601 differs, and so does the key; a variable with no object has no
            // entry either.
            Assert.That(otherObject.UnitStrings, Is.Null);
            Assert.That(withoutObject.UnitStrings, Is.Null);

            // The table is static, so clearing it affects every variable that reads through it.
            StateVariable.ClearSVUnitTable();

            Assert.That(sameKind.UnitStrings, Is.Null);
            // The variable that was given the texts keeps them after the clear; only the shared
            // lookup is gone.
            Assert.That(given.UnitStrings, Is.EqualTo(new[] { "Off", "On" }));
        }

        [Test]
        public void UpconvertScale_MapsTheOldRangeOntoTheZoomRange()
        {
            // Each pair is an input scale and its expected result on the range 0.05 to 0.5. For
            // example, 0.5 maps to 0.05 + 0.5 × 0.45 = 0.275. The input 3.0 gives 0.5, the same as
            // 1.0, so results are held at the top of the range.
            foreach (var pair in new[] { new[] { 0.0, 0.05 }, new[] { 1.0, 0.5 }, new[] { 0.5, 0.275 }, new[] { 3.0, 0.5 } })
            {
                double scale = pair[0];
                TeltaNexCommon.UpconvertScale(ref scale, 0.05, 0.5);
                Assert.That(scale, Is.EqualTo(pair[1]).Within(1e-9));
            }
        }
    }
}
