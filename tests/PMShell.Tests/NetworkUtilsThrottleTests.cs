/*
 * Drives the event-log controller, its facade and the throttle with mocked downloaders, while the
 * parser is the program's own over one template (0x1A "Fan", class 2 "Hardware"). A controller is
 * added to a throttle, made overdue by setting EnqueuedTimestamp to DateTime.MinValue, and then
 * started. The tests watch whether a download is asked for, what gets logged, whether the
 * downloaded file is deleted, and whether the controller queues again, which shows as
 * EnqueuedTimestamp leaving MinValue. TeltaNexLog.Preferences is static and is reset around every
 * test. The facade test uses the static throttle held by
 * ImportRALRAREXEventLogThrottleInitializer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Threading;
using EventLog;
using Foundation.Interfaces;
using Moq;
using NetworkUtils;
using NUnit.Framework;

namespace PMShell.Tests
{
    /// <summary>
    /// The event-log controller and the throttle that queues controllers for download.
    /// </summary>
    [TestFixture]
    public class NetworkUtilsThrottleTests
    {
        /// <summary>
        /// Holds three events. The first is complete, with the known ID 1A. The second has ID 2B,
        /// which no template has, type 2 and no class. The third is 1A again with only its ID, so
        /// its type and class take their defaults.
        /// </summary>
        const string EventLogXml = "<Log><Events>" +
            "<E ID=\"1A\" C=\"2\" P=\"1\" I=\"Rack 4\" D=\"01/02/2020\" T=\"10:00:00\"/>" +
            "<E ID=\"2B\" P=\"2\"/>" +
            "<E ID=\"1A\"/>" +
            "</Events></Log>";

        /// <summary>
        /// A controller whose downloader is handed to the test; the other parts are the program's
        /// own parser over one template and the given logger.
        /// </summary>
        static ImportRALRAREXEventLogController Controller(Mock<IEventLogDownloader> downloader, ILogEvents logEvents)
        {
            // Every controller built here is for device 12 at the loopback address; the
            // ISynchronizeInvoke is a bare mock with no setup.
            return new ImportRALRAREXEventLogController(Factory(downloader, logEvents), 12, IPAddress.Loopback, new Mock<ISynchronizeInvoke>().Object);
        }

        /// <summary>
        /// The factory hands out the given downloader and logger, and a new parser on each call to
        /// CreateImportRALRAREXEventLog.
        /// </summary>
        static IFTPClientFactory Factory(Mock<IEventLogDownloader> downloader, ILogEvents logEvents)
        {
            var defs = new Mock<IBSSEventLogDefReader>();
            defs.SetupGet(d => d.EventTemplates).Returns(new Dictionary<int, IBSSEventTemplateRow>
            {
                { 0x1A, new RALRAREXEventTemplateRow { ID = 0x1A, Name = "Fan", Description = "Fan stopped" } }
            });
            defs.SetupGet(d => d.EventClasses).Returns(new Dictionary<int, string> { { 2, "Hardware" } });
            var factory = new Mock<IFTPClientFactory>();
            factory.Setup(f => f.CreateEventLogDownloader()).Returns(downloader.Object);
            factory.Setup(f => f.CreateLogEvents()).Returns(logEvents);
            factory.Setup(f => f.CreateImportRALRAREXEventLog()).Returns(new ImportRALRAREXEventLog(defs.Object));
            return factory.Object;
        }

        /// <summary>
        /// Starts the controller as the throttle does once it has waited in the queue longer than
        /// its interval, so the download begins at once.
        /// </summary>
        static void StartOverdue(ImportRALRAREXEventLogController controller, ImportRALRAREXEventLogThrottle throttle)
        {
            // Adding first ties the controller to this throttle. The timestamp is then
            // overwritten, so the controller counts as overdue when Start runs.
            throttle.AddController(controller);
            controller.EnqueuedTimestamp = DateTime.MinValue;
            controller.Start();
        }

        /// <summary>
        /// No preferences set: the devices' logs are captured.
        /// </summary>
        [SetUp, TearDown]
        public void ClearThePreferences()
        {
            // Preferences is static, so without this reset before and after each test one test's
            // setting would leak into the next.
            TeltaNexLog.Preferences = null;
        }

        [Test]
        public void WhileTheLogsAreNotCapturedTheControllerDownloadsNothingAndQueuesAgain()
        {
            // A default LogPrefs is set here. With it, the controller is expected to skip the
            // download and only queue again.
            TeltaNexLog.Preferences = new LogPrefs();
            var downloader = new Mock<IEventLogDownloader>();
            var throttle = new ImportRALRAREXEventLogThrottle();

            using (var controller = Controller(downloader, new Mock<ILogEvents>().Object))
            {
                StartOverdue(controller, throttle);
                // Queuing again stamps a new EnqueuedTimestamp and keeps the same throttle.
                Assert.AreNotEqual(DateTime.MinValue, controller.EnqueuedTimestamp);
                Assert.AreSame(throttle, controller.Throttle);
            }
            // The check comes after disposal, so it covers Start, the assertions and Dispose: no
            // download was asked for at any point.
            downloader.Verify(d => d.DownloadEventLogAsync(It.IsAny<ushort>(), It.IsAny<IPAddress>(), It.IsAny<int>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
        }

        [Test]
        public void ControllerLogsEveryDownloadedEventThenDeletesTheFileAndQueuesAgain()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, EventLogXml);
            var downloader = new Mock<IEventLogDownloader>();
            // Only a call with device 12, port 21 and remote name EventLog.xml is answered. It
            // reports success at once, with the temp file's path as Message.
            downloader.Setup(d => d.DownloadEventLogAsync(12, IPAddress.Loopback, 21, It.IsAny<string>(), It.IsAny<string>(), "EventLog.xml"))
                .Callback(() => downloader.Raise(d => d.DownloadCompleted += null, new FTPEventArgs { Message = file }));
            var logEvents = new Mock<ILogEvents>();
            var throttle = new ImportRALRAREXEventLogThrottle();

            using (var controller = Controller(downloader, logEvents.Object))
            {
                StartOverdue(controller, throttle);
                // Polling for up to 5000 ms lets the test pass whether the parse and clean-up
                // finish inside Start or later. Both the deleted file and the new timestamp must
                // be seen.
                Assert.IsTrue(SpinWait.SpinUntil(() => !File.Exists(file) && controller.EnqueuedTimestamp != DateTime.MinValue, 5000));
                Assert.AreSame(throttle, controller.Throttle);
            }

            var when = new DateTime(2020, 1, 2, 10, 0, 0);
            logEvents.Verify(l => l.Log(12, 0x1A, LogType.Information, LogCategory.general, LogPriority.Low, when, "Fan", "Fan stopped. Rack 4. Hardware", 0, It.IsAny<string>()));
            // With no template for 2B, the name is its ID in decimal, 43, and the message is
            // empty; P=2 maps to Warning at Medium.
            logEvents.Verify(l => l.Log(12, 0x2B, LogType.Warning, LogCategory.general, LogPriority.Medium, It.IsAny<DateTime>(), "43", "", 0, It.IsAny<string>()));
            logEvents.Verify(l => l.Log(12, 0x1A, LogType.Error, LogCategory.general, LogPriority.High, It.IsAny<DateTime>(), "Fan", "Fan stopped. ", 0, It.IsAny<string>()));
        }

        [Test]
        public void ADownloadThatCannotStartQueuesTheControllerToTryAgain()
        {
            var downloader = new Mock<IEventLogDownloader>();
            // Every download throws at once, standing for a downloader that cannot start.
            downloader.Setup(d => d.DownloadEventLogAsync(It.IsAny<ushort>(), It.IsAny<IPAddress>(), It.IsAny<int>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                .Throws(new InvalidOperationException("busy"));
            var throttle = new ImportRALRAREXEventLogThrottle();

            using (var controller = Controller(downloader, new Mock<ILogEvents>().Object))
            {
                StartOverdue(controller, throttle);
                // The throw does not escape Start; the controller is queued again on the same
                // throttle.
                Assert.AreNotEqual(DateTime.MinValue, controller.EnqueuedTimestamp);
                Assert.AreSame(throttle, controller.Throttle);
            }
        }

        [Test]
        public void AControllerStoppedWhileItParsesALogStaysStoppedUntilStartedAgain()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, EventLogXml);
            var downloader = new Mock<IEventLogDownloader>();
            downloader.Setup(d => d.DownloadEventLogAsync(12, IPAddress.Loopback, 21, It.IsAny<string>(), It.IsAny<string>(), "EventLog.xml"))
                .Callback(() => downloader.Raise(d => d.DownloadCompleted += null, new FTPEventArgs { Message = file }));
            var parsing = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            var logEvents = new Mock<ILogEvents>();
            // The first logged event signals parsing and then blocks until release. This holds the
            // controller mid-parse, so that Stop lands during the parse.
            logEvents.Setup(l => l.Log(It.IsAny<ushort>(), It.IsAny<int>(), It.IsAny<LogType>(), It.IsAny<LogCategory>(), It.IsAny<LogPriority>(), It.IsAny<DateTime>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<int>(), It.IsAny<string>()))
                .Callback(() => { parsing.Set(); release.WaitOne(); });
            var throttle = new ImportRALRAREXEventLogThrottle();

            using (var controller = Controller(downloader, logEvents.Object))
            {
                StartOverdue(controller, throttle);
                Assert.IsTrue(parsing.WaitOne(5000));
                controller.Stop();
                release.Set();
                // After release, the parse runs to its end and the file is still deleted.
                Assert.IsTrue(SpinWait.SpinUntil(() => !File.Exists(file), 5000));
                // SpinUntil returning false after 500 ms means the timestamp stayed at MinValue,
                // so a controller stopped during a parse is not queued again.
                Assert.IsFalse(SpinWait.SpinUntil(() => controller.EnqueuedTimestamp != DateTime.MinValue, 500), "stopped, it does not queue again");

                // A default LogPrefs makes the restart take the path that queues without
                // downloading, so the requeue can be seen as soon as Start returns.
                TeltaNexLog.Preferences = new LogPrefs();
                controller.Start();
                Assert.AreNotEqual(DateTime.MinValue, controller.EnqueuedTimestamp, "started again, it queues again");
            }
        }

        [Test]
        public void FacadeQueuesItsControllerOnTheSharedThrottleUntilStoppedOrDisposed()
        {
            var stopped = new Mock<IEventLogDownloader>();
            var disposed = new Mock<IEventLogDownloader>();
            var queued = new Mock<IEventLogDownloader>();
            var sync = new Mock<ISynchronizeInvoke>().Object;
            // There are three facades, for devices 12, 13 and 14, each with its own downloader so
            // that each one's calls can be told apart.
            var stoppedFacade = new ImportRALRAREXEventLogControllerFacade(Factory(stopped, new Mock<ILogEvents>().Object), 12, IPAddress.Loopback, sync);
            var disposedFacade = new ImportRALRAREXEventLogControllerFacade(Factory(disposed, new Mock<ILogEvents>().Object), 13, IPAddress.Loopback, sync);
            var queuedFacade = new ImportRALRAREXEventLogControllerFacade(Factory(queued, new Mock<ILogEvents>().Object), 14, IPAddress.Loopback, sync);
            var initializer = new ImportRALRAREXEventLogThrottleInitializer(new BSSEventLogDefReader());

            stoppedFacade.Start();
            // Starting a facade puts its controller on the shared static throttle.
            Assert.AreSame(ImportRALRAREXEventLogThrottleInitializer.Throttle, stoppedFacade.Throttle);
            stoppedFacade.Stop();
            // Stop takes the controller off the throttle and cancels any request on its
            // downloader.
            Assert.IsNull(stoppedFacade.Throttle);
            stopped.Verify(d => d.CancelAsyncRequest());

            disposedFacade.Start();
            disposedFacade.Dispose();
            // Once disposed, a facade cannot be started again.
            Assert.Throws<ObjectDisposedException>(() => disposedFacade.Start());

            queuedFacade.Start();
            // This is set after Start because Start stamps the queue time; MinValue makes this
            // controller due at once.
            queuedFacade.EnqueuedTimestamp = DateTime.MinValue;
            // Starting the initializer starts the shared throttle's processing, which is why the
            // wait below polls for up to 5000 ms.
            initializer.Start();
            try
            {
                Assert.IsTrue(SpinWait.SpinUntil(() => queued.Invocations.Any(i => i.Method.Name == "DownloadEventLogAsync"), 5000));
                queued.Verify(d => d.DownloadEventLogAsync(14, IPAddress.Loopback, 21, It.IsAny<string>(), It.IsAny<string>(), "EventLog.xml"));
                // The stopped and disposed facades have left the throttle, so only device 14 is
                // downloaded.
                stopped.Verify(d => d.DownloadEventLogAsync(It.IsAny<ushort>(), It.IsAny<IPAddress>(), It.IsAny<int>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
                disposed.Verify(d => d.DownloadEventLogAsync(It.IsAny<ushort>(), It.IsAny<IPAddress>(), It.IsAny<int>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
            }
            finally
            {
                // The shared throttle is stopped and the facades are disposed even when an
                // assertion fails, so the static state does not carry into other tests.
                initializer.Stop();
                stoppedFacade.Dispose();
                queuedFacade.Dispose();
            }
        }

        [Test]
        public void ThrottleRunsAtMostItsSessionCountAndStartsTheNextWhenOneFails()
        {
            var downloaders = new List<Mock<IEventLogDownloader>>();
            var throttle = new ImportRALRAREXEventLogThrottle();
            var controllers = new List<ImportRALRAREXEventLogController>();
            int started = 0;
            // Eleven controllers, all overdue at once: one more than the ten the test expects to
            // run together.
            for (int i = 0; i < 11; i++)
            {
                var downloader = new Mock<IEventLogDownloader>();
                downloader.Setup(d => d.DownloadEventLogAsync(It.IsAny<ushort>(), It.IsAny<IPAddress>(), It.IsAny<int>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                    .Callback(() => Interlocked.Increment(ref started));
                downloaders.Add(downloader);
                var controller = Controller(downloader, new Mock<ILogEvents>().Object);
                throttle.AddController(controller);
                controller.EnqueuedTimestamp = DateTime.MinValue;
                controllers.Add(controller);
            }

            // The throttle starts only after every controller is queued, so all eleven compete for
            // the sessions from the start.
            throttle.Start();
            try
            {
                Assert.IsTrue(SpinWait.SpinUntil(() => started == 10, 5000));
                // The pause gives an eleventh start time to happen wrongly; the count must still
                // be ten.
                Thread.Sleep(200);
                Assert.AreEqual(10, started);

                // A failed completion on the first download frees its session, and the waiting
                // eleventh controller is expected to start.
                downloaders[0].Raise(d => d.DownloadCompleted += null, new FTPEventArgs { Error = new WebException("421") });

                Assert.IsTrue(SpinWait.SpinUntil(() => started == 11, 5000));
            }
            finally
            {
                // Stopped and disposed even when an assertion fails, so no throttle processing
                // outlives the test.
                throttle.Stop();
                controllers.ForEach(c => c.Dispose());
            }
        }
    }
}
