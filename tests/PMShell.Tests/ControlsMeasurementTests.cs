/*
 * Checks how the measurement curve manager keeps its saved captures in order. A capture is
 * identified by its timestamp alone, so saving one whose timestamp is already held removes the
 * older entry and appends the new one. Deleting also matches by timestamp rather than by object.
 */
using System;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsMeasurementTests
    {
        /// <summary>
        /// Builds a mock trace with only its timestamp set, at the given minute on a fixed day, so
        /// two calls with the same minute give distinct objects that share a timestamp.
        /// </summary>
        private static ITrace Trace(int minute)
        {
            var t = new Mock<ITrace>();
            t.Setup(x => x.Timestamp).Returns(new DateTime(2026, 1, 1, 10, minute, 0));
            return t.Object;
        }

        [Test]
        public void ACaptureSavedAgainReplacesTheOldOneAndIsDrawnLast()
        {
            var manager = new MeasurementCurveManager(new Mock<IStateMachine>().Object, new Mock<IMeasurementSettingModel>().Object);
            var first = Trace(1);
            var second = Trace(2);
            var firstAgain = Trace(1);

            manager.AddToSavedTrace(first);
            manager.AddToSavedTrace(second);
            // firstAgain is a different object from first but has the same minute, so the manager
            // treats it as the same capture saved again.
            manager.AddToSavedTrace(firstAgain);
            // The expected order second, firstAgain shows the replaced capture is moved to the end
            // rather than kept in its old place.
            CollectionAssert.AreEqual(new[] { second, firstAgain }, manager.CapTraces);

            // A fresh trace with minute 2 deletes second, which shows deletion also matches on
            // timestamp.
            manager.DeleteSavedTrace(Trace(2));
            CollectionAssert.AreEqual(new[] { firstAgain }, manager.CapTraces);
        }
    }
}
