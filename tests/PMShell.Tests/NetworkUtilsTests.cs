/*
 * Checks two parts of the network code: reading tab-separated event definitions and importing an
 * XML event log into rows named from them, and downloading several files in turn through an FTP
 * client. The import tests feed XML text through a MemoryStream. Most of them run against a mocked
 * definition reader that holds one template (0x1A) and one class (2). The download tests use a
 * fake client whose DownloadFileAsync raises DownloadCompleted before it returns, so each request
 * has finished when RequestGetFiles returns and can be checked straight away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Foundation.Interfaces;
using Moq;
using NetworkUtils;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class NetworkUtilsTests
    {
        /// <summary>
        /// Imports the given XML against a mocked definition reader that knows only template 0x1A,
        /// with all three texts, and class 2 "Hardware". Any other ID or class has no entry to take
        /// names from.
        /// </summary>
        static IEnumerable<IBSSEventLogRow> Import(string xml)
        {
            var defs = new Mock<IBSSEventLogDefReader>();
            defs.SetupGet(d => d.EventTemplates).Returns(new Dictionary<int, IBSSEventTemplateRow>
            {
                { 0x1A, new RALRAREXEventTemplateRow { ID = 0x1A, Name = "Fan", Description = "Fan stopped", HelpString = "Check the fan" } }
            });
            defs.SetupGet(d => d.EventClasses).Returns(new Dictionary<int, string> { { 2, "Hardware" } });
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                // ToList runs the whole import while the stream is still open; a lazily evaluated
                // sequence enumerated after the using block would read from a disposed stream.
                return new ImportRALRAREXEventLog(defs.Object).Import(stream).ToList();
            }
        }

        [Test]
        public void DefinitionsFillTheLookupsTheImportNamesItsRowsFrom()
        {
            // The real reader is used here, so the test covers the whole path from definition text
            // to the names on an imported row.
            var defs = new BSSEventLogDefReader();
            // Each line is tab-separated: a record kind, then its key and fields. Event keys are
            // hex, so 1A is 26, and the comment line and the blank line are expected to be passed
            // over without error.
            defs.ReadDefinitions(new[]
            {
                "# classes, types and events",
                "Class\t2\tHardware",
                "Type\t1\tWarning",
                "",
                "Event\t1A\t1\t2\tFan\tFan stopped\tCheck the fan",
                "Event\t1B\t1\t2\tPSU",
            });
            List<IBSSEventLogRow> rows;
            // The event's ID 1A, class 2 and type 1 each match a definition read above.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("<Log><Events><E ID=\"1A\" C=\"2\" P=\"1\"/></Events></Log>")))
            {
                rows = new ImportRALRAREXEventLog(defs).Import(stream).ToList();
            }

            Assert.That(defs.EventTypes[1], Is.EqualTo("Warning"));
            // Event 1B gives only a name, so its missing description is expected to be an empty
            // string, not null.
            Assert.That(defs.EventTemplates[0x1B].Description, Is.Empty);
            Assert.That(new[] { rows[0].Name, rows[0].Description, rows[0].HelpString, rows[0].ClassString },
                Is.EqualTo(new[] { "Fan", "Fan stopped", "Check the fan", "Hardware" }));
        }

        [Test]
        public void DefinitionsReadAgainReplaceTheOldOnesAndABadLineIsNamedByItsNumber()
        {
            var defs = new BSSEventLogDefReader();
            defs.ReadDefinitions(new[] { "Class\t2\tHardware" });
            // Reading a second set must drop the first: only class 3 remains, not both 2 and 3.
            defs.ReadDefinitions(new[] { "Class\t3\tNetwork" });
            Assert.That(defs.EventClasses.Keys, Is.EqualTo(new[] { 3 }));

            var bad = Assert.Throws<FormatException>(() => defs.ReadDefinitions(new[] { "Class\t2\tHardware", "Event\tZZ\t1\t2\tFan" }));
            Assert.That(bad.Message, Does.Contain("line 2"));
            // An unknown record kind is also a format error.
            Assert.Throws<FormatException>(() => defs.ReadDefinitions(new[] { "Colour\t2\tRed" }));
        }

        [Test]
        public void ImportTurnsEventsIntoRowsFilledFromTheirTemplates()
        {
            var row = Import("<Log><Events><E ID=\"1A\" C=\"2\" P=\"3\" I=\"Rack 4\" D=\"01/02/2020\" T=\"9:5:3\"/></Events></Log>").Single();

            // ID 1A is hex for 26, which is also the key of the template the names come from.
            Assert.AreEqual(26, row.ID);
            Assert.AreEqual("Fan", row.Name);
            Assert.AreEqual("Fan stopped", row.Description);
            Assert.AreEqual("Check the fan", row.HelpString);
            Assert.AreEqual(2, row.Class);
            Assert.AreEqual("Hardware", row.ClassString);
            Assert.AreEqual(3, row.Type);
            Assert.AreEqual("Rack 4", row.Message);
            Assert.AreEqual(new DateTime(2020, 1, 2, 9, 5, 3), row.Timestamp);
        }

        [Test]
        public void ImportSkipsEventsWithoutAHexIdAndKeepsUnknownIds()
        {
            // The first event has no ID and the second's is not hex, so both are dropped. FF (255)
            // is kept even though no template has it.
            var rows = Import("<Log><Events><E C=\"2\"/><E ID=\"XYZ\"/><E ID=\"FF\"/></Events></Log>").ToList();

            var row = rows.Single();
            Assert.AreEqual(255, row.ID);
            // With no template, Name stays null. The missing type and class default to -1, and the
            // class text and message default to empty strings.
            Assert.IsNull(row.Name);
            Assert.AreEqual(-1, row.Type);
            Assert.AreEqual(-1, row.Class);
            Assert.AreEqual(String.Empty, row.ClassString);
            Assert.AreEqual(String.Empty, row.Message);
        }

        [Test]
        public void ImportOfALogWithoutEventsGivesNoRows()
        {
            // A log with no Events element gives an empty sequence rather than an error.
            CollectionAssert.IsEmpty(Import("<Log><Other/></Log>"));
        }

        /// <summary>
        /// An FTP client that "downloads" each file from a table, or fails on a name it lacks.
        /// </summary>
        static Mock<IFTPClient> FakeClient(Dictionary<string, string> files)
        {
            // local holds the path of the last download's temp file, and LocalFilename reports
            // whatever it holds at the moment it is read.
            var client = new Mock<IFTPClient>();
            string local = null;
            client.SetupGet(c => c.LocalFilename).Returns(() => local);
            // The callback runs inside DownloadFileAsync, so completion is raised on the caller's
            // thread before the call returns.
            client.Setup(c => c.DownloadFileAsync(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<ushort>(), It.IsAny<IPAddress>(), It.IsAny<int>()))
                .Callback<string, string, string, ushort, IPAddress, int>((remote, user, password, uniquer, address, port) =>
                {
                    var args = new FTPEventArgs();
                    if (files.ContainsKey(remote))
                    {
                        local = Path.GetTempFileName();
                        File.WriteAllText(local, files[remote]);
                        args.Message = local;
                    }
                    else
                    {
                        // A name missing from the table writes no file and reports an error
                        // carrying 550, the FTP reply for an unavailable file.
                        args.Error = new WebException("550 " + remote);
                    }
                    client.Raise(c => c.DownloadCompleted += null, args);
                });
            return client;
        }

        [Test]
        public void MultiFileDownloadHandsBackEveryFileInRequestOrder()
        {
            var client = FakeClient(new Dictionary<string, string> { { "a.xml", "first" }, { "b.xml", "second" } });
            RALRAREXGetFileEventArgs result = null;
            using (var download = new FTPMultiFileDownload(client.Object))
            {
                download.RequestGetFilesCompleted += (s, e) => result = e;
                // The files are requested as b then a, the reverse of the table's order.
                ulong id = download.RequestGetFiles(new[] { "b.xml", "a.xml" }, 7, IPAddress.Loopback);

                // The completion has already fired at this point because the fake client completes
                // each download synchronously.
                Assert.AreEqual(id, result.RequestID);
            }

            Assert.IsNull(result.Error);
            Assert.AreEqual(2, result.NumberFilesProcessed);
            // The streams come back in request order, each paired with its remote name, not in the
            // table's order.
            Assert.AreEqual(new[] { "b.xml", "a.xml" }, result.FileStreams.Select(f => f.Item1).ToArray());
            Assert.AreEqual("second", new StreamReader(result.FileStreams[0].Item2).ReadToEnd());
            Assert.AreEqual("first", new StreamReader(result.FileStreams[1].Item2).ReadToEnd());
        }

        [Test]
        public void MultiFileDownloadStopsAtTheFirstFailedFileAndHandsBackNoStreams()
        {
            var client = FakeClient(new Dictionary<string, string> { { "a.xml", "first" }, { "c.xml", "third" } });
            RALRAREXGetFileEventArgs result = null;
            using (var download = new FTPMultiFileDownload(client.Object))
            {
                download.RequestGetFilesCompleted += (s, e) => result = e;
                download.RequestGetFiles(new[] { "a.xml", "missing.xml", "c.xml" }, 7, IPAddress.Loopback);
            }

            Assert.IsInstanceOf<WebException>(result.Error);
            // Only a.xml was done before missing.xml failed, and no streams are handed back, not
            // even for a.xml.
            Assert.AreEqual(1, result.NumberFilesProcessed);
            Assert.IsNull(result.FileStreams);
            // The failure ends the request, so c.xml is never asked for.
            client.Verify(c => c.DownloadFileAsync("c.xml", It.IsAny<string>(), It.IsAny<string>(), It.IsAny<ushort>(), It.IsAny<IPAddress>(), It.IsAny<int>()), Times.Never());
        }
    }
}
