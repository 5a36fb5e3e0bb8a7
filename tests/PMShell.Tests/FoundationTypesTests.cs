/*
 * Checks Foundation value types through their public members. Guard results must combine by
 * keeping the worse conclusion and merging explanations that accept each other. VenueData must
 * write XML that it can read back without consuming what follows it. GUID blocks must hash alike
 * when their bytes match, and venue-element keys must equate and order by id.
 */
using System.IO;
using System.Xml;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class FoundationTypesTests
    {
        /// <summary>
        /// An explanation that aggregates only with its own kind and adds up the counts, so two of
        /// them merge into a single "2 refused" line.
        /// </summary>
        private class MergingExplanation : GuardMethodExplanation
        {
            public int Count = 1;
            public override bool CanAggregateWith(IGuardMethodExplanation other) { return other is MergingExplanation; }
            protected override void Combine(IGuardMethodExplanation other) { Count += ((MergingExplanation)other).Count; }
            public override string ToString() { return Count + " refused"; }
        }

        [Test]
        public void GuardResults_AggregateKeepsTheWorseConclusionAndMergesLikeExplanations()
        {
            var results = new GuardMethodResults(ResultConclusion.Okay);
            results.AggregateWith(new GuardMethodResults(ResultConclusion.Warning, "careful"));
            // Okay combined with Warning becomes Warning and still counts as success.
            Assert.IsTrue(results.Success);
            Assert.AreEqual(ResultConclusion.Warning, results.Conclusion);

            results.AggregateWith(new GuardMethodResults(ResultConclusion.Error, new MergingExplanation()));
            // The later Okay does not lower Error, but its explanation merges into the earlier
            // one. The aggregated text is then "careful", a newline, and "2 refused".
            results.AggregateWith(new GuardMethodResults(ResultConclusion.Okay, new MergingExplanation()));
            Assert.IsFalse(results.Success);
            Assert.AreEqual(ResultConclusion.Error, results.Conclusion);
            Assert.AreEqual("careful\n2 refused", results.AggregatedExplanation);

            // Fatal ranks above Error and replaces it.
            results.AggregateWith(new GuardMethodResults(ResultConclusion.Fatal));
            Assert.AreEqual(ResultConclusion.Fatal, results.Conclusion);
        }

        [Test]
        public void GuardResults_UnknownAndNotApplicableConclusions()
        {
            // Unknown counts as a failure.
            Assert.IsFalse(new GuardMethodResults(ResultConclusion.Unknown, new CutExplanation(CutExcuses.CutInProgress)).Success);
            var results = new GuardMethodResults(ResultConclusion.NotApplicable);
            Assert.IsTrue(results.Success);
            // NotApplicable counts as success and gives way to Okay when aggregated.
            results.AggregateWith(new GuardMethodResults(ResultConclusion.Okay));
            Assert.AreEqual(ResultConclusion.Okay, results.Conclusion);
        }

        [Test]
        public void VenueData_ReadsBackWhatItWroteAndLeavesTheReaderOnTheDevice()
        {
            var data = new VenueData
            {
                Room = "Hall", ContainerId = 7, ContainerName = "Rack A", ContainerType = DeviceContainerType.Rack,
                ContainerGuid = System.Guid.NewGuid(), ContainerPosition = new System.Drawing.Point(2, 5), GriddedNodePosition = 3
            };
            var text = new StringWriter();
            // VenueData is written inside an Entry element with a Device element after it, so the
            // read shows where FromXml stops.
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Entry");
                data.ToXml(writer);
                writer.WriteStartElement("Device");
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            var reader = new XmlTextReader(new StringReader(text.ToString())) { WhitespaceHandling = WhitespaceHandling.None };
            reader.MoveToContent();
            // ReadStartElement consumes the Entry tag, leaving the reader on VenueData's first
            // node.
            reader.ReadStartElement();
            var read = new VenueData();
            read.FromXml(reader);

            // FromXml must stop on the following Device element rather than consume it.
            Assert.AreEqual("Device", reader.Name);
            Assert.AreEqual(data.Room, read.Room);
            Assert.AreEqual(data.ContainerId, read.ContainerId);
            Assert.AreEqual(data.ContainerName, read.ContainerName);
            Assert.AreEqual(data.ContainerType, read.ContainerType);
            Assert.AreEqual(data.ContainerGuid, read.ContainerGuid);
            Assert.AreEqual(data.ContainerPosition, read.ContainerPosition);
            Assert.AreEqual(data.GriddedNodePosition, read.GriddedNodePosition);
            // The position attribute packs X above the low eight bits and Y within them, so
            // Point(2, 5) gives 2 * 256 + 5 = 517.
            Assert.AreEqual((2 << 8) | 5, read.ContainerPositionAttribute);
        }

        [Test]
        public void GuidBlock_EqualByBytesAndEmptyWhenUnset()
        {
            Assert.AreEqual(new GUID_BLOCK_TYPE(), new GUID_BLOCK_TYPE(new byte[16]));
            Assert.AreNotEqual(new GUID_BLOCK_TYPE(), new GUID_BLOCK_TYPE(new byte[] { 1 }));
            // Blocks built from the same bytes give equal hash codes.
            Assert.AreEqual(new GUID_BLOCK_TYPE(new byte[] { 1, 2 }).GetHashCode(), new GUID_BLOCK_TYPE(new byte[] { 1, 2 }).GetHashCode());
        }

        [Test]
        public void VenueElementKeys_CompareAndEquateByIdAsKeys()
        {
            IVenueElementKey a = new VenueElementKey("a", VenueElementKeyType.NULL_KEY);
            IVenueElementKey b = new VenueElementKey("b", VenueElementKeyType.NULL_KEY);
            // Keys with the same id and type are equal, a sorts before b, and any key sorts after
            // null.
            Assert.IsTrue(a.Equals(new VenueElementKey("a", VenueElementKeyType.NULL_KEY)));
            Assert.Less(a.CompareTo(b), 0);
            Assert.Greater(a.CompareTo(null), 0);
        }
    }
}
