using System.Linq;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Products;

namespace PMShell.Tests
{
    /// <summary>
    /// Designing a venue: the product catalogue the root fills at start-up and the devices made
    /// from it.
    /// </summary>
    [TestFixture]
    public class VenueDesignTests
    {
        private PMCompositionRoot _root;
        private ProductInfoCollection _products;

        [SetUp]
        public void StartTheCatalogue()
        {
            _root = PMCompositionRoot.Instance;
            ((DllLoader)_root.Resolve(typeof(DllLoader), false)).Start();
            _products = (ProductInfoCollection)_root.Resolve(typeof(ProductInfoCollection), false);
        }

        [TearDown]
        public void DestroyRoot()
        {
            PMCompositionRoot.DestroyInstance();
        }

        [Test]
        public void TheCatalogueHoldsTheAmplifiersOfTheDeviceTableAndTheShippedSpeakers_AnAmplifierIsMadeAsACrownNode()
        {
            // The amplifiers of the device table (its powered speakers are no amplifiers), in the
            // amplifier toolbox's Crown group, dropped as racks.
            var amplifiers = _products.Collection.Where(p => p.Category == DeviceCategory.Amplifier).ToList();
            CollectionAssert.AreEquivalent(new[] { "I-Tech HD Series", "I-Tech 4x3500 HD" }, amplifiers.Select(p => p.ProductName));
            Assert.AreEqual(140, _products["I-Tech 4x3500 HD"].NodeClassID);
            Assert.AreEqual("Crown ITHD4", _products["I-Tech 4x3500 HD"].NodeClassName);
            Assert.AreEqual(4, _products["I-Tech 4x3500 HD"].DeviceInfo.NumberOfChannels);
            Assert.That(amplifiers.All(p => p.IsTourManagerDevice && p.PMGroup == "CROWN" && p.ContainerType == DeviceContainerType.Rack));

            // The two passive speakers shipped beside the program, in the speaker toolbox's VTX group.
            var speakers = _products.Collection.Where(p => p.IsPassive).ToList();
            CollectionAssert.AreEquivalent(new[] { "VTX_V25_II", "VTX_S28" }, speakers.Select(p => p.ProductName));
            Assert.That(speakers.All(p => p.IsTourManagerDevice && p.PMGroup == "VTX" && p.ContainerType == DeviceContainerType.Array && SpeakerModel.IsSpeaker(p.ProductName)));
            Assert.IsNull(_products["VTX_V99"]);

            // Made by the program's node factory, as the product factory makes it (neither the
            // product factory nor a scan of the program's types loads under Mono).
            IProductInfo hd = _products["I-Tech HD Series"];
            Assert.AreEqual(typeof(StorageNodeFactory).Module.FullyQualifiedName, hd.DllFileName);
            var amplifier = (CrownNode)new StorageNodeFactory().CreateProduct(hd, 12, null, null);
            Assert.AreEqual(12, amplifier.Address);
            Assert.AreEqual("Crown I-Tech HD", amplifier.ClassName);
            Assert.AreEqual(2, amplifier.NumberOfChannels);
            Assert.IsNotNull(amplifier.Key);
        }
    }
}
