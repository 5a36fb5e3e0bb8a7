/*
 * Tests for the explorer tree's name comparers and the discovered-device models, built on Moq
 * mocks. Item makes a tree item whose CompareTo uses a per-item order held in a static dictionary,
 * and PriorityItem adds a sort priority. Detected makes a discovered node with a fixed name,
 * address 12 and serial block, which each model test pairs with its own network record and
 * aggregator.
 */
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
        /// <summary>
        /// Each mock's CompareTo looks up the other item's order here, so comparing against an item
        /// not made by Item throws KeyNotFoundException. The dictionary is never cleared.
        /// </summary>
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

            // The text after the colon decides first: Amp sorts before Bus although 10 is greater
            // than 2.
            Assert.That(comparer.Compare(Item("10:Amp"), Item("2:Bus")), Is.LessThan(0));
            // With the same text, the numbers compare as numbers, so 2 comes before 10 rather than
            // after it as text.
            Assert.That(comparer.Compare(Item("2:Amp"), Item("10:Amp")), Is.LessThan(0));
            // A name with no number sorts before the same text with one.
            Assert.That(comparer.Compare(Item("Amp"), Item("1:Amp")), Is.LessThan(0));
        }

        [Test]
        public void EqualDisplayNamesFallBackToTheItemsOwnOrderButNotForVenueElementNames()
        {
            var first = Item("Amp", 1);
            var second = Item("Amp", 2);

            Assert.That(new DisplayNameComparer().Compare(second, first), Is.GreaterThan(0));
            // Both names are Amp. DisplayNameComparer falls back to the orders 2 and 1, but
            // VENameComparer reports the two as equal.
            Assert.That(new VENameComparer().Compare(second, first), Is.EqualTo(0));
        }

        [Test]
        public void PrioritizedItemsComeFirstInPriorityOrderThenByName()
        {
            var comparer = new PrioritizedDisplayNameComparer();

            // An item with a sort priority comes before one without, whatever the names.
            Assert.That(comparer.Compare(PriorityItem("Z", 5), Item("A")), Is.LessThan(0));
            Assert.That(comparer.Compare(Item("A"), PriorityItem("Z", 5)), Is.GreaterThan(0));
            // Between two prioritized items the lower priority number comes first; when the
            // priorities are equal, the names decide.
            Assert.That(comparer.Compare(PriorityItem("A", 2), PriorityItem("B", 1)), Is.GreaterThan(0));
            Assert.That(comparer.Compare(PriorityItem("A", 1), PriorityItem("B", 1)), Is.LessThan(0));
        }

        static Mock<IDetectedNode> Detected(INetInfo netInfo)
        {
            var node = new Mock<IDetectedNode>();
            node.Setup(n => n.Name).Returns("Amp 1");
            node.Setup(n => n.NodeAddress).Returns(12);
            node.Setup(n => n.NetInfo).Returns(netInfo);
            // Five bytes are given, and the model's SerialNo, 0x01020304, is built from the first
            // four only, read from most to least significant.
            node.Setup(n => n.SerialNumber).Returns(new GUID_BLOCK_TYPE(new byte[] { 1, 2, 3, 4, 9 }));
            return node;
        }

        [Test]
        public void ADiscoveredDeviceReadsItsNetworkSettingsOnlyFromATcpRecord()
        {
            var tcp = new Mock<ITCPNetInfo>();
            tcp.Setup(t => t.IpAddress).Returns(System.Net.IPAddress.Loopback);
            tcp.Setup(t => t.UseDHCP).Returns(true);
            var aggregator = new Mock<INodeAggregator>();
            aggregator.Setup(a => a.IsMatched(12)).Returns(true);

            // The aggregator reports address 12 as matched, and the TCP record supplies DHCP and
            // the loopback address.
            var device = new Explorer.Models.DiscoveredDeviceModel(Detected(tcp.Object).Object, aggregator.Object);
            Assert.That(device.HasTCPNetInfo && device.UseDHCP, Is.True);
            Assert.That(device.IpAddress, Is.EqualTo(System.Net.IPAddress.Loopback));
            Assert.That(device.SerialNo, Is.EqualTo(0x01020304u));
            Assert.That(device.IsMatched, Is.True);

            // A plain network record gives no TCP settings and a null address. A default Moq
            // aggregator answers false to IsMatched.
            var other = new Explorer.Models.DiscoveredDeviceModel(Detected(new Mock<INetInfo>().Object).Object, new Mock<INodeAggregator>().Object);
            Assert.That(other.HasTCPNetInfo || other.UseDHCP || other.IsMatched, Is.False);
            Assert.That(other.IpAddress, Is.Null);
        }

        [Test]
        public void ADiscoveredRalrarexDeviceGivesANewVenueDeviceItsNameAndReportedCards()
        {
            var node = Detected(null);
            node.Setup(n => n.GetIOCardData()).Returns(new KnownProcessingObjectTypes?[] { KnownProcessingObjectTypes.Input, null });
            var device = new Explorer.Models.DiscoveredRALRAREXDeviceModel(node.Object, new Mock<INodeAggregator>().Object);
            device.Name = "Stage rack";

            // The settings carry the name set on the model and the reported cards, with the empty
            // slot kept as null.
            var settings = (IDeviceIOCardSettings)device.MakeDeviceCreationSettings();
            Assert.That(settings.Name, Is.EqualTo("Stage rack"));
            Assert.That(settings.Successful, Is.True);
            Assert.That(settings.CardConfiguration.Types, Is.EqualTo(new KnownProcessingObjectTypes?[] { KnownProcessingObjectTypes.Input, null }));

            // With no card data reported, the creation settings come back unsuccessful.
            node.Setup(n => n.GetIOCardData()).Returns((KnownProcessingObjectTypes?[])null);
            Assert.That(device.MakeDeviceCreationSettings().Successful, Is.False);
        }
    }
}
