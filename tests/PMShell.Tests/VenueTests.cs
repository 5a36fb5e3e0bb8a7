using System.IO;
using System.Xml;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using Venue.Models;

namespace PMShell.Tests
{
    [TestFixture]
    public class VenueTests
    {
        private static string Write(SelfHealingVenueOptions options)
        {
            var s = new StringWriter();
            using (var w = new XmlTextWriter(s))
            {
                w.WriteStartElement("VenuePreferences");
                options.ToXml(w);
                w.WriteEndElement();
            }
            return s.ToString();
        }

        private static XmlTextReader ReaderOn(string xml, string elementName)
        {
            var r = new XmlTextReader(new StringReader(xml));
            while (r.Read() && r.Name != elementName) { }
            return r;
        }

        [Test]
        public void SelfHealingOptions_RoundTripThroughTheVenueFile()
        {
            var saved = new SelfHealingVenueOptions { EnableSelfHealing = true };
            var loaded = new SelfHealingVenueOptions();

            loaded.FromXml(ReaderOn(Write(saved), "SelfHealingSettings"));

            Assert.IsTrue(loaded.EnableSelfHealing);
        }

        [Test]
        public void SelfHealingOptions_ReaderOneNodeBeforeTheElementStillReads_AMissingElementChangesNothing()
        {
            var xml = Write(new SelfHealingVenueOptions { EnableSelfHealing = true });

            var fromParent = new SelfHealingVenueOptions();
            fromParent.FromXml(ReaderOn(xml, "VenuePreferences"));
            Assert.IsTrue(fromParent.EnableSelfHealing);

            var untouched = new SelfHealingVenueOptions { EnableSelfHealing = true };
            untouched.FromXml(ReaderOn("<VenuePreferences><Other/><SelfHealingSettings EnableSelfHealing=\"False\"/></VenuePreferences>", "VenuePreferences"));
            Assert.IsTrue(untouched.EnableSelfHealing, "only one node ahead is read");
        }

        [Test]
        public void SelfHealingOptions_UnreadableFlagReadsAsOff()
        {
            var options = new SelfHealingVenueOptions { EnableSelfHealing = true };

            options.FromXml(ReaderOn("<SelfHealingSettings EnableSelfHealing=\"yes\"/>", "SelfHealingSettings"));

            Assert.IsFalse(options.EnableSelfHealing);
        }

        [Test]
        public void SelfHealingOptions_EditsOfTheCloneReachTheOriginalOnlyThroughDeclone()
        {
            var original = new SelfHealingVenueOptions();
            var clone = (SelfHealingVenueOptions)original.Clone();

            clone.EnableSelfHealing = true;
            Assert.IsFalse(original.EnableSelfHealing);

            original.Declone("not options");
            Assert.IsFalse(original.EnableSelfHealing);

            original.Declone(clone);
            Assert.IsTrue(original.EnableSelfHealing);
        }

        [Test]
        public void VenueElementCollection_FindGivesTheElementOrNullForAnUnknownKey()
        {
            var elements = new VenueElementCollection();
            var keys = VenueElementKeyFactory.Instance;
            var key = keys.MakeNewKey(VenueElementKeyType.Node);
            var item = new Mock<IVenueItem>().Object;
            elements.Add(key, item);

            Assert.AreSame(item, elements.Find(keys.MakeKeyFromString(key.ToXmlAttributeString(), VenueElementKeyType.Node)));
            Assert.IsNull(elements.Find(keys.MakeNewKey(VenueElementKeyType.Node)));
        }
    }
}
