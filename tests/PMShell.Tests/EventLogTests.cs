/*
 * Tests for the shared static log TeltaNexLog and what sits on top of it. They cover how growth
 * preferences trim, archive or keep entries, how a disabled log behaves, entry order,
 * announcements through the EventLogReader priority events, exception entries, the enum spellings,
 * and the presenter's user filter. The log, its preferences and its events are static, so SetUp
 * empties the log and nulls Preferences before each test, and TearDown nulls Preferences again so
 * a mocked preference set cannot leak into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventLog;
using EventLog.Interfaces;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class EventLogTests
    {
        [SetUp]
        public void ClearLog()
        {
            TeltaNexLog.MsgBoxOut = false;
            TeltaNexLog.Preferences = null;
            // Every test asserts on the log's contents from the first entry, so whatever earlier
            // tests logged has to be gone first.
            TeltaNexLog.Clear();
        }

        [TearDown]
        public void ResetPreferences()
        {
            TeltaNexLog.Preferences = null;
        }

        /// <summary>
        /// Logs entries with event IDs 1 to count, all Info, Application and Low, named "entry i".
        /// The tests then read which IDs survive trimming; a count of zero logs nothing.
        /// </summary>
        private static void LogNumbered(int count)
        {
            for (int i = 1; i <= count; i++)
                TeltaNexLog.Log(0, i, logType.Info, logCategory.Application, logPriority.Low, DateTime.Now, "entry " + i, string.Empty);
        }

        [Test]
        public void ClearOldGrowthDropsTheOldestEntriesBeyondTheMaximum()
        {
            // The default preferences: clear old, the Event Log page's default count of records.
            TeltaNexLog.Preferences = new LogPrefs();
            LogNumbered(2001);
            // Enumerable.Range(2, 2000) is IDs 2 through 2001. Of the 2001 entries only ID 1, the
            // oldest, was dropped, which shows the default preferences keep 2000.
            Assert.That(TeltaNexLog.Entries.ConvertAll(e => e.EventID), Is.EqualTo(Enumerable.Range(2, 2000)));
        }

        [Test]
        public void EntriesThatClearOldDropsGoToTheArchive()
        {
            // The archive is not emptied by Clear, so it may hold entries from earlier tests. Only
            // the range added after this count is checked.
            int archivedBefore = TeltaNexLog.ArchivedEntries.Count;
            TeltaNexLog.Preferences = Mock.Of<ILogPrefs>(p => p.GrowthType == eLogGrowthType.ClearOld && p.MaxSize == 2UL);
            LogNumbered(4);
            // With a maximum of 2 and four entries logged, IDs 1 and 2 are dropped, and they reach
            // the archive oldest first.
            Assert.That(TeltaNexLog.ArchivedEntries.GetRange(archivedBefore, 2).ConvertAll(e => e.EventID), Is.EqualTo(new[] { 1, 2 }));
        }

        [Test]
        public void ContinuousGrowthKeepsEveryEntry()
        {
            // MaxSize is the same 2 as in the clear-old case, yet all three entries stay, so
            // continuous growth ignores the maximum.
            TeltaNexLog.Preferences = Mock.Of<ILogPrefs>(p => p.GrowthType == eLogGrowthType.Continuous && p.MaxSize == 2UL);
            LogNumbered(3);
            Assert.That(TeltaNexLog.Entries.Count, Is.EqualTo(3));
        }

        [Test]
        public void ADisabledLogTakesNoEntriesAndAnnouncesNone()
        {
            int announced = 0;
            LogPriorityEventHandler low = (p, t, c, id) => announced++;
            EventLogReader.LowPriorityEvent += low;
            try
            {
                TeltaNexLog.Preferences = Mock.Of<ILogPrefs>(p => p.Disable == true);
                LogNumbered(1);
            }
            finally
            {
                // Removed in finally so that the static event never keeps this test's handler,
                // even if logging throws.
                EventLogReader.LowPriorityEvent -= low;
            }
            Assert.That(TeltaNexLog.Entries, Is.Empty);
            Assert.That(announced, Is.Zero);
        }

        [Test]
        public void TheLogKeepsEntriesInOrderAndAnnouncesThemByPriority()
        {
            // Each handler records its priority level and the event ID. The asserts show that
            // critical is announced as high, MED as medium and Information as low.
            var heard = new List<string>();
            LogPriorityEventHandler high = (p, t, c, id) => heard.Add("high " + id);
            LogPriorityEventHandler medium = (p, t, c, id) => heard.Add("medium " + id);
            LogPriorityEventHandler low = (p, t, c, id) => heard.Add("low " + id);
            EventLogReader.HighPriorityEvent += high;
            EventLogReader.MediumPriorityEvent += medium;
            EventLogReader.LowPriorityEvent += low;
            try
            {
                TeltaNexLog.Log(7, 1, logType.ERROR, logCategory.SYSTEM, logPriority.critical, DateTime.Now, "first", "a");
                TeltaNexLog.Log(7, 2, logType.discrepancy, logCategory.software, logPriority.MED, DateTime.Now, "second", "b");
                // This overload also carries a device event category ID and a group name, both
                // checked on the third entry below.
                TeltaNexLog.Log(0, 3, logType.Success, logCategory.Venue, logPriority.Information, DateTime.Now, "third", "c", 4, "group");
            }
            finally
            {
                EventLogReader.HighPriorityEvent -= high;
                EventLogReader.MediumPriorityEvent -= medium;
                EventLogReader.LowPriorityEvent -= low;
            }

            var entries = TeltaNexLog.Entries;
            Assert.That(entries.ConvertAll(e => e.EventName), Is.EqualTo(new[] { "first", "second", "third" }));
            Assert.That(heard, Is.EqualTo(new[] { "high 1", "medium 2", "low 3" }));
            Assert.That(new object[] { entries[2].DeviceEventCategoryID, entries[2].GroupName }, Is.EqualTo(new object[] { 4, "group" }));
        }

        [Test]
        public void AnExceptionIsLoggedAsAHighErrorWithItsInnerExceptions()
        {
            // The asserts show the entry is an Error of High priority named after the exception's
            // type. Its detail starts with the given text and includes the inner exception's type
            // and message.
            TeltaNexLog.Log(new InvalidOperationException("outer", new ArgumentException("inner")), "while saving");

            var entry = TeltaNexLog.Entries[0];
            Assert.That(new object[] { entry.Type, entry.Priority, entry.EventName }, Is.EqualTo(new object[] { logType.Error, logPriority.High, "InvalidOperationException" }));
            Assert.That(entry.EventDetail, Does.StartWith("while saving"));
            Assert.That(entry.EventDetail, Does.Contain("System.ArgumentException: inner"));
        }

        [Test]
        public void EverySharedLogNameHasAMemberOfTheLoggersOwnEnums()
        {
            // LogEvents hands the shared enums to the logger by name.
            Assert.Multiple(() =>
            {
                // LogEvents passes the shared enums to the logger by name, so each name must exist
                // in the logger's own enum. Assert.Multiple reports every missing name, not just
                // the first.
                foreach (var name in Enum.GetNames(typeof(LogType)))
                    Assert.That(Enum.IsDefined(typeof(logType), name), name);
                foreach (var name in Enum.GetNames(typeof(LogCategory)))
                    Assert.That(Enum.IsDefined(typeof(logCategory), name), name);
                foreach (var name in Enum.GetNames(typeof(LogPriority)))
                    Assert.That(Enum.IsDefined(typeof(logPriority), name), name);
            });
            // Device is an alias of Application, not a separate category.
            Assert.That(logCategory.Device, Is.EqualTo(logCategory.Application));
        }

        [Test]
        public void SpellingsOfOnePriorityOrTypeAreOneValue()
        {
            // The differently spelled members are aliases of one underlying value.
            Assert.That(new[] { logPriority.LOW, logPriority.low, logPriority.LOPRI }, Is.All.EqualTo(logPriority.Low));
            Assert.That(new[] { logPriority.HIGH, logPriority.high, logPriority.H }, Is.All.EqualTo(logPriority.High));
            Assert.That(new[] { logType.WARNING, logType.WARN, logType.warning }, Is.All.EqualTo(logType.Warning));
            // The warnings filter tells these apart (PMEventLogButtonUpdater switches on them).
            Assert.That(new[] { logType.Error, logType.Info, logType.Success }, Is.Unique);
            Assert.That(new[] { logCategory.Service, logCategory.User, logCategory.Common }, Is.Unique);
        }

        [Test]
        public void TheViewerShowsWhatTheUserFilterAcceptsOnlyWhileItIsApplied()
        {
            var shown = new List<int>();
            var view = new Mock<IEventLogView>();
            // ShowEntries replaces the recorded list and AddEntry appends to it, so shown mirrors
            // what the view currently displays.
            view.Setup(v => v.ShowEntries(It.IsAny<IList<LogEntry>>())).Callback<IList<LogEntry>>(list => { shown.Clear(); foreach (var e in list) shown.Add(e.EventID); });
            view.Setup(v => v.AddEntry(It.IsAny<LogEntry>())).Callback<LogEntry>(e => shown.Add(e.EventID));
            LogNumbered(2);

            using (var presenter = new EventLogPresenter(view.Object) { UserFilter = e => e.EventID % 2 == 1 })
            {
                presenter.Refresh();
                // The filter is set but not yet applied, so Refresh shows both entries.
                Assert.That(shown, Is.EqualTo(new[] { 1, 2 }));

                presenter.ApplyUserFilter = true;
                TeltaNexLog.Log(0, 3, logType.Info, logCategory.User, logPriority.Low, DateTime.Now, "third", string.Empty);
                TeltaNexLog.Log(0, 4, logType.Info, logCategory.User, logPriority.Low, DateTime.Now, "fourth", string.Empty);
                // Applying the filter leaves only the odd ID 1 shown; afterwards 3 passes as it is
                // logged and 4 is rejected.
                Assert.That(shown, Is.EqualTo(new[] { 1, 3 }));

                presenter.ApplyUserFilter = false;
                // Switching the filter off shows every entry again, in log order.
                Assert.That(shown, Is.EqualTo(new[] { 1, 2, 3, 4 }));
            }
        }
    }
}
