using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class FoundationTests
    {
        private class Key : IMultiKey
        {
            public Key(params object[] parts) { Keys = new HashSet<object>(parts); }
            public HashSet<object> Keys { get; private set; }
        }

        [Test]
        public void MultiKeyDictionary_PartialKeyMatchesEveryKeyHoldingAllItsParts()
        {
            var dict = new MultiKeyDictionary<Key, string>();
            dict.Add(new Key("room", 1, "left"), "a");
            dict.Add(new Key("room", 2, "left"), "b");
            dict.Add(new Key("hall", 1, "left"), "c");

            CollectionAssert.AreEquivalent(new[] { "a", "b" }, dict.GetItemsByPartialKey(new Key("room", "left")));
            CollectionAssert.AreEquivalent(new[] { "a" }, dict.GetItemsByPartialKey(new Key("room", 1)));
            CollectionAssert.IsEmpty(dict.GetItemsByPartialKey(new Key("room", 3)));
            CollectionAssert.AreEquivalent(new[] { "a", "b", "c" }, dict.GetItemsByPartialKey(new Key()));
        }

        [Test]
        public void MultiKeyDictionary_LookupByValueFindsTheKeyOrThrows()
        {
            var dict = new MultiKeyDictionary<Key, string>();
            var first = new Key("x");
            dict.Add(first, "a");
            dict.Add(new Key("y"), "b");

            Assert.AreSame(first, dict["a"]);
            Assert.Throws<ValueNotFoundException>(() => { var k = dict["missing"]; });

            var added = new Key("z");
            dict["c"] = added;
            Assert.AreEqual("c", dict[added]);
        }

        [Test]
        public void NodeIdHelpers_SortDevicesByClassId()
        {
            // Configurable and fixed card models both support cards; Contrio servers do not.
            Assert.IsTrue(RALRAREXNodeIDHelpers.SupportsCards(0x0B));
            Assert.IsTrue(RALRAREXNodeIDHelpers.SupportsCards(0x137));
            Assert.IsFalse(RALRAREXNodeIDHelpers.SupportsCards((ushort)RALRAREXNodeClassID.Contrio15));

            Assert.IsTrue(RALRAREXNodeIDHelpers.IsSoundwebDevice((ushort)RALRAREXNodeClassID.BLULink24));
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsSoundwebDevice((ushort)RALRAREXNodeClassID.Contrio30));
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsSoundwebDevice((ushort)RALRAREXNodeClassID.WALL_CTRL_1BUTTON));
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsRALRAREXDevice(0x7FFF));

            Assert.IsTrue(RALRAREXNodeIDHelpers.HasFTPStorage((ushort)RALRAREXNodeClassID.Contrio15));
            Assert.IsFalse(RALRAREXNodeIDHelpers.HasFTPStorage((ushort)RALRAREXNodeClassID.VAF_CTRL));

            Assert.IsTrue(RALRAREXNodeIDHelpers.IsDanteCompatible((ushort)RALRAREXNodeClassID.VliteDante));
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsDanteCompatible((ushort)RALRAREXNodeClassID.BluLink824AVB));
            Assert.IsTrue(RALRAREXNodeIDHelpers.IsAVBCompatible((ushort)RALRAREXNodeClassID.BluLink824AVB));
            Assert.IsTrue(RALRAREXNodeIDHelpers.IsCobranetCompatible((ushort)RALRAREXNodeClassID.BLULink2404));

            Assert.IsTrue(LexiconNodeIDHelpers.IsTranscendDevice((ushort)LexiconNodeClassID.Transcend));
            Assert.IsFalse(LexiconNodeIDHelpers.IsTranscendDevice(0x0B));
        }

        [Test]
        public void VenueElementKeys_SurviveTheRoundTripThroughXmlAndStrings()
        {
            IVenueElementKeyFactory factory = VenueElementKeyFactory.Instance;
            var key = factory.MakeNewKey(VenueElementKeyType.Device);
            var other = factory.MakeNewKey(VenueElementKeyType.Device);
            Assert.AreNotEqual(key, other);

            var fromXml = factory.MakeKeyFromXml(key.ToXml());
            var fromString = factory.MakeKeyFromString(key.ToXmlAttributeString(), VenueElementKeyType.Device);
            Assert.AreEqual(key, fromXml);
            Assert.AreEqual(key, fromString);

            var byKey = new Dictionary<IVenueElementKey, string> { { key, "rack" } };
            Assert.AreEqual("rack", byKey[fromXml]);
            Assert.Throws<FormatException>(() => factory.MakeKeyFromXml(new System.Xml.Linq.XElement("VenueElementKey")));
        }

        [Test]
        public void TimeCode_ParsesClockAndUnitForms()
        {
            TimeCode tc;
            Assert.IsTrue(TimeCode.TryParse("01:02:03.04", out tc));
            Assert.AreEqual("01:02:03.04", tc.ToTimeString());

            Assert.IsTrue(TimeCode.TryParse("1h 2m 10s 23f", out tc));
            Assert.AreEqual("01:02:10.23", tc.ToTimeString());

            TimeCode frames;
            Assert.IsTrue(TimeCode.TryParse("150F", out frames));
            Assert.AreEqual(150, frames.frame);
            Assert.IsTrue(new TimeCode { frame = 150, fps = 25 }.TimeEquals(frames));
        }

        [Test]
        public void TimeCode_RejectsOutOfRangeParts()
        {
            TimeCode tc;
            Assert.IsFalse(TimeCode.TryParse("00:60:00.00", out tc));
            Assert.IsNull(tc);
            Assert.IsFalse(TimeCode.TryParse("75s", out tc));
            Assert.IsFalse(TimeCode.TryParse("300f", out tc));
            Assert.IsFalse(TimeCode.TryParse("x1 00:00:10.05", out tc));
            Assert.IsFalse(TimeCode.TryParse("no time here", out tc));
        }
    }
}
