/*
 * Checks two Foundation helpers with fixed inputs. A MultiKeyDictionary of venue-element keys must
 * return every entry whose key contains a given device key, and must still find an entry by an
 * equal, newly built key. RemoveLast must strip a suffix only where it ends the string under the
 * given comparison.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;
using Utilities;

namespace PMShell.Tests
{
    [TestFixture]
    public class FoundationKeysTests
    {
        [Test]
        public void ScreenCache_FindsEveryScreenOfARemovedDeviceByItsKeyAlone()
        {
            var factory = VenueElementKeyFactory.Instance;
            var deviceA = factory.MakeNewKey(VenueElementKeyType.Device);
            var deviceB = factory.MakeNewKey(VenueElementKeyType.Device);
            var screens = new MultiKeyDictionary<IVenueElementMultiKey, string>
            {
                { new DeviceAndEnumKey(deviceA, AssortedThingsThatCanAssociateWithADevice.TouchScreen), "touch" },
                { new WireSurfaceScreenKey(deviceA), "wiring" },
                { new DeviceAndEnumKey(deviceB), "other" },
            };

            // A partial key holding only deviceA matches both the touch-screen key and the wiring
            // key built on deviceA, while deviceB's entry is left out.
            var found = screens.GetItemsByPartialKey(new MultiKey(new HashSet<object> { deviceA }));

            CollectionAssert.AreEquivalent(new[] { "touch", "wiring" }, found);
            Assert.AreEqual("touch", screens[new DeviceAndEnumKey(deviceA, AssortedThingsThatCanAssociateWithADevice.TouchScreen)]);
        }

        [Test]
        public void RemoveLast_TakesOffOnlyATrailingExtension()
        {
            Assert.AreEqual("Hall", "Hall.VNU".RemoveLast(".vnu", StringComparison.InvariantCultureIgnoreCase));
            // Here ".vnu" sits before ".bak" rather than at the end, so the string comes back
            // unchanged.
            Assert.AreEqual("Hall.vnu.bak", "Hall.vnu.bak".RemoveLast(".vnu", StringComparison.InvariantCultureIgnoreCase));
            // Ordinal comparison is case-sensitive, so ".VNU" does not match ".vnu".
            Assert.AreEqual("Hall.VNU", "Hall.VNU".RemoveLast(".vnu", StringComparison.Ordinal));
        }
    }
}
