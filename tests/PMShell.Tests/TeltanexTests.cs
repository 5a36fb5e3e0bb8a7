/*
 * Tests storage and networking types, each against expected values: the presets database through
 * its typed DataSet and table adapters, bandpass compatibility, adapter and venue-recall text
 * forms, state variable values and units, function state variables, channels and circuiting.
 * TeltanexTests gives each test a fresh temporary folder holding a copy of the database schema, so
 * no test sees another's database. TeltanexLinkTests builds links between state variables and
 * objects through a link manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Storage.Database;
using Storage.Database.PresetsDatabaseDataSetTableAdapters;
using Foundation;
using Foundation.Interfaces;
using Foundation.Enumerations;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Moq;
using StorageObject = TELTANEX.VALRIBEX.Storage.Object;

namespace PMShell.Tests
{
   [TestFixture]
   public class TeltanexTests
   {
      private string _dir;

      [SetUp]
      public void SetUp()
      {
         // A GUID-named folder per test keeps the databases apart, and TearDown deletes it with
         // everything in it.
         _dir = Path.Combine(Path.GetTempPath(), "teltanex-" + Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(_dir);
         string schema = Path.Combine(TestContext.CurrentContext.TestDirectory, "Database", "PresetsDatabase.sql");
         File.Copy(schema, Path.Combine(_dir, "Presets.sql"));
      }

      [TearDown]
      public void TearDown()
      {
         Directory.Delete(_dir, true);
      }

      /// <summary>
      /// Every adapter in a test gets this one connection string, so they all read and write the
      /// same database file.
      /// </summary>
      private string ConnectionString
      {
         // The program names its database with Windows separators; the stand-in makes them local.
         get { return "Data Source=" + _dir + "\\Presets.sdf"; }
      }

      [Test]
      public void PresetDatabase_StoresAndReadsPresetValuesAndBlocks()
      {
         var ds = new PresetsDatabaseDataSet();
         using (var presets = new PresetsDrivePackTableAdapter())
         using (var values = new SVValues_VTXTableAdapter())
         using (var blocks = new BlocksTableAdapter())
         {
            presets.Connection.ConnectionString = ConnectionString;
            values.Connection.ConnectionString = ConnectionString;
            blocks.Connection.ConnectionString = ConnectionString;
            ds.PresetsDrivePack.AddPresetsDrivePackRow(3, 101, 202, 1, 2, 0, 4, 42, "DPDA", 0);
            ds.SVValues_VTX.AddSVValues_VTXRow(3, 7, "-6.5", 0);
            // A null Value is stored and read back as a DB null. It is checked with IsNull because
            // reading the typed property throws, as PresetDatabase_NullValueReadAsTypedThrows
            // shows.
            ds.SVValues_VTX.AddSVValues_VTXRow(3, 8, null, 1);
            ds.Blocks.AddBlocksRow(0, 5, new byte[] { 1, 2, 3 });
            presets.Update(ds.PresetsDrivePack);
            values.Update(ds.SVValues_VTX);
            blocks.Update(ds.Blocks);

            // The read-back goes into a new DataSet, so the values come from the database and not
            // from the rows added above.
            var read = new PresetsDatabaseDataSet();
            presets.Fill(read.PresetsDrivePack);
            values.Fill(read.SVValues_VTX);
            blocks.Fill(read.Blocks);

            // The preset is found by speaker, sub and version ids and must carry PresetID 3, the
            // id given when the row was added.
            var preset = read.PresetsDrivePack.Single(p => p.SpeakerID == 101 && p.SubID == 202 && p.VersionID == 42);
            Assert.AreEqual(3, preset.PresetID);
            Assert.AreEqual("DPDA", preset.PresetName);
            var rows = read.SVValues_VTX.Where(v => v.PresetID == 3).OrderBy(v => v.SVAddressID).ToList();
            Assert.AreEqual("-6.5", rows[0].Value);
            Assert.IsTrue(rows[1].IsNull("Value"));
            CollectionAssert.AreEqual(new byte[] { 1, 2, 3 }, read.Blocks.Single(b => b.BlockID == 5).Block);
         }
      }

      [Test]
      public void PresetDatabase_NewDatabaseHasOneCounterPerTableAndKeepsChangedAndDeletedRows()
      {
         var ds = new PresetsDatabaseDataSet();
         using (var counters = new CountersTableAdapter())
         using (var addresses = new SVAddressesTableAdapter())
         {
            counters.Connection.ConnectionString = ConnectionString;
            addresses.Connection.ConnectionString = ConnectionString;
            counters.Fill(ds.Counters);
            // A new database holds a counter row for tables 1 and 3 to 7, each at 0. Table 2 is
            // not checked.
            foreach (int id in new[] { 1, 3, 4, 5, 6, 7 })
            {
               Assert.AreEqual(0, ds.Counters.Single(c => c.TableID == id).Counter);
            }
            ds.Counters.Single(c => c.TableID == 6).Counter = 12;
            counters.Update(ds.Counters);
            ds.SVAddresses.AddSVAddressesRow(0, 0x1000, 3, 2, 1);
            ds.SVAddresses.AddSVAddressesRow(1, 0x1001, 4, 2, 1);
            addresses.Update(ds.SVAddresses);
            // Delete only marks the row. The second Update removes it from the database, so only
            // IDX 1 reads back.
            ds.SVAddresses.Single(a => a.IDX == 0).Delete();
            addresses.Update(ds.SVAddresses);

            var read = new PresetsDatabaseDataSet();
            counters.Fill(read.Counters);
            addresses.Fill(read.SVAddresses);
            Assert.AreEqual(12, read.Counters.Single(c => c.TableID == 6).Counter);
            Assert.AreEqual(new short[] { 1 }, read.SVAddresses.Select(a => a.IDX).ToArray());
         }
      }

      [Test]
      public void PresetDatabase_NullValueReadAsTypedThrows()
      {
         var ds = new PresetsDatabaseDataSet();
         var row = ds.SVValues_DPDA.AddSVValues_DPDARow(1, 1, null, 0);
         // A null column read through its typed property throws StrongTypingException, so IsNull
         // has to be checked first.
         Assert.Throws<System.Data.StrongTypingException>(() => { var v = row.Value; });
      }

      [Test]
      public void BandpassRules_SpeakerBandToRackBand()
      {
         Assert.IsTrue(BandpassTypesTests.IsCompatible(BandpassChannelTypes.Full, BandpassChannelTypes.Full));
         Assert.IsFalse(BandpassTypesTests.IsCompatible(BandpassChannelTypes.Full, BandpassChannelTypes.Subwoofer));
         // Compatibility has a direction: Subwoofer goes to MakeupFilterMa12, but MakeupFilterMa12
         // does not go to Full.
         Assert.IsTrue(BandpassTypesTests.IsCompatible(BandpassChannelTypes.Subwoofer, BandpassChannelTypes.MakeupFilterMa12));
         Assert.IsFalse(BandpassTypesTests.IsCompatible(BandpassChannelTypes.MakeupFilterMa12, BandpassChannelTypes.Full));
      }

      [Test]
      public void BandpassRules_AllSubsBandWiresToEachSubwooferBand()
      {
         // FrloSubAll reaches each SubWooferBp band tried but not plain Subwoofer, and no sub band
         // reaches FrloSubAll.
         Assert.IsTrue(BandpassTypesTests.IsCompatible(BandpassChannelTypes.FrloSubAll, BandpassChannelTypes.SubWooferBp6));
         Assert.IsTrue(BandpassTypesTests.IsCompatible(BandpassChannelTypes.FrloSubAll, BandpassChannelTypes.SubWooferBp8));
         Assert.IsFalse(BandpassTypesTests.IsCompatible(BandpassChannelTypes.SubWooferBp6, BandpassChannelTypes.FrloSubAll));
         Assert.IsFalse(BandpassTypesTests.IsCompatible(BandpassChannelTypes.FrloSubAll, BandpassChannelTypes.Subwoofer));
         // The string overload takes band names: SUB to S1S2 is allowed, S1 to SUB is not.
         Assert.IsTrue(BandpassTypesTests.IsCompatible("SUB", "S1S2"));
         Assert.IsFalse(BandpassTypesTests.IsCompatible("S1", "SUB"));
      }

      [Test]
      public void BandpassRules_SubwooferTypes()
      {
         Assert.IsTrue(BandpassTypesTests.IsSub(BandpassChannelTypes.FrloSubAll));
         Assert.IsTrue(BandpassTypesTests.IsSub(BandpassChannelTypes.SubWooferBp7));
         Assert.IsFalse(BandpassTypesTests.IsSub(BandpassChannelTypes.Full));
      }

      [Test]
      public void NetworkAdapter_StoredFormReadsBack()
      {
         var nic = new NICItem { IPAddr = "127.0.0.1", MACAddr = "00-11-22-33-44-55", IsDHCP = "Static", Name = "lo", Description = "Loopback" };
         // NICItem(string) parses the tab-separated text that ToString writes, and the parsed item
         // equals the original. The IP address is the first field.
         var read = new NICItem(nic.ToString());
         Assert.AreEqual(nic, read);
         Assert.AreEqual("127.0.0.1", nic.ToString().Split('\t')[0]);
      }

      [Test]
      public void NetworkAdapter_AllAdaptersIsMarkedInTheNameField()
      {
         string[] fields = NICItem.AllAdapters.ToString().Split('\t');
         // AllAdapters is marked by its fourth field. A string holding only that name also parses,
         // with the name as IPAddr.
         Assert.AreEqual("All Adapters", fields[3]);
         Assert.AreEqual(NICItem.AllAdapters, new NICItem(NICItem.AllAdapters.ToString()));
         Assert.AreEqual("All Adapters", new NICItem("All Adapters").IPAddr);
      }

      [Test]
      public void VenueRecall_WritesNumberAndNameForTheVenueFile()
      {
         var sw = new StringWriter();
         using (var w = new System.Xml.XmlTextWriter(sw))
         {
            // Writes a single element whose uVenueRecall and Name attributes hold the number and
            // the name.
            new MasterVenueRecall("Show A", 12).ToXml(w);
         }
         var e = System.Xml.Linq.XElement.Parse(sw.ToString());
         Assert.AreEqual("MasterVenueRecall", e.Name.LocalName);
         Assert.AreEqual("12", (string)e.Attribute("uVenueRecall"));
         Assert.AreEqual("Show A", (string)e.Attribute("Name"));
      }

      [Test]
      public void VenueRecall_TellsItsCollectionOfRealChangesOnly()
      {
         var collection = new Mock<IObserveVenueRecalls>();
         var recall = new MasterVenueRecall("Show A", 12);
         // This rename happens before subscribing, so it is not reported.
         recall.Name = "Show B";
         recall.SubscribeForChanges(collection.Object);
         // Setting the name and number to their current values reports nothing. Each real change
         // after that reports once, two in all.
         recall.Name = "Show B";
         recall.uVenueRecall = 12;
         collection.Verify(c => c.AppriseOfNameOrNumberChange(recall), Times.Never());
         recall.Name = "Show C";
         recall.uVenueRecall = 13;
         collection.Verify(c => c.AppriseOfNameOrNumberChange(recall), Times.Exactly(2));
      }

      [Test]
      public void StateVariable_SetValue_KeepsDataTypeAndNotifiesOnlyOnChange()
      {
         // DataType Byte makes SetValue(sender, 1) store a byte. The second, identical SetValue
         // raises no SvChanged, so one event is heard, carrying the sender and
         // eSvChangeType.Value.
         var sv = new StateVariable(0x100, 7, null) { DataType = Foundation.eSvValueTypes.Byte, DefaultValue = (byte)0 };
         var sender = new object();
         var heard = new System.Collections.Generic.List<Tuple<object, Foundation.Interfaces.eSvChangeType>>();
         sv.SvChanged += (s, v, t) => heard.Add(Tuple.Create(s, t));

         sv.SetValue(sender, 1);
         sv.SetValue(sender, 1);

         Assert.That((byte)sv.Value, Is.EqualTo(1));
         Assert.That(sv.UnitValue, Is.EqualTo(1.0));
         Assert.That(heard.Count, Is.EqualTo(1));
         Assert.That(heard[0].Item1, Is.SameAs(sender));
         Assert.That(heard[0].Item2, Is.EqualTo(Foundation.Interfaces.eSvChangeType.Value));
      }

      [Test]
      public void StateVariable_EnumeratedTextSetsValueAndReadsBack()
      {
         // UnitStrings give text to each value from Min 0 to Max 2. Setting "High" stores 2, and
         // GetUnitString reads "High" back.
         var sv = new StateVariable(0x100, 3, null) { DataType = Foundation.eSvValueTypes.Int, Min = 0, Max = 2, UnitStrings = new[] { "Off", "Low", "High" } };

         sv.SetUnitString(sv.UnitType, "High");

         Assert.That(sv.Value, Is.EqualTo(2));
         Assert.That(sv.GetUnitString(sv.UnitType, null, true), Is.EqualTo("High"));
         Assert.That(sv.GetList().Length, Is.EqualTo(3));
      }

      [Test]
      public void StateVariable_UnitTextIsKeptInRangeAndReadWithItsSymbol()
      {
         // Variables of one class share unit data: clear what other tests left.
         StateVariable.ClearSVUnitTable();
         // The range is -100 to 12 dB. "20 dB" is clamped to "12 dB", "-6 dB" parses to -6.0, and
         // position 0.0 gives the minimum, "-100".
         var sv = new StateVariable(0x100, 4, null) { DataType = Foundation.eSvValueTypes.Int, Min = -100, Max = 12, UnitType = Foundation.eSvUnits.Gain_dB };

         Assert.That(sv.ValidateUnitString("20 dB", Foundation.eSvUnits.Gain_dB, null), Is.EqualTo("12 dB"));
         Assert.That(sv.UnitStringToUnitValueAttributed("-6 dB", Foundation.eSvUnits.Gain_dB), Is.EqualTo(-6.0));
         Assert.That(sv.UnitPosToString(0.0, Foundation.eSvUnits.Gain_dB, null, false), Is.EqualTo("-100"));
      }

      [Test]
      public void StateVariable_OneWidgetDrivesVariablesOfOneTypeUnitAndRange()
      {
         Func<StateVariable> gain = () => new StateVariable(0x100, 4, null) { DataType = Foundation.eSvValueTypes.Int, Min = -100, Max = 12, UnitType = Foundation.eSvUnits.Gain_dB };
         var sv = gain();

         // Variables match when data type, unit and range are equal. Changing any one of DataType,
         // UnitType or Max breaks the match.
         Assert.That(sv.IsStateVariablesCompatible(gain()), Is.True);
         var other = gain();
         other.DataType = Foundation.eSvValueTypes.Byte;
         Assert.That(sv.IsStateVariablesCompatible(other), Is.False);
         other = gain();
         other.UnitType = Foundation.eSvUnits.Hertz;
         Assert.That(sv.IsStateVariablesCompatible(other), Is.False);
         other = gain();
         other.Max = 10;
         Assert.That(sv.IsStateVariablesCompatible(other), Is.False);
      }

      [Test]
      public void StateVariableCollection_SameIdReplacesAndReportsTheOldOneRemoved()
      {
         var svs = new StateVariableCollection();
         var first = new StateVariable(1, 5, null);
         // Both variables have id 5, the second constructor argument. Adding the second replaces
         // the first, raises SVRemoved with the first and leaves Count at 1.
         var second = new StateVariable(1, 5, null);
         StateVariable removed = null;
         svs.SVRemoved += sv => removed = sv;

         svs.Add(first);
         svs.Add(second);

         Assert.That(svs.Count, Is.EqualTo(1));
         Assert.That(svs[5], Is.SameAs(second));
         Assert.That(removed, Is.SameAs(first));
         // An unknown id reads as null rather than throwing. Removing the replaced variable
         // returns false because the collection no longer holds it.
         Assert.That(svs[6], Is.Null);
         Assert.That(svs.Remove(first), Is.False);
      }

      [Test]
      public void PresetInfo_XmlRoundTripKeepsAmplifierChannelAndName()
      {
         // The round trip goes through text so the element is parsed fresh. The node key, channel,
         // name and MaxLimiterValue all come back.
         var key = Foundation.Interfaces.VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.Node);
         var info = new PresetInfo(key, 2, "Sub 18") { MaxLimiterValue = 12.5 };

         var read = PresetInfo.CreateFromXml(System.Xml.Linq.XElement.Parse(info.ToXml().ToString()));

         Assert.That(read.NodeKey, Is.EqualTo(key));
         Assert.That(read.Channel, Is.EqualTo(2));
         Assert.That(read.Name, Is.EqualTo("Sub 18"));
         Assert.That(read.MaxLimiterValue, Is.EqualTo(12.5));
      }

      [Test]
      public void BandpassCopy_EqualCopiesAreOneAndPairingTellsThemApart()
      {
         var guid = Guid.NewGuid();
         var a = new BandpassCopy(1, 0, "Low", guid);
         var b = new BandpassCopy(1, 0, "Low", guid);
         // The seven-argument form adds pairing values (3, 20, "Rack 1"), which make it unequal to
         // the unpaired copy with the same first values and GUID. List.Contains relies on the same
         // equality.
         var paired = new BandpassCopy(1, 0, "Low", 3, 20, "Rack 1", guid);

         Assert.That(a, Is.EqualTo(b));
         Assert.That(a, Is.Not.EqualTo(paired));
         Assert.That(new System.Collections.Generic.List<BandpassCopy> { a }.Contains(b), Is.True);
      }
   
      [Test]
      public void ChannelTable_FindsAChannelByNumberAndDirection()
      {
         var table = new ChannelTable();
         // Input and output channel 1 coexist, so the indexer needs both number and direction. The
         // assertion below shows Collection[1] is the second channel added, the output.
         table.Add(new Channel(1, eChannelType.Input));
         table.Add(new Channel(1, eChannelType.Output));
         table.Add(new Channel(2, eChannelType.Output, "Sub"));

         Assert.That(table[1, eChannelType.Output], Is.SameAs(table.Collection[1]));
         Assert.That(table[2, eChannelType.Output].Name, Is.EqualTo("Sub"));
         // A number and direction pair that is not in the table reads as null.
         Assert.That(table[2, eChannelType.Input], Is.Null);
         Assert.That(new ChannelData(null, table[2, eChannelType.Output]).ChannelNumber, Is.EqualTo(2));
      }
      [Test]
      public void PhysicsCircuiting_FewestCircuitsWithTheBoxesSpreadEvenlyFullestFirst()
      {
         // The expected arrays fit the first argument being the most boxes one circuit takes and
         // the second the number of boxes. 7 boxes at 3 per circuit need 3 circuits, spread as 3,
         // 2, 2. 9 boxes at 4 per circuit also need 3, spread as 3, 3, 3. A limit of 0 gives none.
         var pc = new TELTANEX.VALRIBEX.Storage.PhysicsCircuiting.PhysicsCircuiting();

         Assert.That(pc.FindCircuiting(3, 7), Is.EqualTo(new[] { 3, 2, 2 }));
         Assert.That(pc.FindCircuiting(3, 6), Is.EqualTo(new[] { 3, 3 }));
         Assert.That(pc.FindCircuiting(4, 9), Is.EqualTo(new[] { 3, 3, 3 }));
         Assert.That(pc.FindCircuiting(2, 1), Is.EqualTo(new[] { 1 }));
         Assert.That(pc.FindCircuiting(0, 5), Is.Empty);
      }

      [Test]
      public void UserMessageTracker_RemembersEachMessagePerDevice()
      {
         var tracker = new UserMessageTracker();
         // State is kept per device number and per message. Setting FLASH for device 5 leaves
         // REBOOT for 5 and FLASH for 6 unset, and setting it false clears it again.
         tracker.SetShownMessageState(5, UserMessageTracker.UMT_Messages.MESSAGE_FLASH, true);

         Assert.That(tracker.WasMessageShown(5, UserMessageTracker.UMT_Messages.MESSAGE_FLASH), Is.True);
         Assert.That(tracker.WasMessageShown(5, UserMessageTracker.UMT_Messages.MESSAGE_REBOOT), Is.False);
         Assert.That(tracker.WasMessageShown(6, UserMessageTracker.UMT_Messages.MESSAGE_FLASH), Is.False);

         tracker.SetShownMessageState(5, UserMessageTracker.UMT_Messages.MESSAGE_FLASH, false);
         Assert.That(tracker.WasMessageShown(5, UserMessageTracker.UMT_Messages.MESSAGE_FLASH), Is.False);
      }
      /// <summary>
      /// Builds a factory over mocks with only the preferences' AppIQNetAddrInfo set.
      /// FunctionStateVariables_SavedWithTheVenueNodeLoadWithTheirKeysNamesAndIds shows this value
      /// becoming the node part of a created variable's address.
      /// </summary>
      private static FunctionStateVariableFactory MakeFunctionSVFactory(ushort appAddress)
      {
         var preferences = new Mock<IPreferences>();
         // The preferences mock also answers as INetworkPreferences, which is where
         // AppIQNetAddrInfo is read from.
         preferences.As<INetworkPreferences>().Setup(p => p.AppIQNetAddrInfo).Returns(appAddress);
         var behaviors = new Utilities.BehaviorStore(new Mock<INodeAggregator>().Object, VenueElementKeyFactory.Instance);
         return new FunctionStateVariableFactory(new Mock<IFSVExplorerService>().Object, behaviors,
                                                 new Mock<ISVFunctionFactory>().Object, new Mock<IControlLinkManager>().Object,
                                                 preferences.Object);
      }

      /// <summary>
      /// Creates a function variable through the factory and fetches it back by the key the factory
      /// returns.
      /// </summary>
      private static FunctionStateVariable MakeFunctionSV(FunctionStateVariableFactory factory, string name, FunctionSVMode mode, params ISVFunction[] functions)
      {
         var key = factory.MakeFunctionSV(5, name, functions.ToList(), mode, FSVPathLabelBehaviorType.CrownRecallPreset);
         return (FunctionStateVariable)factory.FindFSV(key);
      }

      [Test]
      public void FunctionStateVariables_SavedWithTheVenueNodeLoadWithTheirKeysNamesAndIds()
      {
         var factory = MakeFunctionSVFactory(7);
         var group = MakeFunctionSV(factory, "Venue Presets", FunctionSVMode.Normal);
         var recall = MakeFunctionSV(factory, "1 : Stage", FunctionSVMode.RedundancyEnforced);
         // Each variable made by the factory gets its own ID.
         Assert.That(group.ID, Is.Not.EqualTo(recall.ID));
         Assert.That(group.Address.ObjectAddress.node, Is.EqualTo(7));

         // The saved XML tags every FunctionStateVariable with the behavior type it was made with.
         var saved = factory.ToXml();
         Assert.That(saved.Descendants("FunctionStateVariable").Select(e => e.Attribute("FunctionSVBehaviorType").Value),
                     Is.All.EqualTo(FSVPathLabelBehaviorType.CrownRecallPreset.ToString()));
         var loaded = MakeFunctionSVFactory(7);
         // A second factory loaded from that XML finds both variables by their original keys, with
         // name, mode and ID intact. The legacy helper maps a parent address plus ID back to the
         // same key.
         loaded.ResetFromXml(saved);

         var loadedRecall = loaded.FindFSV(recall.Key);
         Assert.That(loadedRecall.Name, Is.EqualTo("1 : Stage"));
         Assert.That(loadedRecall.FunctionMode, Is.EqualTo(FunctionSVMode.RedundancyEnforced));
         Assert.That(((FunctionStateVariable)loadedRecall).ID, Is.EqualTo(recall.ID));
         Assert.That(loaded.FindFSV(group.Key).Name, Is.EqualTo("Venue Presets"));
         Assert.That(loaded.Pre14LegacyFileLoadHelper_FindSVKey(recall.Parent.Address, recall.ID), Is.EqualTo(recall.Key));
      }

      [Test]
      public void FunctionStateVariable_ValueRunsItsFunctionsByMode()
      {
         var factory = MakeFunctionSVFactory(7);
         var first = new Mock<ISVFunction>();
         var second = new Mock<ISVFunction>();

         var normal = MakeFunctionSV(factory, "Group", FunctionSVMode.Normal, first.Object, second.Object);
         // With functions first and second, setting 1 twice runs second once and first never. The
         // repeated set runs nothing, and neither does SetValueWithoutCallingFunctions.
         normal.SetValue(this, (byte)1);
         normal.SetValue(this, (byte)1);
         normal.SetValueWithoutCallingFunctions(0);
         second.Verify(f => f.Execute(), Times.Once());
         first.Verify(f => f.Execute(), Times.Never());

         var redundant = MakeFunctionSV(factory, "Recall", FunctionSVMode.RedundancyEnforced, first.Object);
         // In this mode a repeated value still runs the function: two sets give the two runs of
         // first, since first never ran before.
         redundant.SetValue(this, (byte)1);
         redundant.SetValue(this, (byte)1);
         first.Verify(f => f.Execute(), Times.Exactly(2));

         var calculated = MakeFunctionSV(factory, "Indicator", FunctionSVMode.Calculated, second.Object);
         // Calculated mode runs nothing on SetValue. second stays at the single run it got from
         // the Normal variable.
         calculated.SetValue(this, (byte)0);
         second.Verify(f => f.Execute(), Times.Once());
      }

      [Test]
      public void FunctionStateVariable_ChangeIdRefusesAnIdInUse()
      {
         var factory = MakeFunctionSVFactory(7);
         var a = MakeFunctionSV(factory, "A", FunctionSVMode.Normal);
         var b = MakeFunctionSV(factory, "B", FunctionSVMode.Normal);

         // ChangeID refuses an ID another variable holds. With a free ID it reindexes the parent's
         // StateVariables, where a is found under 9 and the count stays 2.
         Assert.That(a.ChangeID(b.ID), Is.False);
         Assert.That(a.ChangeID(9), Is.True);
         Assert.That(a.Parent.StateVariables[9], Is.SameAs(a));
         Assert.That(a.Parent.StateVariables.Count, Is.EqualTo(2));
      }

      [Test]
      public void StateVariableUnitDataCacheKey_SharesOneEntryPerClassParentClassAndManagerName()
      {
         var node = new Node(3, false, null);
         var manager = new NodeManager(0x100, node);
         Func<ushort, StorageObject, string, StateVariable> sv = (classId, parent, name) => new StateVariable(classId, 1, parent) { Name = name };
         Func<StateVariable, StateVariableUnitDataCacheKey> key = v => new StateVariableUnitDataCacheKey(v);

         // Under an ordinary parent the key ignores the parent's address and the variable's name;
         // the class id and the parent's class decide. So (5, class 9 at 1, "a") equals (5, class
         // 9 at 2, "b") but not (5, class 8, "a").
         Assert.That(key(sv(5, new StorageObject(9, 1, null), "a")), Is.EqualTo(key(sv(5, new StorageObject(9, 2, null), "b"))));
         Assert.That(key(sv(5, new StorageObject(9, 1, null), "a")), Is.Not.EqualTo(key(sv(5, new StorageObject(8, 1, null), "a"))));
         // Under a NodeManager parent the variable's name also counts, so Gain and Mute get
         // separate entries.
         Assert.That(key(sv(5, manager, "Gain")), Is.EqualTo(key(sv(5, manager, "Gain"))));
         Assert.That(key(sv(5, manager, "Gain")), Is.Not.EqualTo(key(sv(5, manager, "Mute"))));

         var wap = (ushort)ClassIDs.IP_Address_UNO_WAP;
         // Under an IP_Address_UNO_WAP parent the hash code is the class id alone, 5, and the key
         // still differs from one under a class 9 parent.
         Assert.That(key(sv(5, new StorageObject(wap, 1, null), "a")).GetHashCode(), Is.EqualTo(5));
         Assert.That(key(sv(5, new StorageObject(wap, 1, null), "a")), Is.Not.EqualTo(key(sv(5, new StorageObject(9, 1, null), "a"))));
      }
}
   /// <summary>
   /// Tests the link manager of a HiQnetLinkServicePackage. SetUp backs the package's object and
   /// state variable lookups with the _objects and _svs lists, so a test makes a thing findable by
   /// adding it there. Two tests use the real collection managers instead.
   /// </summary>
   [TestFixture]
   public class TeltanexLinkTests
   {
      /// <summary>
      /// A Node that hosts links: it returns the link virtual device the test assigns, accepts
      /// every thing type and counts PickNewMarker calls in Markers.
      /// </summary>
      private class LinkHost : Node, ICanHostHiQnetLinks
      {
         public LinkHost() : base(7, false, null, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey)) { }
         public HiQnetLinkVirtualDevice LinkVD;
         public int Markers;
         public IHiQnetLinkVirtualDevice GetLinkingVirtualDevice() { return LinkVD; }
         public bool CanAcceptLinkForHiQnetThingType(HiQnetThingType type) { return true; }
         public void PickNewMarker(string reason) { Markers++; }
      }

      /// <summary>
      /// An object that reports CanBeObjectLinked as true and gets a fresh ObjectKey, so object
      /// links can take it.
      /// </summary>
      private class LinkableObject : StorageObject
      {
         public LinkableObject(ushort classId, uint address, object parent)
            : base(classId, address, parent, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.ObjectKey)) { }
         public override bool CanBeObjectLinked { get { return true; } }
      }

      private static IVenueElementKey NewKey(VenueElementKeyType type)
      {
         return VenueElementKeyFactory.Instance.MakeNewKey(type);
      }

      private Utilities.HiQnetLinkEventService _events;
      private HiQnetLinkServicePackage _package;
      private LinkHost _host;
      private VirtualDevice _deviceVD;
      private List<IHiQnetObject> _objects;
      private List<IDeviceStateVariable> _svs;

      [SetUp]
      public void SetUp()
      {
         // The ServiceLocator instance is shared across tests, so the mock ISynchronizeInvoke is
         // added only when none is registered yet.
         if (Utilities.ServiceLocator.Instance.GetService<System.ComponentModel.ISynchronizeInvoke>() == null)
         {
            Utilities.ServiceLocator.Instance.AddService<System.ComponentModel.ISynchronizeInvoke>(new Mock<System.ComponentModel.ISynchronizeInvoke>().Object);
         }
         _objects = new List<IHiQnetObject>();
         _svs = new List<IDeviceStateVariable>();
         var objects = new Mock<IHiQnetObjectCollectionManager>();
         // Lookups search the lists by key and return null for a key that was never added.
         objects.Setup(o => o.FindObjectByKey(It.IsAny<IVenueElementKey>())).Returns<IVenueElementKey>(k => _objects.FirstOrDefault(x => x.Key.Equals(k)));
         var svs = new Mock<IHiQnetStateVariableCollectionManager>();
         svs.Setup(o => o.FindStateVariableByKey(It.IsAny<IVenueElementKey>())).Returns<IVenueElementKey>(k => _svs.FirstOrDefault(x => x.Key.Equals(k)));
         _events = new Utilities.HiQnetLinkEventService();
         _package = new HiQnetLinkServicePackage(svs.Object, objects.Object, _events, new Mock<IControlLinkManager>().Object,
            VenueElementKeyFactory.Instance, new Mock<IStateMachine>().Object, null);

         _host = new LinkHost();
         // The link virtual device gets a key and is added to _objects so the manager can find it
         // by that key.
         _host.LinkVD = new HiQnetLinkVirtualDevice(0, 3, _host, _package);
         _host.LinkVD.AssignNewKey(NewKey(VenueElementKeyType.ObjectKey));
         _objects.Add(_host.LinkVD);
         _deviceVD = new VirtualDevice(0, 1, new Node(8, false, null, NewKey(VenueElementKeyType.DeviceKey)));
      }

      private StateVariable Gain(uint objectAddress)
      {
         // Each gain sits on its own LinkableObject under _deviceVD, ranges from 0 to 100 and
         // starts at 0. Adding it to _svs makes it findable by key.
         var sv = new StateVariable(1, 2, new LinkableObject(5, objectAddress, _deviceVD), NewKey(VenueElementKeyType.StateVariableKey))
         {
            Min = 0, Max = 100, Value = 0
         };
         _svs.Add(sv);
         return sv;
      }

      [Test]
      public void LinkingTwoStateVariables_CopiesValuesUntilOneIsDetached()
      {
         var added = new List<IVenueElementKey>();
         var detached = new List<IVenueElementKey>();
         _events.LinkAdded += m => added.Add(m.LinkKey);
         _events.LinkHiQnetThingsDetached += m => detached.AddRange(m.AffectedHiQnetThingKeys);
         StateVariable a = Gain(1), b = Gain(2);
         var manager = _package.HQLinkManager;

         // Creating the link raises LinkAdded with the link's key and records each member as
         // attached, which FindLinkForAttachedHQThing reads back.
         var link = manager.CreateNewHiQnetLink("Gains", StateVariableLinkTypes.Exact, new IHiQnetThing[] { a, b }, _host.LinkVD, HiQnetThingType.STATE_VARIABLE);

         Assert.That(link.Name, Is.EqualTo("Gains"));
         Assert.That(manager.GetAllLinkObjects(), Is.EquivalentTo(new[] { link }));
         Assert.That(manager.FindLinkForAttachedHQThing(b.Key), Is.EqualTo(link.Key));
         Assert.That(added, Is.EqualTo(new[] { link.Key }));
         a.SetValue(null, 42);
         Assert.That(b.Value, Is.EqualTo(42));
         // A parameter already in a link is refused by every link.
         Assert.That(manager.FindCompatibleLinksForHQThings(new IHiQnetThing[] { b }), Is.Empty);

         // Detaching b raises LinkHiQnetThingsDetached with b's key alone. a stays in the link,
         // and b becomes a candidate for the same link again.
         manager.DetachHQThingFromLink(b.Key);

         Assert.That(manager.IsHQThingInALink(b.Key), Is.False);
         Assert.That(manager.IsHQThingInALink(a.Key), Is.True);
         Assert.That(detached, Is.EqualTo(new[] { b.Key }));
         a.SetValue(null, 7);
         Assert.That(b.Value, Is.EqualTo(42));
         Assert.That(manager.FindCompatibleLinksForHQThings(new IHiQnetThing[] { b }), Is.EquivalentTo(new[] { link }));
      }

      [Test]
      public void AnObjectLinkTakesOnlyObjectsOfOneClassThatAreInNoLink()
      {
         var manager = _package.HQLinkManager;
         var first = new LinkableObject(5, 1, _deviceVD);
         var sameClass = new LinkableObject(5, 2, _deviceVD);
         var otherClass = new LinkableObject(6, 3, _deviceVD);

         Assert.That(manager.CanCreateObjectLink(new IHiQnetObject[] { first, sameClass }), Is.True);
         Assert.That(manager.CanCreateObjectLink(new IHiQnetObject[] { first, otherClass }), Is.False);

         // Registering sameClass as attached to any link key is enough to rule it out of a new
         // object link.
         manager.RegisterAttachedHQThing(sameClass.Key, NewKey(VenueElementKeyType.HiQnetLink));
         Assert.That(manager.CanCreateObjectLink(new IHiQnetObject[] { first, sameClass }), Is.False);
      }

      [Test]
      public void ADevicesObjectsAndStateVariablesAreFoundByKeyAndLinkedUntilTheyAreRemoved()
      {
         // Uses the real singleton collection managers. The finally block destroys them so later
         // tests do not see their contents.
         HiQnetObjectCollectionManager.CreateInstance();
         HiQnetStateVariableCollectionManager.CreateInstance();
         try
         {
            var objects = HiQnetObjectCollectionManager.Instance;
            var svs = HiQnetStateVariableCollectionManager.Instance;
            var package = new HiQnetLinkServicePackage(svs, objects, _events, new Mock<IControlLinkManager>().Object,
               VenueElementKeyFactory.Instance, new Mock<IStateMachine>().Object, null);
            var host = new LinkHost();
            host.LinkVD = new HiQnetLinkVirtualDevice(0, 3, host, package);
            host.LinkVD.AssignNewKey(NewKey(VenueElementKeyType.ObjectKey));
            // Once each virtual device, object and variable is added to its owner, the assertions
            // below find it in the managers by key.
            host.VirtualDevices.Add(host.LinkVD);
            var deviceVD = new VirtualDevice(0, 1, host);
            host.VirtualDevices.Add(deviceVD);
            Func<uint, StateVariable> gain = address =>
            {
               var o = new LinkableObject(5, address, deviceVD);
               deviceVD.Objects.Add(o);
               var sv = new StateVariable(1, 2, o, NewKey(VenueElementKeyType.StateVariableKey)) { Min = 0, Max = 100, Value = 0 };
               o.StateVariables.Add(sv);
               return sv;
            };
            StateVariable a = gain(1), b = gain(2);

            Assert.That(objects.FindObjectByKey(b.Parent.Key), Is.SameAs(b.Parent));
            Assert.That(svs.FindStateVariableByKey(b.Key), Is.SameAs(b));

            var link = package.HQLinkManager.CreateNewHiQnetLink("Gains", StateVariableLinkTypes.Exact, new IHiQnetThing[] { a, b }, host.LinkVD, HiQnetThingType.STATE_VARIABLE);
            a.SetValue(null, 42);
            Assert.That(b.Value, Is.EqualTo(42));
            Assert.That(objects.FindObjectByKey(link.Key), Is.SameAs(link));

            // Taking a gain's object out of its device takes it and its variable out of the link.
            deviceVD.Objects.Remove(b.Parent);
            b.Parent.Dispose();
            Assert.That(objects.FindObjectByKey(b.Parent.Key), Is.Null);
            Assert.That(svs.FindStateVariableByKey(b.Key), Is.Null);
            Assert.That(package.HQLinkManager.IsHQThingInALink(b.Key), Is.False);

            // Disposing the host empties both managers, including the link object found earlier.
            host.Dispose();
            Assert.That(objects.ObjectCount(), Is.EqualTo(0));
            Assert.That(svs.StateVariableCount(), Is.EqualTo(0));
         }
         finally
         {
            HiQnetObjectCollectionManager.DestroyInstance();
            HiQnetStateVariableCollectionManager.DestroyInstance();
         }
      }

      [Test]
      public void ADeviceReadFromTheVenueFileIsFoundByItsSavedKeys()
      {
         // Keys survive the XML round trip. After ClearCollection empties the manager, reading the
         // node registers the new virtual device and object under the keys that were saved.
         HiQnetObjectCollectionManager.CreateInstance();
         try
         {
            var saved = new Node(4, false, null, NewKey(VenueElementKeyType.DeviceKey));
            var vd = new VirtualDevice(0, 1, saved, NewKey(VenueElementKeyType.ObjectKey));
            saved.VirtualDevices.Add(vd);
            vd.Objects.Add(new StorageObject(5, 2, vd, NewKey(VenueElementKeyType.ObjectKey)));
            var text = new StringWriter();
            using (var w = new System.Xml.XmlTextWriter(text)) saved.ToXml(w);
            var objects = HiQnetObjectCollectionManager.Instance;
            objects.ClearCollection();

            var read = new Node(4, false, null);
            using (var r = new System.Xml.XmlTextReader(new StringReader(text.ToString()))) read.FromXml(r);

            Assert.That(objects.FindObjectByKey(vd.Key), Is.SameAs(read.VirtualDevices[1]));
            Assert.That(objects.FindObjectByKey(vd.Objects[2].Key), Is.SameAs(read.VirtualDevices[1].Objects[2]));
         }
         finally
         {
            HiQnetObjectCollectionManager.DestroyInstance();
         }
      }
   }
}
