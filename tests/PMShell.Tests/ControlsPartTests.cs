using System.Collections.Generic;
using System.Linq;
using Controls.ViewModels;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsPartTests
    {
        static GenericSortingViewModel<string> Sorter(params string[] items)
        {
            return new GenericSortingViewModel<string>(new List<string>(items), s => "Name " + s);
        }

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

            sorter.HandleDrop(Entry(sorter, "D"), Entry(sorter, "B"), clickAbove: false);

            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "C", "D", "B" }));
            Assert.That(sorter.SelectedActiveIndex, Is.EqualTo(3));
        }

        [Test]
        public void DroppingAboveAnEarlierItemPlacesTheDraggedItemBeforeIt()
        {
            var sorter = Sorter("A", "B", "C", "D");

            sorter.HandleDrop(Entry(sorter, "B"), Entry(sorter, "D"), clickAbove: true);

            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "D", "B", "C" }));
            Assert.That(sorter.SelectedActiveIndex, Is.EqualTo(1));
        }

        [Test]
        public void DropOrHoverThatLeavesTheItemInPlaceChangesNothing()
        {
            var sorter = Sorter("A", "B", "C");
            sorter.SelectedActiveIndex = 0;

            sorter.HandleHover(Entry(sorter, "C"), Entry(sorter, "A"), clickAbove: true);
            Assert.That(sorter.InsertAbove && !sorter.InsertBelow, Is.True);

            sorter.HandleHover(Entry(sorter, "C"), Entry(sorter, "B"), clickAbove: true);
            Assert.That(sorter.InsertAbove || sorter.InsertBelow, Is.False);

            sorter.HandleDrop(Entry(sorter, "C"), Entry(sorter, "B"), clickAbove: true);
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));
            Assert.That(sorter.SelectedActiveIndex, Is.EqualTo(0));
        }

        [Test]
        public void UpAndDownButtonsMoveTheSelectedItemButNotPastTheEnds()
        {
            var sorter = Sorter("A", "B", "C");

            sorter.SelectedActiveIndex = 0;
            sorter.UpButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));

            sorter.SelectedActiveIndex = 2;
            sorter.DownButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));

            sorter.SelectedActiveIndex = -1;
            sorter.DownButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "B", "C" }));

            sorter.SelectedActiveIndex = 1;
            sorter.DownButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "A", "C", "B" }));

            sorter.UpButtonClicked();
            Assert.That(sorter.SortedItems, Is.EqualTo(new[] { "C", "A", "B" }));
        }

        [Test]
        public void SortingEntriesAreEqualByValueOnly()
        {
            var first = new GenericSortingItem<string>("x", "one");
            var second = new GenericSortingItem<string>("x", "two");

            Assert.That(first, Is.EqualTo(second));
            Assert.That(first.GetHashCode(), Is.EqualTo(second.GetHashCode()));
            Assert.That(first, Is.Not.EqualTo(new GenericSortingItem<string>("y", "one")));
        }
    }
}
