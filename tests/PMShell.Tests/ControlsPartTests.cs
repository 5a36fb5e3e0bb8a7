/*
 * Exercises several view models and models from the controls library through their public members,
 * with Moq standing in for the services they need. These are a generic drag-and-drop sorting list,
 * a tree store that flattens expanded browser nodes into an indented list, a file node that offers
 * its path to a drag, I/O card slot and card dialog models, and a view model that loads venue
 * design files fetched over the network. Each test builds its objects fresh, drives them through
 * the calls a user action would make, and checks the resulting order, counts, raised events or
 * published messages.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Controls;
using Controls.ViewModels;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsPartTests
    {
        /// <summary>
        /// Wraps the given strings in a sorting view model whose name function prefixes each value
        /// with "Name ", so a test can tell a shown name from the value behind it.
        /// </summary>
        static GenericSortingViewModel<string> Sorter(params string[] items)
        {
            return new GenericSortingViewModel<string>(new List<string>(items), s => "Name " + s);
        }

        /// <summary>
        /// Finds the entry holding a value; Single throws if the value is absent or appears twice,
        /// so every test uses distinct items.
        /// </summary>
        static GenericSortingItem<string> Entry(GenericSortingViewModel<string> sorter, string value)
        {
            return sorter.GenericSortingItems.Single(i => i.Value == value);
        }

        [Test]
        public void SortingDialogListsItemsInTheGivenOrderWithTheirNames()
        {
            var sorter = Sorter("A", "B", "C");

            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));
            Assert.That(sorter.GenericSortingItems.Select(i => i.Name), Is.EqualTo(new[] { "Name A", "Name B", "Name C" }));
        }

        [Test]
        public void DroppingBelowALaterItemPlacesTheDraggedItemAfterIt()
        {
            var sorter = Sorter("A", "B", "C", "D");

            // The first argument is the entry dropped onto and the second is the dragged one. B
            // leaves index 1 and goes below D, giving A, C, D, B, and the selection follows B to
            // its new index 3.
            sorter.HandleDrop(Entry(sorter, "D"), Entry(sorter, "B"), clickAbove: false);

            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "C", "D", "B" }));
            Assert.That(sorter.SelectedActiveIndex, Is.EqualTo(3));
        }

        [Test]
        public void DroppingAboveAnEarlierItemPlacesTheDraggedItemBeforeIt()
        {
            var sorter = Sorter("A", "B", "C", "D");

            // D leaves index 3 and goes just above B, so B and C each shift down one place and the
            // selection lands on D at index 1.
            sorter.HandleDrop(Entry(sorter, "B"), Entry(sorter, "D"), clickAbove: true);

            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "D", "B", "C" }));
            Assert.That(sorter.SelectedActiveIndex, Is.EqualTo(1));
        }

        [Test]
        public void DropOrHoverThatLeavesTheItemInPlaceChangesNothing()
        {
            var sorter = Sorter("A", "B", "C");
            sorter.SelectedActiveIndex = 0;

            // Placing A above C would move A from index 0 to index 1, so only the above marker is
            // shown.
            sorter.HandleHover(Entry(sorter, "C"), Entry(sorter, "A"), clickAbove: true);
            Assert.That(sorter.InsertAbove && !sorter.InsertBelow, Is.True);

            // B already sits directly above C, so dropping it there would change nothing and
            // neither marker is shown.
            sorter.HandleHover(Entry(sorter, "C"), Entry(sorter, "B"), clickAbove: true);
            Assert.That(sorter.InsertAbove || sorter.InsertBelow, Is.False);

            // The drop into that same spot leaves the order untouched, and the selected index
            // stays at 0 rather than following B.
            sorter.HandleDrop(Entry(sorter, "C"), Entry(sorter, "B"), clickAbove: true);
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));
            Assert.That(sorter.SelectedActiveIndex, Is.EqualTo(0));
        }

        [Test]
        public void UpAndDownButtonsMoveTheSelectedItemButNotPastTheEnds()
        {
            var sorter = Sorter("A", "B", "C");

            // Up at index 0 and Down at the last index, 2, have nowhere to go and leave the list
            // as it was.
            sorter.SelectedActiveIndex = 0;
            sorter.UpButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));

            sorter.SelectedActiveIndex = 2;
            sorter.DownButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));

            // An index of -1 means nothing is selected, so Down is ignored.
            sorter.SelectedActiveIndex = -1;
            sorter.DownButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));

            // Down at index 1 swaps B and C.
            sorter.SelectedActiveIndex = 1;
            sorter.DownButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "C", "B" }));

            // The selected index still reads 1 after the swap, and that slot now holds C, so Up
            // moves C to the top.
            sorter.UpButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "C", "A", "B" }));
        }

        [Test]
        public void SortingEntriesAreEqualByValueOnly()
        {
            // Both entries hold the value x but carry different names. Equality and hash code
            // follow the value only, so an entry with value y and the same name is unequal.
            var first = new GenericSortingItem<string>("x", "one");
            var second = new GenericSortingItem<string>("x", "two");

            Assert.That(first, Is.EqualTo(second));
            Assert.That(first.GetHashCode(), Is.EqualTo(second.GetHashCode()));
            Assert.That(first, Is.Not.EqualTo(new GenericSortingItem<string>("y", "one")));
        }
        /// <summary>
        /// Mocks a browser tree node. SetupAllProperties makes settable properties such as
        /// IsExpanded and IsSelected keep what is assigned, while the name, the directory and drive
        /// flags and a fixed child list are set up as fixed results.
        /// </summary>
        static Mock<ITypeBrowserTreeItem> Entry(string name, bool isDirectory = true, bool isDrive = false, params ITypeBrowserTreeItem[] children)
        {
            var entry = new Mock<ITypeBrowserTreeItem>();
            entry.SetupAllProperties();
            entry.Setup(i => i.Name).Returns(name);
            entry.Setup(i => i.IsDirectory).Returns(isDirectory);
            entry.Setup(i => i.IsDrive).Returns(isDrive);
            entry.Setup(i => i.Children).Returns(children.ToList());
            return entry;
        }

        /// <summary>
        /// Sets the flag and then raises PropertyChanged by hand, because a Moq mock does not raise
        /// it on assignment; a store listening for the event only sees the change this way.
        /// </summary>
        static void SetExpanded(Mock<ITypeBrowserTreeItem> entry, bool expanded)
        {
            entry.Object.IsExpanded = expanded;
            entry.Raise(i => i.PropertyChanged += null, entry.Object, new PropertyChangedEventArgs("IsExpanded"));
        }

        static string[] Names(TypeBrowserTreeStore store)
        {
            // Shows the flat list as each node's name indented by one space per level, so nesting
            // can be compared as plain strings.
            return store.Items.Select(i => new string(' ', i.Level) + i.Name).ToArray();
        }

        [Test]
        public void ExpandingABrowserFolderListsItsChildrenBelowItAndCollapsingRemovesThem()
        {
            var song = Entry("song.wav", isDirectory: false);
            var music = Entry("Music", true, false, song.Object);
            var drive = Entry("C:", true, true, music.Object);
            var other = Entry("D:", true, true);
            var store = new TypeBrowserTreeStore();
            // Both drives start as collapsed roots, so only they are listed until an expand event
            // arrives.
            store.AddRootItems(new[] { drive.Object, other.Object });

            // Expanding C: lists Music below it; expanding Music then lists song.wav below Music
            // at level 2.
            SetExpanded(drive, true);
            SetExpanded(music, true);
            // A second expand event for C: must not insert its children again; the expected list
            // shows each name only once.
            SetExpanded(drive, true);

            Assert.That(Names(store), Is.EqualTo(new[] { "C:", " Music", "  song.wav", "D:" }));

            // song.wav is selected so the test can show that collapsing an ancestor also clears
            // the selection of a node that leaves the list.
            song.Object.IsSelected = true;
            // Collapsing C: removes its whole subtree, the grandchild included, while D: stays.
            SetExpanded(drive, false);

            Assert.That(Names(store), Is.EqualTo(new[] { "C:", "D:" }));
            Assert.That(song.Object.IsSelected, Is.False);
        }

        [Test]
        public void SortedBrowserRootsKeepOnlyDrivesInNameOrder()
        {
            var store = new TypeBrowserTreeStore();
            store.AddRootItem(Entry("E:", true, true).Object);
            store.AddRootItem(Entry("Network").Object);
            // A sorted add reorders the existing roots by name and drops the Network entry, which
            // is not a drive and had been added without sorting.
            store.AddRootItem(Entry("C:", true, true).Object, sort: true);

            Assert.That(Names(store), Is.EqualTo(new[] { "C:", "E:" }));
        }

        [Test]
        public void RepopulatingAFileCollapsesItAndRemovingAFolderTakesItsChildren()
        {
            var song = Entry("song.wav", isDirectory: false);
            var drive = Entry("C:", true, true, song.Object);
            var store = new TypeBrowserTreeStore();
            store.AddRootItem(drive.Object);
            SetExpanded(drive, true);
            // Set directly without raising PropertyChanged, so the store never hears of this
            // expand.
            song.Object.IsExpanded = true;

            // Repopulating a node that is a file collapses it.
            store.RepopulateChildren(song.Object);
            Assert.That(song.Object.IsExpanded, Is.False);

            // Removing the root also removes its listed child song.wav, so the list ends up empty.
            store.RemoveNode(drive.Object);
            Assert.That(store.Items, Is.Empty);
        }

        [Test]
        public void FileNodeHandsItsPathToADragOnlyWhileTheFileExists()
        {
            // GetTempFileName creates an empty file on disk, so the node starts out pointing at a
            // file that exists.
            string path = System.IO.Path.GetTempFileName();
            // The last argument false and the mocked store are constructor inputs this test does
            // not otherwise check.
            var node = new Controls.Models.TypeBrowserTreeItemModel(path, new Mock<Foundation.Interfaces.Controls.ITypeBrowserTreeStore>().Object, false);

            Assert.That(node.ProvideDataObject(), Is.EqualTo(path));

            System.IO.File.Delete(path);

            // Once the file is gone the node offers no drag data and reports the file as absent.
            Assert.That(node.ProvideDataObject(), Is.Null);
            Assert.That(node.FileNotPresent, Is.True);
        }

        [Test]
        public void AnIOCardSlotAnnouncesAChosenCard_ACardSetQuietlyShowsOnlyWhenTheSelectionIsUpdated()
        {
            // A slot named Card A with no card chosen and an empty list of card types.
            var slot = new CustomIOCardData("Card A", 0, null, new List<IOCardData>());
            var changes = new List<string>();
            var updates = new List<string>();
            slot.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            slot.CustomCardConfigUpdated += (name, previous, chosen) => updates.Add(name + ":" + previous + ">" + chosen);

            // Setting the card through the property raises both PropertyChanged and the
            // config-updated event. The previous card prints as empty because none had been
            // chosen, hence "Card A:>Input".
            slot.SelectedCard = KnownProcessingObjectTypes.Input;
            Assert.That(updates, Is.EqualTo(new[] { "Card A:>Input" }));
            Assert.That(changes, Is.EqualTo(new[] { "SelectedCard" }));

            // The quiet setter stores Output without any event.
            slot.SetSelectedCardNoEvents(KnownProcessingObjectTypes.Output);
            Assert.That(changes.Count, Is.EqualTo(1));
            // UpdateCardSelection then raises PropertyChanged for the stored card, bringing the
            // count to 2, but raises no second config-updated event.
            slot.UpdateCardSelection();
            Assert.That(slot.SelectedCard, Is.EqualTo(KnownProcessingObjectTypes.Output));
            Assert.That(changes.Count, Is.EqualTo(2));
            Assert.That(updates.Count, Is.EqualTo(1));
        }

        /// <summary>
        /// Four card types in a fixed order. The dialog fills slots in this list order,
        /// right-aligned, so any empty slots come first.
        /// </summary>
        static List<IOCardData> CardTypes()
        {
            return new List<IOCardData>
            {
                new IOCardData(KnownProcessingObjectTypes.Input, "Input Card"),
                new IOCardData(KnownProcessingObjectTypes.SwitcherOutput, "Switcher Output Card"),
                new IOCardData(KnownProcessingObjectTypes.Output, "Output Card"),
                new IOCardData(KnownProcessingObjectTypes.SwitcherInput, "Switcher Input Card"),
            };
        }

        /// <summary>
        /// Reads the chosen card of every slot in order, with null for an empty slot.
        /// </summary>
        static KnownProcessingObjectTypes?[] Slots(IOCardDialogViewModel dialog)
        {
            return dialog.CustomCardData.Select(c => c.SelectedCard).ToArray();
        }

        [Test]
        public void CardCountsLayTheSlotsOutInTheFactoryOrderFromTheLastSlotAndOkStoresThem()
        {
            var cards = CardTypes();
            var dialog = new IOCardDialogViewModel(cards, false, new Mock<IStateMachine>().Object);
            // A dialog built without a stored configuration starts with two input cards and two
            // output cards.
            Assert.That(cards.Select(c => c.Count), Is.EqualTo(new[] { 2, 0, 2, 0 }));

            // Each count change lays the slots out again at once. With two inputs and one output,
            // the three cards fill the last three of four slots in list order and slot 0 stays
            // empty.
            cards[2].Count = 1;
            Assert.That(Slots(dialog), Is.EqualTo(new KnownProcessingObjectTypes?[] { null, KnownProcessingObjectTypes.Input, KnownProcessingObjectTypes.Input, KnownProcessingObjectTypes.Output }));
            cards[0].Count = 1;
            cards[1].Count = 1;
            cards[3].Count = 1;
            // With one card of each type, all four slots are filled in list order.
            Assert.That(Slots(dialog), Is.EqualTo(new KnownProcessingObjectTypes?[] { KnownProcessingObjectTypes.Input, KnownProcessingObjectTypes.SwitcherOutput, KnownProcessingObjectTypes.Output, KnownProcessingObjectTypes.SwitcherInput }));
            Assert.That(dialog.CustomConfigFitsFactoryStandard(), Is.True);

            // OK marks the dialog successful and stores the current slot layout as the
            // configuration's types.
            dialog.OnOKClicked(null, System.EventArgs.Empty);
            Assert.That(dialog.Successful, Is.True);
            Assert.That(dialog.CardConfiguration.Types, Is.EqualTo(Slots(dialog)));
        }

        [Test]
        public void MoreThanFourCardsLeaveTheSlotsAsTheyAre()
        {
            var cards = CardTypes();
            var dialog = new IOCardDialogViewModel(cards, false, new Mock<IStateMachine>().Object);
            var before = Slots(dialog);

            // Raising SwitcherOutput to 1 on top of two inputs and two outputs makes five cards
            // for four slots. The configuration becomes invalid and the slots keep their previous
            // layout.
            cards[1].Count = 1;
            Assert.That(dialog.IsValidConfiguration, Is.False);
            Assert.That(Slots(dialog), Is.EqualTo(before));
        }

        [Test]
        public void InCustomModeAChosenSlotMovesTheCountsAndAnOutOfOrderLayoutIsNotStandard()
        {
            var cards = CardTypes();
            // A stored three-slot layout of Input, empty, Output. The dialog derives the counts
            // from it and names the slots Card A, Card B and Card C.
            var config = new TELTANEX.VALRIBEX.Storage.IOCardConfiguration(new KnownProcessingObjectTypes?[] { KnownProcessingObjectTypes.Input, null, KnownProcessingObjectTypes.Output });
            var dialog = new IOCardDialogViewModel(cards, false, new Mock<IStateMachine>().Object, config);
            Assert.That(cards.Select(c => c.Count), Is.EqualTo(new[] { 1, 0, 1, 0 }));
            Assert.That(dialog.CustomCardData.Select(c => c.Name), Is.EqualTo(new[] { "Card A", "Card B", "Card C" }));
            Assert.That(dialog.CustomConfigFitsFactoryStandard(), Is.False, "an empty slot after a card");

            // In custom mode, choosing a slot's card changes the counts. Filling the empty middle
            // slot with an output raises the output count from 1 to 2.
            dialog.IsInCustomMode = true;
            dialog.CustomCardData[1].SelectedCard = KnownProcessingObjectTypes.Output;
            Assert.That(cards.Select(c => c.Count), Is.EqualTo(new[] { 1, 0, 2, 0 }));
            // Swapping the cards in slots 0 and 2 leaves the counts at one input and two outputs.
            // Each change moves one count from the old card to the new one: slot 0 gives 0 inputs
            // and 3 outputs, then slot 2 gives 1 input and 2 outputs.
            dialog.CustomCardData[0].SelectedCard = KnownProcessingObjectTypes.Output;
            dialog.CustomCardData[2].SelectedCard = KnownProcessingObjectTypes.Input;
            Assert.That(cards.Select(c => c.Count), Is.EqualTo(new[] { 1, 0, 2, 0 }));
            Assert.That(Slots(dialog), Is.EqualTo(new KnownProcessingObjectTypes?[] { KnownProcessingObjectTypes.Output, KnownProcessingObjectTypes.Output, KnownProcessingObjectTypes.Input }));
            Assert.That(dialog.CustomConfigFitsFactoryStandard(), Is.False, "an input after an output");
        }

        /// <summary>
        /// Builds the network file view model with bare mocks for every service except the venue
        /// file and the event aggregator, which the tests set up or verify.
        /// </summary>
        static NetworkFileViewModel NetworkFiles(Mock<IVenueFile> venueFile, Mock<Caliburn.Micro.IEventAggregator> events)
        {
            return new NetworkFileViewModel(new Mock<INetworkVenueCollector>().Object, new Mock<INetworkVenueFileReader>().Object,
                new Mock<INetworkVenueFileDeleter>().Object, venueFile.Object, new Mock<IAutoSave>().Object,
                new Mock<IPreferences>().Object, events.Object);
        }

        [Test]
        public void ADesignFetchedFromTheNetworkIsCopiedToALocalFileAndOpenedAsATemplateUnderItsNetworkName()
        {
            var venueFile = new Mock<IVenueFile>();
            var events = new Mock<Caliburn.Micro.IEventAggregator>();
            string loadedText = null;
            // The setup only matches calls that pass true as the second argument. The callback
            // reads the file while Load runs, so loadedText holds exactly what the view model
            // wrote to disk before loading it.
            venueFile.Setup(f => f.Load(It.IsAny<string>(), true))
                     .Callback<string, bool>((path, template) => loadedText = System.IO.File.ReadAllText(path))
                     .Returns(true);
            var files = NetworkFiles(venueFile, events);
            var design = new NetworkDesignFileInfo { Name = "Hall" };
            // A list response with an empty backup map makes Hall the only listed design file.
            files.Handle(new LoadVenueFileListFromNetworkResponse
            {
                DesignFiles = new List<NetworkDesignFileInfo> { design },
                BackupDesignFiles = new Dictionary<string, List<NetworkDesignFileInfo>>(),
            });
            files.SelectedDesignFile = design;

            var stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("<Venue/>"));
            // Moving the stream position past the start shows the copy is taken from the beginning
            // of the stream, since the whole text "<Venue/>" reaches the file.
            stream.Position = 3;
            files.Handle(new LoadVenueFileFromNetworkResponse { DesignFile = stream, DesignFileName = "Hall" });

            Assert.That(files.DesignFiles, Is.EqualTo(new[] { design }));
            Assert.That(loadedText, Is.EqualTo("<Venue/>"));
            // The published message carries the network name Hall rather than the name of the
            // local file that was loaded.
            events.Verify(e => e.Publish(It.Is<NetworkFileLoadedMessage>(m => m.FileName == "Hall"), null), Times.Once);
        }

        [Test]
        public void ACanceledNetworkLoadFallsBackOnNoBackupCopyAndOnlyReportsTheCancel()
        {
            var collector = new Mock<INetworkVenueCollector>();
            var reader = new Mock<INetworkVenueFileReader>();
            var header = new DesignFileNodeHeader();
            // The collector always finds a node header, and the reader's load call fires its
            // completion callback at once. Any fallback load would therefore finish synchronously
            // within Handle.
            collector.Setup(c => c.GetNodeHeader(It.IsAny<System.Guid>(), out header)).Returns(true);
            reader.SetupProperty(r => r.CompletionNotification);
            reader.Setup(r => r.LoadVenueFileFromNetwork(It.IsAny<DesignFileNodeHeader>())).Callback(() => reader.Object.CompletionNotification());
            var files = new NetworkFileViewModel(collector.Object, reader.Object, new Mock<INetworkVenueFileDeleter>().Object,
                new Mock<IVenueFile>().Object, new Mock<IAutoSave>().Object, new Mock<IPreferences>().Object, new Mock<Caliburn.Micro.IEventAggregator>().Object);
            var design = new NetworkDesignFileInfo { Name = "Hall" };
            files.Handle(new LoadVenueFileListFromNetworkResponse
            {
                DesignFiles = new List<NetworkDesignFileInfo> { design },
                BackupDesignFiles = new Dictionary<string, List<NetworkDesignFileInfo>> { { "Hall", new List<NetworkDesignFileInfo> { new NetworkDesignFileInfo { Name = "Hall" } } } },
            });
            files.SelectedDesignFile = design;

            var shown = new List<string>();
            // The canceled load shows a modal form, which would block the test. Application.Idle
            // still fires inside the modal message loop, so this handler records the title of the
            // last modal form open and closes it.
            System.EventHandler answer = (sender, e) =>
            {
                var box = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Modal);
                if (box != null)
                {
                    shown.Add(box.Text);
                    box.Close();
                }
            };
            System.Windows.Forms.Application.Idle += answer;
            try
            {
                files.Handle(new LoadVenueFileFromNetworkResponse { Canceled = true });
            }
            finally
            {
                // Unhooked in finally so the handler cannot outlive this test, even if Handle
                // throws.
                System.Windows.Forms.Application.Idle -= answer;
            }

            // Although a backup of Hall exists, a canceled load does not try it. The reader is
            // never asked to load, and the one form shown is the notice about the cancel.
            reader.Verify(r => r.LoadVenueFileFromNetwork(It.IsAny<DesignFileNodeHeader>()), Times.Never);
            Assert.That(shown, Is.EqualTo(new[] { "Network File Load" }));
        }

        [Test]
        public void AFileListWithoutItsBackupMapEmptiesTheList()
        {
            var files = NetworkFiles(new Mock<IVenueFile>(), new Mock<Caliburn.Micro.IEventAggregator>());
            var design = new NetworkDesignFileInfo { Name = "Hall" };
            files.Handle(new LoadVenueFileListFromNetworkResponse
            {
                DesignFiles = new List<NetworkDesignFileInfo> { design },
                BackupDesignFiles = new Dictionary<string, List<NetworkDesignFileInfo>>(),
            });

            // This second response carries no backup map, and the view model clears the list
            // instead of keeping the earlier one.
            files.Handle(new LoadVenueFileListFromNetworkResponse { DesignFiles = new List<NetworkDesignFileInfo> { design } });

            Assert.That(files.DesignFiles, Is.Empty);
        }
    }
}
