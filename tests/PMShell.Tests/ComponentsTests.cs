/*
 * Checks that RangedItem.IsValueInRange accepts both bounds and the values between them, and
 * rejects values just outside either bound, including fractional ones.
 */
using Components;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class ComponentsTests
    {
        [Test]
        public void RangedItemMatchesValuesInsideItsBoundsBothInclusive()
        {
            var item = new RangedItem("red", -255, 0);

            Assert.That(item.IsValueInRange(-255), Is.True);
            Assert.That(item.IsValueInRange(-100), Is.True);
            Assert.That(item.IsValueInRange(0), Is.True);
            Assert.That(item.IsValueInRange(-255.5), Is.False);
            Assert.That(item.IsValueInRange(0.001), Is.False);
        }
    }
}
