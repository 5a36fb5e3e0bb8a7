using System.Collections.Generic;
using Explorer;
using Moq;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class ExplorerTests
    {
        static readonly Dictionary<object, int> Orders = new Dictionary<object, int>();

        static ITreeViewItem Item(string name, int order = 0)
        {
            var item = new Mock<ITreeViewItem>();
            item.Setup(i => i.DisplayName).Returns(name);
            item.Setup(i => i.CompareTo(It.IsAny<object>())).Returns<object>(o => order.CompareTo(Orders[o]));
            Orders[item.Object] = order;
            return item.Object;
        }

        static ITreeViewItem PriorityItem(string name, int priority)
        {
            var item = new Mock<ITreeViewItem>();
            item.Setup(i => i.DisplayName).Returns(name);
            item.As<IHaveSortPriority>().Setup(i => i.SortPriority).Returns(priority);
            return item.Object;
        }

        [Test]
        public void DisplayNamesSortByTheTextAfterTheColonThenByTheNumberBeforeIt()
        {
            var comparer = new DisplayNameComparer();

            Assert.That(comparer.Compare(Item("10:Amp"), Item("2:Bus")), Is.LessThan(0));
            Assert.That(comparer.Compare(Item("2:Amp"), Item("10:Amp")), Is.LessThan(0));
            Assert.That(comparer.Compare(Item("Amp"), Item("1:Amp")), Is.LessThan(0));
        }

        [Test]
        public void EqualDisplayNamesFallBackToTheItemsOwnOrderButNotForVenueElementNames()
        {
            var first = Item("Amp", 1);
            var second = Item("Amp", 2);

            Assert.That(new DisplayNameComparer().Compare(second, first), Is.GreaterThan(0));
            Assert.That(new VENameComparer().Compare(second, first), Is.EqualTo(0));
        }

        [Test]
        public void PrioritizedItemsComeFirstInPriorityOrderThenByName()
        {
            var comparer = new PrioritizedDisplayNameComparer();

            Assert.That(comparer.Compare(PriorityItem("Z", 5), Item("A")), Is.LessThan(0));
            Assert.That(comparer.Compare(Item("A"), PriorityItem("Z", 5)), Is.GreaterThan(0));
            Assert.That(comparer.Compare(PriorityItem("A", 2), PriorityItem("B", 1)), Is.GreaterThan(0));
            Assert.That(comparer.Compare(PriorityItem("A", 1), PriorityItem("B", 1)), Is.LessThan(0));
        }
    }
}
