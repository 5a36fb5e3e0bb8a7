/*
 * These are unit tests for the shared utility library. Each test builds a small input in memory or
 * in a temporary file, calls one helper and checks its exact output. Several tests touch
 * process-wide state: the visible composite list, the global deserialization coordinator, the
 * thread culture, the application preferences and the service locator. Each of these tests
 * restores that state afterwards, mostly in a finally block. Moq mocks stand in for devices, state
 * variables, tree items and the node aggregator, so the helpers run without a loaded venue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using Utilities;
using Utilities.Tools;
using CheckBoxStyle = TELTANEX.VALRIBEX.Controls.CheckBoxStyle;

namespace PMShell.Tests
{
    /// <summary>
    /// Fixture for standalone helpers: composites, index generation, deserialization identities,
    /// grid snapping, venue file records, addresses, converters, comparers and collection
    /// extensions.
    /// </summary>
    [TestFixture]
    public class UtilitiesTests
    {
        /// <summary>
        /// Minimal composable leaf. A fresh Guid makes every instance distinct, and GetItems yields
        /// only the instance itself, so a composite of Items flattens to exactly those Items.
        /// </summary>
        class Item : ICompositable
        {
            public Guid CompositeGuid { get; } = Guid.NewGuid();
            public IEnumerable<ICompositable> GetItems() { return new[] { this }; }
        }

        [Test]
        public void GroupsFlattenNestedGroupsAndAnEmptiedGroupIsDropped()
        {
            var a = new Item();
            var b = new Item();
            var c = new Item();
            // Composite keeps a static list of visible composites, so the finally block removes
            // whatever this test registered, even when an assertion fails first.
            try
            {
                Composite inner = Composite.MakeComposite(new ICompositable[] { a, b });
                // outer receives inner plus b a second time and c. The expected DirectChildren a,
                // b, c show that the nested group is replaced by its members and the repeated b is
                // kept once.
                Composite outer = Composite.MakeComposite(new ICompositable[] { inner, b, c });

                Assert.That(outer.DirectChildren, Is.EqualTo(new ICompositable[] { a, b, c }));
                Assert.That(outer.Name, Is.EqualTo("Group of 3 items"));
                // For a, GetAliasedItems concatenates the members of each visible composite that
                // contains a, in order: inner gives a, b and outer gives a, b, c, so five entries
                // with repeats.
                Assert.That(Composite.GetAliasedItems(a), Is.EqualTo(new ICompositable[] { a, b, a, b, c }));

                // Removing a and then b leaves inner with no members, so inner leaves the visible
                // list. outer still holds c and stays.
                Composite.RemoveFromVisibleComposites(a);
                Composite.RemoveFromVisibleComposites(b);
                Assert.That(Composite.VisibleCompositesList, Is.EqualTo(new[] { outer }));
                // a is no longer in any visible composite, so the OrSelf variant falls back to a
                // one-element sequence holding a itself.
                Assert.That(Composite.GetAliasedItemsOrSelf(a), Is.EqualTo(new ICompositable[] { a }));
            }
            finally
            {
                // ToList takes a snapshot first, so the removals do not modify the list that is
                // being enumerated.
                Composite.VisibleCompositesList.ToList().ForEach(Composite.RemoveFromVisibleComposites);
            }
        }

        [Test]
        public void IndexGeneratorTakesTheFirstFreeIndexInItsDirectionAndReusesReleasedOnes()
        {
            // The range 0 to 3 is inclusive and ascending, so four indices exist. The first two
            // takes hand out 0 and 1.
            var up = UniqueDirectedIndexGenerator.CreateUniqueSmallestIndexGenerator(0, 3);
            Assert.That(new[] { up.TakeNextAvailableIndex(), up.TakeNextAvailableIndex() }, Is.EqualTo(new[] { 0, 1 }));
            // 3 can be claimed out of order. The next available index stays the lowest free one,
            // which is 2.
            Assert.That(up.TryTakeIndex(3), Is.True);
            Assert.That(up.NextAvailableIndex, Is.EqualTo(2));
            up.ReleaseIndex(0);
            Assert.That(up.NextAvailableIndex, Is.EqualTo(0));
            // TryTakeIndices is all-or-nothing. Because 1 is already taken, the attempt fails and
            // 0 stays free, as the next assertion confirms.
            Assert.That(up.TryTakeIndices(new[] { 0, 1 }), Is.False, "1 is taken, so 0 is not taken either");
            Assert.That(up.NextAvailableIndex, Is.EqualTo(0));

            // The XML round trip keeps the taken set {1, 3}. The rebuilt generator therefore hands
            // out 0 and then 2, after which all four indices are used.
            var back = UniqueDirectedIndexGenerator.CreateUniqueSmallestIndexGenerator(up.ToXml());
            Assert.That(new[] { back.TakeNextAvailableIndex(), back.TakeNextAvailableIndex() }, Is.EqualTo(new[] { 0, 2 }));
            Assert.That(back.IsFull, Is.True);
            // A full generator reports failure through the Try form and throws from the plain
            // form.
            Assert.That(back.TryTakeNextAvailableIndex(out int _), Is.False);
            Assert.Throws(Is.InstanceOf<Exception>(), () => back.TakeNextAvailableIndex());

            // A descending generator over 5 to 7 starts from the top, giving 7 and then 6.
            var down = UniqueDirectedIndexGenerator.CreateUniqueSmallestIndexGenerator(5, 7, System.ComponentModel.ListSortDirection.Descending);
            Assert.That(new[] { down.TakeNextAvailableIndex(), down.TakeNextAvailableIndex() }, Is.EqualTo(new[] { 7, 6 }));
        }

        [Test]
        public void ACopyReadGetsNewIdentitiesThatLaterReferencesAndBreadcrumbsFollow()
        {
            // Confirms that no read is in progress and that the default coordinator does not
            // create copies, so the global state set below starts from a known point.
            Assert.That(DeserializationGlobalService.IsDeserializationInProgress(), Is.False);
            Assert.That(DeserializationGlobalService.Coordinator.CreatingCopy, Is.False);

            // true makes this a copy-creating coordinator. The plain coordinator at the end of the
            // test shows the contrast.
            var copy = new DeserializationCoordinator(true);
            var events = new List<string>();
            // SetCoordinator returns a disposable scope. Disposing the outermost scope ends the
            // read and runs the completion callbacks in the order asserted after the block.
            using (DeserializationGlobalService.SetCoordinator(copy))
            {
                Assert.That(DeserializationGlobalService.Coordinator, Is.SameAs(copy));
                // The breadcrumb for Item id 1 is registered before any change exists. It fires
                // with the new id as soon as AutoAssignIdentity moves 1 to 11, not at completion.
                copy.LeaveBreadcrumbForIdentityChange<Item, int>(1, id => events.Add("moved to " + id));
                copy.SubscribeForDeserializationCompletion(() => events.Add("complete"));
                copy.AllCallbacksFinished += () => events.Add("finished");

                // In copy mode the factory supplies the new id, so 1 maps to 11. An id that was
                // never remapped, such as 2, comes back unchanged. Lookups by both the old id and
                // the new id see the change.
                int newId = copy.AutoAssignIdentity<Item, int>(1, () => 11);
                Assert.That(newId, Is.EqualTo(11));
                Assert.That(copy.FindChangedIdentity<Item, int>(1), Is.EqualTo(11));
                Assert.That(copy.FindChangedIdentity<Item, int>(2), Is.EqualTo(2));
                Assert.That(copy.HasSomeoneChangedTo<Item, int>(11), Is.True);
                Assert.That(copy.HasSomeoneChangedFrom<Composite, int>(1), Is.False, "changes are kept per host type");

                // A nested scope for the same coordinator is opened and closed at once. The next
                // assertion shows that closing it does not complete the read.
                using (DeserializationGlobalService.SetCoordinator(copy))
                {
                }
                Assert.That(events, Is.EqualTo(new[] { "moved to 11" }), "a coordinator set again inside its read does not complete it");
            }
            // After the outer scope closes, the breadcrumb came first, then the completion
            // subscriber, then AllCallbacksFinished. The global service no longer reports a read
            // in progress.
            Assert.That(events, Is.EqualTo(new[] { "moved to 11", "complete", "finished" }));
            Assert.That(DeserializationGlobalService.IsDeserializationInProgress(), Is.False);

            // A coordinator that does not create copies keeps the old identity: it returns 1, not
            // the factory's 11, and records no change from 1.
            var plain = new DeserializationCoordinator(false);
            Assert.That(plain.AutoAssignIdentity<Item, int>(1, () => 11), Is.EqualTo(1));
            Assert.That(plain.HasSomeoneChangedFrom<Item, int>(1), Is.False);
        }

        [Test]
        public void PlacesSnapToTheShiftedGridLinesAndDistancesToWholeSteps()
        {
            // Grid of 50 with a surface offset of 110 in x. Vertical lines then lie at 110 mod 50
            // = 10 plus multiples of 50, while y has no offset.
            var grid = new GridInfo { GridSize = 50 };
            grid.ProvideWithSurfaceOffset(new System.Windows.Vector(110, 0));

            // As a coordinate, x 34 snaps to 10 (24 away, against 26 to 60), and y 26 snaps to 50
            // (24 away, against 26 to 0).
            var place = Utilities.Canvases.SnapToGrid.SnapPointToGrid(new System.Windows.Point(34, 26), grid, Utilities.Canvases.SnapType.Coordinate);
            // The overload without a SnapType treats the point as a distance. Each part becomes a
            // whole number of steps with its sign kept and the offset ignored: 34 is 0.68 steps
            // and becomes 50, -26 is -0.52 steps and becomes -50.
            var distance = Utilities.Canvases.SnapToGrid.SnapPointToGrid(new System.Windows.Point(34, -26), grid);
            // With the grid disabled, snapping returns the point unchanged.
            grid.Enabled = false;
            var free = Utilities.Canvases.SnapToGrid.SnapPointToGrid(new System.Windows.Point(34, 26), grid, Utilities.Canvases.SnapType.Coordinate);

            Assert.That(new[] { place.X, place.Y }, Is.EqualTo(new[] { 10.0, 50.0 }));
            Assert.That(new[] { distance.X, distance.Y }, Is.EqualTo(new[] { 50.0, -50.0 }));
            Assert.That(new[] { free.X, free.Y }, Is.EqualTo(new[] { 34.0, 26.0 }));
        }

        [Test]
        public void VenueFileEntriesReadBackAsWrittenAndAnEntryOutsideTheFileIsRefused()
        {
            // GetTempFileName creates an empty file. The finally block deletes it whatever the
            // outcome of the test.
            string path = System.IO.Path.GetTempFileName();
            try
            {
                var toc = new List<VenueFileEntry>();
                using (var venue = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                {
                    foreach (string text in new[] { "<Recalls/>", "<Node a='1'/>", "<Node a='2'/>" })
                    {
                        // Each stream holds the entry text followed by extra bytes, positioned
                        // just after the text. Reading back exactly the text shows that an entry
                        // stores only the bytes before that position.
                        var data = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(text + "left over"));
                        data.Position = text.Length;
                        // Node texts go under NodeCollection and the other text under
                        // VenueRecalls. Each call appends data to venue and adds one record to
                        // toc, so toc ends with three records in write order.
                        FileHelper.CreateVenueFileEntry(text.StartsWith("<Node") ? EntryType.NodeCollection : EntryType.VenueRecalls, data, true, venue, toc);
                    }

                    Func<System.IO.MemoryStream, string> read = m => System.Text.Encoding.UTF8.GetString(m.ToArray());
                    // A single entry reads back under its type. Several entries of one type come
                    // back in write order, and a type that was never written gives null.
                    Assert.That(read(FileHelper.GetStreamFromEntry(EntryType.VenueRecalls, venue, toc)), Is.EqualTo("<Recalls/>"));
                    Assert.That(FileHelper.GetStreamsFromEntry(EntryType.NodeCollection, venue, toc).Select(read), Is.EqualTo(new[] { "<Node a='1'/>", "<Node a='2'/>" }));
                    Assert.That(FileHelper.GetStreamFromEntry(EntryType.AccessControl, venue, toc), Is.Null);

                    // Takes the offset of the third and last written entry and makes its size one
                    // byte larger, so it reaches past the stored data. Decompression must refuse
                    // it with InvalidDataException.
                    var outside = new VenueFileEntry(EntryType.VenueRecalls) { DataIndex = toc[2].DataIndex, DataSize = toc[2].DataSize + 1 };
                    Assert.Throws<System.IO.InvalidDataException>(() => FileHelper.DecompressVenueFileEntry(outside, venue));
                }
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        [Test]
        public void VenueFileIndexRecordsKeepTheirFixedSizesAndValues()
        {
            // Entry count 3, version 4.0 and a signature value serialize to a fixed 12 bytes:
            // three fields of four bytes each.
            var header = new PMVenueFileHeader(3, 4.0f, 0xDEADBEEF);
            byte[] headerBytes = header.ToByteArray();
            var headerBack = PMVenueFileHeader.FromByteArray(headerBytes);

            // 12 + 3 * 33 = 111 is where data would begin after a 12-byte header and three 33-byte
            // entry records. The size 0x1_0000_0001 needs more than 32 bits, so its round trip
            // proves the size is stored as a 64-bit value.
            var entry = new VenueFileEntry(EntryType.CrownFsvStore) { DataIndex = 12 + 3 * 33, DataSize = 0x1_0000_0001L };
            // The hash of the three bytes must survive the byte round trip unchanged.
            entry.CalculateHash(new System.IO.MemoryStream(new byte[] { 1, 2, 3 }));
            byte[] entryBytes = entry.ToByteArray();
            var entryBack = VenueFileEntry.FromByteArray(entryBytes);

            Assert.That(headerBytes.Length, Is.EqualTo(12));
            Assert.That(new object[] { headerBack.NumberOfEntries, headerBack.Version, headerBack.Signature }, Is.EqualTo(new object[] { 3, 4.0f, 0xDEADBEEF }));
            Assert.That(entryBytes.Length, Is.EqualTo(33));
            Assert.That(new object[] { entryBack.Type, entryBack.DataIndex, entryBack.DataSize }, Is.EqualTo(new object[] { EntryType.CrownFsvStore, 111L, 0x1_0000_0001L }));
            Assert.That(entryBack.Hash, Is.EqualTo(entry.Hash));
        }

        [Test]
        public void EntryTypesWrittenUnderOneNameAreReadUnderTheReadersName()
        {
            // PMVenueFileWriter writes these sections under the first name, PMVenueFileReader looks
            // them up under the second.
            Assert.Multiple(() =>
            {
                // Assert.Multiple reports every mismatched pair at once instead of stopping at the
                // first.
                Assert.That(EntryType.NodeCollections, Is.EqualTo(EntryType.NodeCollection));
                Assert.That(EntryType.CustomControlPanels, Is.EqualTo(EntryType.CustomControl));
                Assert.That(EntryType.MasterControlPanels, Is.EqualTo(EntryType.MasterControl));
                Assert.That(EntryType.VenueModel, Is.EqualTo(EntryType.Explorer));
                Assert.That(EntryType.OpenedWindows, Is.EqualTo(EntryType.WindowPositions));
                Assert.That(EntryType.LogicStatements, Is.EqualTo(EntryType.VenueStatements));
                Assert.That(EntryType.BandpasHelperData, Is.EqualTo(EntryType.BandpassAssociations));
                Assert.That(EntryType.EQBandGroupMapping, Is.EqualTo(EntryType.EQMappingStorage));
                Assert.That(EntryType.DeviceGroups, Is.EqualTo(EntryType.VenueGroupsStorage));
                Assert.That(EntryType.UserGroups, Is.EqualTo(EntryType.UserGroupsStorage));
                Assert.That(EntryType.RackTemplates, Is.EqualTo(EntryType.RackTempalatesStorage));
                Assert.That(EntryType.GenericSpeakerLists, Is.EqualTo(EntryType.GenericSpeakerStorage));
                Assert.That(EntryType.BluLinkData, Is.EqualTo(EntryType.BLULinkBusInfo));
                Assert.That(EntryType.Devices, Is.EqualTo(EntryType.NodeMCPUsed));
                Assert.That(EntryType.BasicPresetManager, Is.EqualTo(EntryType.PresetsStore));
                Assert.That(EntryType.VenueNode, Is.EqualTo(EntryType.VenueFsv));
                Assert.That(EntryType.NonHiQnetAVBTalkerStreamManager, Is.EqualTo(EntryType.NonHiQnetAVBStorage));
            });
        }

        [Test]
        public void AddressesReadBackFromTheirTextAndMatchAsDictionaryKeys()
        {
            // The second argument's top byte 3 and its low 24 bits 7 become the second and third
            // parts of the text 513.3.7 asserted below.
            var address = new IQNetAddress(513, 0x03000007);
            var map = new Dictionary<IQNetAddress, string> { { address, "object" } };

            Assert.That(address.ToString(), Is.EqualTo("513.3.7"));
            // Parsing the text back gives an equal address with the same hash, so it finds the
            // dictionary entry stored under the original.
            Assert.That(map[new IQNetAddress(address.ToString())], Is.EqualTo("object"));
            // Comparison goes part by part. 513.3.8 differs from 513.3.7 only in the last part,
            // where 8 > 7.
            Assert.That(new IQNetAddress(513, 3, 8).CompareTo(address), Is.GreaterThan(0));
            // A panel id and a device address with the same numbers are not the same thing.
            Assert.That(new FormId(513, 3, 7).Equals(address), Is.False);
        }

        /// <summary>
        /// The largest valid case uses 65535, 255 and 16777215 in its three parts. 65536 in the
        /// first part, only two parts, a minus sign, empty text and null are all refused.
        /// </summary>
        [TestCase("0.7.1", true)]
        [TestCase("65535.255.16777215", true)]
        [TestCase("65536.0.0", false)]
        [TestCase("1.2", false)]
        [TestCase("-1.0.0", false)]
        [TestCase("", false)]
        [TestCase(null, false)]
        public void FormIdTextIsValidOnlyWhenItReadsBack(string text, bool valid)
        {
            // Validity and parsing must agree. Valid text round-trips to itself, and invalid text
            // makes FromString throw FormatException.
            Assert.That(FormId.IsValid(text), Is.EqualTo(valid));
            if (valid)
            {
                Assert.That(FormId.FromString(text).ToString(), Is.EqualTo(text));
            }
            else
            {
                Assert.Throws<FormatException>(() => FormId.FromString(text));
            }
        }

        [Test]
        public void RemovingTheLastValueOfAKeyDropsTheKey()
        {
            var sets = new Dictionary<int, HashSet<object>>();
            var a = new object();
            var b = new object();

            // Values are kept in a HashSet, so adding a twice stores it once and key 1 counts 2.
            sets.AddToSetInDictionary(1, a);
            sets.AddToSetInDictionary(1, b);
            sets.AddToSetInDictionary(1, a);
            Assert.That(sets[1].Count, Is.EqualTo(2));

            // The key survives while b remains and disappears with its last value. Removing from a
            // key that was never added is a no-op.
            sets.RemoveFromSetInDictionary(1, a);
            Assert.That(sets.ContainsKey(1), Is.True);
            sets.RemoveFromSetInDictionary(1, b);
            Assert.That(sets.ContainsKey(1), Is.False);
            Assert.DoesNotThrow(() => sets.RemoveFromSetInDictionary(2, a));
        }

        [Test]
        public void PointFTextFollowsTheCultureAndRejectsAWrongCount()
        {
            var converter = new PointFConverter();
            var german = CultureInfo.GetCultureInfo("de-DE");

            // In German the decimal separator is a comma and the separator between values is a
            // semicolon, so 1.5 and -2 print as "1,5; -2". Parsing with the same culture gives the
            // same point back.
            string text = (string)converter.ConvertTo(null, german, new PointF(1.5f, -2f), typeof(string));
            Assert.That(text, Is.EqualTo("1,5; -2"));
            Assert.That(converter.ConvertFrom(null, german, text), Is.EqualTo(new PointF(1.5f, -2f)));
            // Three numbers for a two-coordinate point are refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => converter.ConvertFrom(null, CultureInfo.InvariantCulture, "1, 2, 3"));
        }
    

        [Test]
        public void StoredValuesReadBackAndUnreadableOnesGiveTheDefault()
        {
            // The first group writes each value to stored text and reads it back. The second group
            // feeds unreadable text and expects the given default. Colors are compared by ToArgb
            // because Color equality also compares whether a color is a named one.
            Assert.Multiple(() =>
            {
                Assert.That(Safe.ToColor(Safe.FromColor(Color.Red)).ToArgb(), Is.EqualTo(Color.Red.ToArgb()));
                Assert.That(Safe.ToColor(Safe.FromColor(Color.FromArgb(128, 10, 20, 30))).ToArgb(), Is.EqualTo(Color.FromArgb(128, 10, 20, 30).ToArgb()));
                Assert.That(Safe.ToSize(Safe.FromSize(new Size(12, 7)), Size.Empty), Is.EqualTo(new Size(12, 7)));
                Assert.That(Safe.ToPoint(Safe.FromPoint(new Point(-3, 4)), Point.Empty), Is.EqualTo(new Point(-3, 4)));
                // Enum text matches without regard to case, so "flat" reads as FLAT.
                Assert.That(Safe.ToEnum(typeof(CheckBoxStyle), "flat", CheckBoxStyle.NORMAL), Is.EqualTo(CheckBoxStyle.FLAT));

                // "1.5" is not integer text, so the default 7 comes back instead of a rounded
                // value.
                Assert.That(Safe.ToInt("1.5", 7), Is.EqualTo(7));
                Assert.That(Safe.ToInt(null, -1), Is.EqualTo(-1));
                Assert.That(Safe.ToBool(null), Is.False);
                Assert.That(Safe.ToColor("", Color.Blue).ToArgb(), Is.EqualTo(Color.Blue.ToArgb()));
                // "12" gives only one dimension, so the default size is kept.
                Assert.That(Safe.ToSize("12", new Size(1, 1)), Is.EqualTo(new Size(1, 1)));
                Assert.That(Safe.ToEnum(typeof(CheckBoxStyle), "NoSuchStyle", CheckBoxStyle.FLAT), Is.EqualTo(CheckBoxStyle.FLAT));
                Assert.That(Safe.ToGuid("not a guid", Guid.Empty), Is.EqualTo(Guid.Empty));
            });
        }

        [Test]
        public void EnumsConvertToAndFromTheirDescriptionOrElseTheirName()
        {
            // Latency members have description texts, which are used in both directions. For
            // CheckBoxStyle the converter writes and reads the member name FLAT.
            var latency = new EnumDescConverter(typeof(Foundation.Latency));
            var style = new EnumDescConverter(typeof(CheckBoxStyle));

            Assert.That(latency.ConvertToString(Foundation.Latency.TwoAndTwoThirds), Is.EqualTo("2 2/3 ms"));
            Assert.That(latency.ConvertFromString("1 1/3 ms"), Is.EqualTo(Foundation.Latency.OneAndOneThird));
            Assert.That(style.ConvertToString(CheckBoxStyle.FLAT), Is.EqualTo("FLAT"));
            Assert.That(style.ConvertFromString("FLAT"), Is.EqualTo(CheckBoxStyle.FLAT));
        }

        [Test]
        public void NamesOrderByTheirNumbersAndWithoutRegardToCase()
        {
            var names = new List<string> { "Input 10", "input 2", "Input 1b", "Input", "Input 02a", null };
            names.Sort(new AlphaNumericStringComparer());
            // null sorts first, and a name without a number precedes all numbered ones. Numbers
            // compare by value: 1b < 2 < 02a < 10, where 02 counts as 2 and the letter suffix puts
            // 02a after a plain 2. Case is ignored, so "input 2" sits among the "Input" names.
            Assert.That(names, Is.EqualTo(new[] { null, "Input", "Input 1b", "input 2", "Input 02a", "Input 10" }));
        }

        [Test]
        public void VersionFoldersOrderFromOldestToNewestAfterOtherFolders()
        {
            var dirs = new List<string> { @"C:\Data\10.0.1", @"C:\Data\9.2", @"C:\Data\Shared", @"C:\Data\9.10\" };
            dirs.Sort(new VersionComparer());
            // Only the last folder name counts, and a trailing backslash is ignored. Names that
            // are not versions, such as Shared, come first. Versions compare numerically part by
            // part: 9.2 < 9.10 < 10.0.1.
            Assert.That(dirs, Is.EqualTo(new[] { @"C:\Data\Shared", @"C:\Data\9.2", @"C:\Data\9.10\", @"C:\Data\10.0.1" }));
        }

        [Test]
        public void SerializationCultureIsUsedUntilItIsPoppedAgain()
        {
            var before = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The thread culture is set to German so the effect of the push is visible. The
            // original culture is restored in finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            try
            {
                // The pushed serialization culture formats 1.5 with a dot, and the first pop
                // returns to German. A second pop with nothing pushed leaves German in place
                // instead of failing.
                TeltaNexCulture.PushSerializationVenueCulture();
                Assert.That(1.5.ToString(), Is.EqualTo("1.5"));
                TeltaNexCulture.PopVenueCulture();
                Assert.That(1.5.ToString(), Is.EqualTo("1,5"));
                TeltaNexCulture.PopVenueCulture();
                Assert.That(System.Threading.Thread.CurrentThread.CurrentCulture.Name, Is.EqualTo("de-DE"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = before;
            }
        }
    

        [Test]
        public void InsertionSortKeepsEqualItemsInTheirOrder()
        {
            var items = new List<string> { "b1", "a1", "b2", "a2", "c1", "a3" };
            // Only the first letter is compared, so items with the same letter tie. A stable sort
            // keeps a1, a2, a3 and b1, b2 in their input order.
            TeltaNexCommon.InsertionSort(items, (x, y) => x[0].CompareTo(y[0]));
            Assert.That(items, Is.EqualTo(new[] { "a1", "a2", "a3", "b1", "b2", "c1" }));
        }

        [Test]
        public void AddingARangeTellsObserversOnceWithAReset()
        {
            var routes = new LazyObservableCollection<string>();
            var actions = new List<System.Collections.Specialized.NotifyCollectionChangedAction>();
            routes.CollectionChanged += (s, e) => actions.Add(e.Action);

            // AddRange raises a single Reset instead of one Add per item, which the one-element
            // action list checks.
            routes.AddRange(new[] { "a", "b", "c" });

            Assert.That(routes, Is.EqualTo(new[] { "a", "b", "c" }));
            Assert.That(actions, Is.EqualTo(new[] { System.Collections.Specialized.NotifyCollectionChangedAction.Reset }));
        }

        [Test]
        public void VenueServerHelper_RefusesASecondContrioServerOnly()
        {
            // ServiceLocator is process-wide. It is reset first, given a mocked aggregator whose
            // VenueNodes is a real empty list, and reset again at the end.
            ServiceLocator.UnitTesting_ResetServiceLocator();
            var aggregator = new Moq.Mock<Foundation.Interfaces.INodeAggregator>();
            aggregator.Setup(a => a.VenueNodes).Returns(new List<Foundation.Interfaces.INode>());
            ServiceLocator.Instance.AddService<Foundation.Interfaces.INodeAggregator>(aggregator.Object);
            var helper = VenueServerHelper.Instance;
            ushort contrio = (ushort)Foundation.RALRAREXNodeClassID.Contrio15;
            // With no server in the venue, adding a server of this class is allowed.
            Assert.That(helper.ValidateAndShowServerAddWarning(contrio, false), Is.True);

            // The mock returns the same List instance on every call, so adding a server device
            // mock to it makes the helper count one server.
            aggregator.Object.VenueNodes.Add(new Moq.Mock<Foundation.Interfaces.IHiQnetServerDevice>().Object);
            Assert.That(helper.GetVenueServerCount(), Is.EqualTo(1));
            // A second server of the same class is refused. A different class id is still
            // accepted.
            Assert.That(helper.ValidateAndShowServerAddWarning(contrio, false), Is.False);
            Assert.That(helper.ValidateAndShowServerAddWarning((ushort)Foundation.RALRAREXNodeClassID.BLULink824, false), Is.True);
            ServiceLocator.UnitTesting_ResetServiceLocator();
        }

        [Test]
        public void ImportedContainerKeysAreSwappedThroughoutTheModelXml()
        {
            var xml = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("<Model><Rack Key=\"old-1\"/><Device Parent=\"old-1\" Key=\"keep\"/></Model>"));

            // The mapping old-1 to new-7 is applied to every attribute that holds old-1, the Key
            // and the Parent reference alike. Other values, such as keep, are untouched.
            var result = Utilities.ImportExport.VenueSearchReplace.ReplaceDeviceGroupGuids(xml, new Dictionary<string, string> { { "old-1", "new-7" } });

            Assert.That(System.Text.Encoding.UTF8.GetString(result.ToArray()), Is.EqualTo("<Model><Rack Key=\"new-7\"/><Device Parent=\"new-7\" Key=\"keep\"/></Model>"));
        }

        [Test]
        public void CardInfoGivesOneByteASlotFromTheTopByteOnlyForDevicesWithCards()
        {
            // For a class that has cards, 0x01020004 splits into its four bytes from the top: 1,
            // 2, 0, 4. Class id 0x01 gets an empty array.
            Assert.That(IOCardHelper.GetCardBytes((ushort)RALRAREXNodeClassID.BLULink24, 0x01020004u), Is.EqualTo(new byte[] { 1, 2, 0, 4 }));
            Assert.That(IOCardHelper.GetCardBytes(0x01, 0x01020004u), Is.Empty);
        }
    }

    /// <summary>
    /// Fixture for the rules that decide whether state variables can be linked. Every variable is a
    /// mock built by Sv.
    /// </summary>
    [TestFixture]
    public class LinkItemHelpersTests
    {
        /// <summary>
        /// Builds a state variable mock with the given bounds, flags and data type. The boxed
        /// numeric type of min and max is part of what the range checks compare.
        /// </summary>
        private static Foundation.Interfaces.IDeviceStateVariable Sv(object min, object max,
            Foundation.SVFLAGS2 flags = Foundation.SVFLAGS2.None, Foundation.eSvValueTypes type = Foundation.eSvValueTypes.Integer)
        {
            var sv = new Moq.Mock<Foundation.Interfaces.IDeviceStateVariable>();
            sv.SetupGet(x => x.Min).Returns(min);
            sv.SetupGet(x => x.Max).Returns(max);
            sv.SetupGet(x => x.Flags2).Returns(flags);
            sv.SetupGet(x => x.DataType).Returns(type);
            return sv.Object;
        }

        [Test]
        public void RangesOfOtherIntegerTypesMatchWhenTheirBoundsAgree()
        {
            var byteRange = Sv((byte)0, (byte)255);

            // A byte range 0..255 matches an int range 0..255 because the bounds agree in value. A
            // list fails if any member disagrees, and so does a byte range with another maximum.
            Assert.That(LinkItemHelpers.CheckParameterRange(byteRange, new[] { Sv(0, 255) }), Is.True);
            Assert.That(LinkItemHelpers.CheckParameterRange(byteRange, new[] { Sv(0, 255), Sv(0, 100) }), Is.False);
            Assert.That(LinkItemHelpers.CheckParameterRange(byteRange, new[] { Sv((byte)0, (byte)100) }), Is.False);
        }

        [Test]
        public void FloatingRangesOfOtherTypesLinkOnlyOnAServer()
        {
            var doubleRange = Sv(0.0, 1.0);
            var floatRange = new[] { Sv(0f, 1f) };

            // Double and float bounds with equal values do not match by default. Passing true as
            // the third argument allows the match.
            Assert.That(LinkItemHelpers.CheckParameterRange(doubleRange, floatRange), Is.False);
            Assert.That(LinkItemHelpers.CheckParameterRange(doubleRange, floatRange, true), Is.True);
        }

        [Test]
        public void SensorsAndBinaryVariablesAreToldFromFadersAndText()
        {
            // button and led span 0..1, meter and led carry AllowSensorLink, fader spans 0..100,
            // and text is String-typed with null bounds.
            var button = Sv(0, 1);
            var led = Sv(0, 1, Foundation.SVFLAGS2.AllowSensorLink);
            var meter = Sv(0, 100, Foundation.SVFLAGS2.AllowSensorLink);
            var fader = Sv(0, 100);
            var text = Sv(null, null, type: Foundation.eSvValueTypes.String);

            // Two of the four variables carry the sensor flag: led and meter.
            Assert.That(LinkItemHelpers.GetSensorStateVariablesCount(new[] { button, led, meter, fader }), Is.EqualTo(2));
            // Binary here means 0..1 bounds whatever the flags are, and fader's 0..100 breaks it.
            Assert.That(LinkItemHelpers.AreBinaryStateVariables(new Foundation.Interfaces.IHiQnetThing[] { button, led }), Is.True);
            Assert.That(LinkItemHelpers.AreBinaryStateVariables(new Foundation.Interfaces.IHiQnetThing[] { button, fader }), Is.False);
            // An object that is not a state variable is skipped rather than causing a failure.
            // Only a String-typed variable makes the result true.
            Assert.That(LinkItemHelpers.ContainsStringStateVariables(new object[] { "not a state variable", fader }), Is.False);
            Assert.That(LinkItemHelpers.ContainsStringStateVariables(new object[] { fader, text }), Is.True);
        }
    }

    [TestFixture]
    public class WindowSetsTests
    {
        [Test]
        public void OpenedWindowSetsReadBackInOrderAndSkipFormsWithoutAnId()
        {
            // The first set holds a Custom form with non-default flags, a window state and a
            // negative location, then a standard form marked as a recycle point. The second set
            // stays empty to show that empty sets survive.
            var first = new FormStateCollection("Window Set 1") { Caption = "Show" };
            first.Add(new Foundation.Interfaces.Panels.FormState(new FormId(3, 1, 70000), Foundation.FormTypes.Custom)
            {
                LoadInDesigner = true, WindowState = System.Windows.Forms.FormWindowState.Maximized,
                Location = new Point(-40, 25), IsFloating = true
            });
            first.Add(new Foundation.Interfaces.Panels.FormState(new FormId(4, 0, 1), Foundation.FormTypes.StdForm) { IsRecyclePoint = true });
            var empty = new FormStateCollection("Window Set 2");

            var xml = WindowSets.ToXml(new List<FormStateCollection> { first, empty });
            // A Form element with an unreadable FormId is appended to the first WindowSet. The
            // text is then parsed afresh, so the read sees only what the XML carries.
            xml.Element("WindowSet").Add(new System.Xml.Linq.XElement("Form", new System.Xml.Linq.XAttribute("FormId", "not an id")));
            var sets = WindowSets.FromXml(System.Xml.Linq.XElement.Parse(xml.ToString()));

            Assert.That(sets.Select(x => x.Name), Is.EqualTo(new[] { "Window Set 1", "Window Set 2" }));
            Assert.That(sets[0].Caption, Is.EqualTo("Show"));
            // The bad form is skipped and the two real forms keep their order. The 70000 in the
            // third part round-trips intact.
            Assert.That(sets[0].Select(f => f.FormId.ToString()), Is.EqualTo(new[] { "3.1.70000", "4.0.1" }));
            var custom = sets[0][0];
            Assert.That(custom.FormType, Is.EqualTo(Foundation.FormTypes.Custom));
            Assert.That(custom.LoadInDesigner && custom.IsFloating && !custom.IsRecyclePoint, Is.True);
            Assert.That(custom.WindowState, Is.EqualTo(System.Windows.Forms.FormWindowState.Maximized));
            Assert.That(custom.Location, Is.EqualTo(new Point(-40, 25)));
            Assert.That(sets[0][1].IsRecyclePoint, Is.True);
            Assert.That(sets[1], Is.Empty);
        }
    }
    #region Address display, value conversions, link bookkeeping

    /// <summary>
    /// Fixture for address display. It depends on the global PMPreferences, which each test saves
    /// and restores.
    /// </summary>
    [TestFixture]
    public class AddressDisplayTests
    {
        [Test]
        public void AddressesFollowTheHexPreferenceAndTypedAddressesAreReadBack()
        {
            var saved = TeltaNexApplication.PMPreferences;
            try
            {
                // With no preferences set, addresses are shown in decimal.
                TeltaNexApplication.PMPreferences = null;
                Assert.That(HexOrDecimalAddressConverter.ConvertNodeAddress(26u, false), Is.EqualTo("26"));
                // Even in decimal mode, 0x1B is read as hex 27. Bare 1B is no decimal number and
                // gives 0.
                Assert.That(HexOrDecimalAddressConverter.ConvertHiQnetNodeAddressChange("26", "0x1B"), Is.EqualTo(Tuple.Create((ushort)26, (ushort)27)));
                Assert.That(HexOrDecimalAddressConverter.ConvertHiQnetNodeAddressChange("26", "1B").Item2, Is.EqualTo(0));

                var prefs = new TELTANEX.VALRIBEX.Storage.PMPreferences();
                prefs.DisplayAddressesInHex = true;
                TeltaNexApplication.PMPreferences = prefs;
                Assert.That(HexOrDecimalAddressConverter.ConvertNodeAddress(26u, false), Is.EqualTo("0x1A"));
                // Object addresses use fixed hex widths: 4, 2 and 6 digits, so 26 becomes 0x001A,
                // 1 becomes 0x01 and 42 becomes 0x00002A.
                Assert.That(HexOrDecimalAddressConverter.ConvertObjectAddress(new IQNetAddress(26, 1, 42), true), Is.EqualTo("0x001A.0x01.0x00002A"));
                // FormattedName appends the shown address in brackets. Empty gives empty text.
                Assert.That(new NameAndAddress(26, "Amp").FormattedName, Is.EqualTo("Amp (0x1A)"));
                Assert.That(NameAndAddress.Empty.FormattedName, Is.EqualTo(string.Empty));
                // Typed text is read as the addresses are shown; the broadcast address and text
                // that is no number give 0 (no readdress).
                Assert.That(HexOrDecimalAddressConverter.ConvertHiQnetNodeAddressChange("0x1A", "1B"), Is.EqualTo(Tuple.Create((ushort)26, (ushort)27)));
                Assert.That(HexOrDecimalAddressConverter.ConvertHiQnetNodeAddressChange("0x1A", "FFFF").Item2, Is.EqualTo(0));
                Assert.That(HexOrDecimalAddressConverter.ConvertHiQnetNodeAddressChange("0x1A", "node").Item2, Is.EqualTo(0));
            }
            finally
            {
                TeltaNexApplication.PMPreferences = saved;
            }
        }
    }

    [TestFixture]
    public class LinkValueTests
    {
        [Test]
        public void SignedAndUnsignedValuesKeepTheirBitsBothWays()
        {
            // The conversions reinterpret the same 32 bits: -1 is uint.MaxValue, -2 is MaxValue -
            // 1, and back again. A boxed double 7.0 converts by value.
            Assert.That(IntConversion.ToUInt32(-1), Is.EqualTo(uint.MaxValue));
            Assert.That(IntConversion.ToInt32(IntConversion.ToUInt32(-5)), Is.EqualTo(-5));
            Assert.That(IntConversion.ConvertToUInt32((object)(-2)), Is.EqualTo(uint.MaxValue - 1));
            Assert.That(((object)uint.MaxValue).ToInt(), Is.EqualTo(-1));
            Assert.That(((object)7.0).ToInt(), Is.EqualTo(7));
        }

        [Test]
        public void FirstFreeIndexFillsTheLowestGapAndSubscriptionsAreFoundPerKey()
        {
            // The lowest missing index is taken, here 2. With no gap among 0, 1, 2 and a second
            // argument of 3, the result is 3, one past the list.
            Assert.That(CollectionHelper.GetFirstAvailableIndex(new List<ushort> { 0, 1, 3 }, 5), Is.EqualTo(2));
            Assert.That(CollectionHelper.GetFirstAvailableIndex(new List<ushort> { 0, 1, 2 }, 3), Is.EqualTo(3));

            var subscribed = new MultiValueDictionary<string, int>();
            // Values are tracked per key. 1 is found under "object" after Add, and RemoveValue
            // removes only that pair.
            subscribed.Add("object", 1);
            Assert.That(subscribed.ContainsValue("object", 1), Is.True);
            Assert.That(subscribed.ContainsValue("object", 2), Is.False);
            subscribed.RemoveValue("object", 1);
            Assert.That(subscribed.ContainsValue("object", 1), Is.False);
        }
    }

    /// <summary>
    /// Fixture for BehaviorStore lookups and for the filtering, id and display-name behaviors it
    /// hands out.
    /// </summary>
    [TestFixture]
    public class BehaviorStoreTests
    {
        /// <summary>
        /// A fresh store over new mocks for each test, so no test shares a store with another.
        /// </summary>
        static BehaviorStore Store()
        {
            return new BehaviorStore(new Mock<INodeAggregator>().Object, new Mock<IVenueElementKeyFactory>().Object);
        }

        /// <summary>
        /// Builds a tree item whose IsFiltered delegates to the behavior. It passes the requested
        /// filter, the item's own filter and the item itself, so the behavior can recurse through
        /// Children, which are the given child items.
        /// </summary>
        static ITreeViewItem Node(ExplorerFilter myFilter, IFilterBehavior behavior, params ITreeViewItem[] children)
        {
            var item = new Mock<ITreeViewItem>();
            item.Setup(i => i.Children).Returns(new BindableCollection<ITreeViewItem>(children));
            item.Setup(i => i.IsFiltered(It.IsAny<ExplorerFilter>()))
                .Returns<ExplorerFilter>(filter => behavior.IsFiltered(filter, myFilter, item.Object));
            return item.Object;
        }

        /// <summary>
        /// A tree item that exposes only Model, for behaviors that read ids or names from the
        /// model.
        /// </summary>
        static ITreeViewItem ItemOf(object model)
        {
            var item = new Mock<ITreeViewItem>();
            item.Setup(i => i.Model).Returns(model);
            return item.Object;
        }

        [Test]
        public void EveryTypedBehaviorValueFindsOneSharedBehaviorOfItsKind()
        {
            var store = Store();

            // Every value of every typed behavior enum must resolve to a behavior. Id behaviors
            // are requested with the key type they create.
            foreach (FilterBehaviorType type in Enum.GetValues(typeof(FilterBehaviorType)))
                Assert.That(store.GetBehaviorFromStore(type), Is.Not.Null, type.ToString());
            foreach (ExplorerDisplayNameBehaviorType type in Enum.GetValues(typeof(ExplorerDisplayNameBehaviorType)))
                Assert.That(store.GetBehaviorFromStore(type), Is.Not.Null, type.ToString());
            foreach (FSVPathLabelBehaviorType type in Enum.GetValues(typeof(FSVPathLabelBehaviorType)))
                Assert.That(store.GetBehaviorFromStore(type), Is.Not.Null, type.ToString());
            Assert.That(store.GetBehaviorFromStore<Guid>(IDCreationBehaviorType.NewGuidAsID), Is.Not.Null);
            Assert.That(store.GetBehaviorFromStore<IQNetAddress>(IDCreationBehaviorType.IQNetAddressAsID), Is.Not.Null);
            Assert.That(store.GetBehaviorFromStore<StateVariableAddress>(IDCreationBehaviorType.SVAddressAsID), Is.Not.Null);
            Assert.That(store.GetBehaviorFromStore<IVenueElementKey>(IDCreationBehaviorType.KeyAsID), Is.Not.Null);

            // The store returns the same instance on each request. CrownRecallPreset maps to the
            // FSVPathCrownPreset type, and UsePathFromActive and None share one behavior.
            Assert.That(store.GetBehaviorFromStore(FilterBehaviorType.Combinable), Is.SameAs(store.GetBehaviorFromStore(FilterBehaviorType.Combinable)));
            Assert.That(((IBehavior)store.GetBehaviorFromStore(FSVPathLabelBehaviorType.CrownRecallPreset)).BehaviorType, Is.EqualTo(BehaviorType.FSVPathCrownPreset));
            Assert.That(store.GetBehaviorFromStore(FSVPathLabelBehaviorType.UsePathFromActive), Is.SameAs(store.GetBehaviorFromStore(FSVPathLabelBehaviorType.None)));
        }

        [Test]
        public void AnIdBehaviorAskedForAnotherKeyTypeIsNotGiven()
        {
            var store = Store();

            // Requesting the Guid behavior with string as the key type yields null rather than a
            // cast failure.
            Assert.That(store.GetBehaviorFromStore<string>(IDCreationBehaviorType.NewGuidAsID), Is.Null);
            Assert.That(store.GetBehaviorFromStore<Guid>(IDCreationBehaviorType.NewGuidAsID), Is.Not.Null);
        }

        [Test]
        public void FiltersPassAnItemBySelfByChildrenOrByEitherDownTheWholeTree()
        {
            var store = Store();
            IFilterBehavior self = (IFilterBehavior)store.GetBehaviorFromStore(BehaviorType.FilterSelf);
            IFilterBehavior child = (IFilterBehavior)store.GetBehaviorFromStore(BehaviorType.FilterAtLeastOneChild);
            IFilterBehavior either = (IFilterBehavior)store.GetBehaviorFromStore(BehaviorType.FilterSelfOrAnyChild);

            // Tree: room is Venue and passes by children only. It holds amp (Nodes, passes by
            // self) and rack (Racks, passes by self or any child), and rack holds discovered
            // (DiscoveredDevice, passes by self).
            var amp = Node(ExplorerFilter.Nodes, self);
            var discovered = Node(ExplorerFilter.DiscoveredDevice, self);
            var rack = Node(ExplorerFilter.Racks, either, discovered);
            var room = Node(ExplorerFilter.Venue, child, amp, rack);

            // Traced cases. room passes Nodes through amp, while rack fails Nodes because neither
            // it nor discovered matches. room passes DiscoveredDevice through rack's child. rack
            // passes Racks|Documents by its own bit. room fails Venue because only children count.
            // A childless children-only item fails. amp fails a filter without the Nodes bit.
            Assert.That(room.IsFiltered(ExplorerFilter.Nodes), Is.True);
            Assert.That(rack.IsFiltered(ExplorerFilter.Nodes), Is.False);
            Assert.That(room.IsFiltered(ExplorerFilter.DiscoveredDevice), Is.True, "a grandchild passes the room");
            Assert.That(rack.IsFiltered(ExplorerFilter.Racks | ExplorerFilter.Documents), Is.True);
            Assert.That(room.IsFiltered(ExplorerFilter.Venue), Is.False, "its own filter does not pass a children-only item");
            Assert.That(Node(ExplorerFilter.Venue, child).IsFiltered(ExplorerFilter.Venue), Is.False);
            Assert.That(amp.IsFiltered(ExplorerFilter.DiscoveredDevice | ExplorerFilter.Racks), Is.False);
        }

        [Test]
        public void IdsComeFromTheModelsKeyOrAddressOrAreNew()
        {
            var store = Store();
            var key = new Mock<IVenueElementKey>().Object;
            var keyed = new Mock<ISVObject>();
            keyed.Setup(o => o.Key).Returns(key);
            keyed.Setup(o => o.IQAddress).Returns(new IQNetAddress(3, 1, 9));
            var node = new Mock<INode>();
            node.Setup(n => n.IQAddress).Returns(new IQNetAddress(7));
            var address = new StateVariableAddress(new IQNetAddress(3, 1, 9), 4);
            var sv = new Mock<IDeviceStateVariable>();
            sv.Setup(v => v.Address).Returns(address);

            // KeyAsID returns the model's Key instance. IQNetAddressAsID takes a node's address or
            // an object's IQAddress. SVAddressAsID takes the variable's Address. NewGuidAsID gives
            // a different Guid on every call.
            Assert.That(store.GetBehaviorFromStore<IVenueElementKey>(IDCreationBehaviorType.KeyAsID).CreateUniqueId(ItemOf(keyed.Object)), Is.SameAs(key));
            var byAddress = store.GetBehaviorFromStore<IQNetAddress>(IDCreationBehaviorType.IQNetAddressAsID);
            Assert.That(byAddress.CreateUniqueId(ItemOf(node.Object)), Is.EqualTo(new IQNetAddress(7)));
            Assert.That(byAddress.CreateUniqueId(ItemOf(keyed.Object)), Is.EqualTo(new IQNetAddress(3, 1, 9)));
            Assert.That(store.GetBehaviorFromStore<StateVariableAddress>(IDCreationBehaviorType.SVAddressAsID).CreateUniqueId(ItemOf(sv.Object)), Is.SameAs(address));
            var guids = store.GetBehaviorFromStore<Guid>(IDCreationBehaviorType.NewGuidAsID);
            Assert.That(guids.CreateUniqueId(ItemOf(keyed.Object)), Is.Not.EqualTo(guids.CreateUniqueId(ItemOf(keyed.Object))));
        }

        [Test]
        public void ADeviceShowsItsAddressBeforeItsNameAndARenameChangesTheNameOnly()
        {
            var names = (IExplorerDisplayNameBehavior)Store().GetBehaviorFromStore(BehaviorType.DisplayNodeAddress);
            var node = new Mock<INode>();
            // SetupProperty makes Name a stored property, so the rename below can be read back
            // from the mock.
            node.SetupProperty(n => n.Name, "Amp");
            node.Setup(n => n.Address).Returns(26);
            var saved = TeltaNexApplication.PMPreferences;
            try
            {
                // With preferences cleared, the address prints in decimal, giving "26 : Amp".
                TeltaNexApplication.PMPreferences = null;
                var item = ItemOf(node.Object);
                Assert.That(names.GetDisplayName(item), Is.EqualTo("26 : Amp"));
                // SetDisplayName writes only the name to the model. The next display keeps the 26
                // prefix.
                names.SetDisplayName(item, "Sub");
                Assert.That(node.Object.Name, Is.EqualTo("Sub"));
                Assert.That(names.GetDisplayName(item), Is.EqualTo("26 : Sub"));
            }
            finally
            {
                TeltaNexApplication.PMPreferences = saved;
            }
        }
    }

    #endregion
}
