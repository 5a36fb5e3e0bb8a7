/*
 * Runs the measurement connection end to end through the composition root, with a Moq object in
 * place of the WPF control panel. Replies subscribes to the root's event aggregator and keeps each
 * MsrmtMsgReceived payload. Tests take a matching reply out with Wait, so each reply is consumed
 * once. The first test launches MeasurementApp.exe on a free port and scans with the loopback
 * broadcast address stored in the registry. It then connects, reads groups, a trace and a delay,
 * and drives the generator. The second test connects to a port with no listener and reads the
 * modal box that a background thread closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement;
using Measurement.Messages;
using Microsoft.Win32;
using Moq;
using NUnit.Framework;
using Utilities;

namespace PMShell.Tests
{
    /// <summary>
    /// The measurement ribbon's Connect against the measurement application's stand-in
    /// (stubs/MeasurementApp), through the root's classes. The ribbon, the control panel and the
    /// channel screens are WPF types that do not load under Mono: the test makes the requests they
    /// make and reads the replies they are handed.
    /// </summary>
    [TestFixture]
    public class MeasurementApplicationTests
    {
        /// <summary>
        /// Handle runs on whichever thread publishes the reply, while Wait runs on the test thread,
        /// so both lock the same list.
        /// </summary>
        private class Replies : IHandle<MsrmtMsgReceived>
        {
            private readonly List<ISAPIMsg> _received = new List<ISAPIMsg>();

            public void Handle(MsrmtMsgReceived message)
            {
                lock (_received) _received.Add(message.Message);
            }

            /// <summary>
            /// Polls up to 200 times, 50 ms apart (about 10 s), for the first received reply of
            /// type T that passes match; a null match accepts any. For example, with an on and an
            /// off generator status both queued, Wait with s.IsOnOutput returns only the first.
            /// </summary>
            public T Wait<T>(Func<T, bool> match = null) where T : class
            {
                for (int wait = 0; wait < 200; wait++)
                {
                    lock (_received)
                    {
                        var found = _received.OfType<T>().FirstOrDefault(m => match == null || match(m));
                        if (found != null)
                        {
                            // The found reply is removed so a later Wait for the same type cannot
                            // return it again; the cast back is needed because T is only
                            // constrained to class.
                            _received.Remove((ISAPIMsg)found);
                            return found;
                        }
                    }
                    Thread.Sleep(50);
                }
                // Assert.Fail throws, so the return below only satisfies the method's signature.
                Assert.Fail("no reply " + typeof(T).Name);
                return null;
            }
        }

        private Process _application;
        private IStateMachine _modes;
        private IMeasurementMessageManager _manager;
        private ISAPIConnectionManager _connection;
        private MeasurementNetworkSettingsViewModel _dialog;
        private Replies _replies;

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port; the listener is stopped
        /// again, so the port is only known to be free at that moment.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [SetUp]
        public void BuildFromTheRoot()
        {
            var root = PMCompositionRoot.Instance;
            // The control panel view model is a WPF type that does not load under Mono, so a mock
            // is bound before anything else is resolved.
            root.RebindToConstant(false, new Mock<IMeasurementControlPanelViewModel>().Object);
            _modes = (IStateMachine)root.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(_modes);
            _replies = new Replies();
            ((IEventAggregator)root.Resolve(typeof(IEventAggregator), false)).Subscribe(_replies);
            _manager = (IMeasurementMessageManager)root.Resolve(typeof(IMeasurementMessageManager), false);
            _connection = (ISAPIConnectionManager)root.Resolve(typeof(ISAPIConnectionManager), false);
            _dialog = (MeasurementNetworkSettingsViewModel)root.Resolve(typeof(IMeasurementNetworkSettingsViewModel), false);
        }

        /// <summary>
        /// Disconnects while the application still runs, kills the process if it has not exited,
        /// then destroys the root so the next test resolves fresh instances.
        /// </summary>
        [TearDown]
        public void Stop()
        {
            if (_manager != null)
                _manager.DisconnectSmaart();
            if (_application != null && !_application.HasExited)
                _application.Kill();
            PMCompositionRoot.DestroyInstance();
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryAccess.ApplicationKey, true))
            {
                // The key may not exist when no test wrote the setting; passing false makes
                // DeleteValue ignore a missing value.
                key?.DeleteValue(SAPIConnectionManager.BROADCAST_ADDRESS_SETTING, false);
            }
        }

        /// <summary>
        /// Passes the port and the integer values of the Spec and Xfer group types as arguments.
        /// Under Mono, detected by the Mono.Runtime type, the exe runs through the mono command
        /// with its path quoted. Output is redirected so the first line can be read.
        /// </summary>
        private void StartApplication(int port)
        {
            var exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "MeasurementApp.exe");
            var arguments = string.Format("{0} {1} {2}", port, (int)SAPI_GROUP_TYPE.Spec, (int)SAPI_GROUP_TYPE.Xfer);
            var onMono = Type.GetType("Mono.Runtime") != null;
            _application = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, onMono ? "\"" + exe + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            });
            // Blocks until the process prints its first line, which must start with "ready", so
            // the test never talks to a port that is not yet listening.
            StringAssert.StartsWith("ready", _application.StandardOutput.ReadLine());
        }

        private ISAPICmdMeasGetData Trace(string measurement)
        {
            // The request asks for transfer data of one named measurement in the Xfer group type.
            var request = new SAPICmdMeasGetData { GroupTypeInput = SAPI_GROUP_TYPE.Xfer, MeasNameInput = measurement };
            _connection.SendSmaartRequest(request.CommandID, request);
            // Replies whose MeaDataOutput is null are skipped, so only a reply carrying
            // measurement data ends the wait.
            return _replies.Wait<ISAPICmdMeasGetData>(d => d.MeaDataOutput != null);
        }

        /// <summary>The block of a trace that the ribbon draws in the current measurement mode.</summary>
        private float[] Drawn(ISAPICmdMeasGetData trace)
        {
            // TransferDataInput is read on each call, so the same trace yields a different block
            // after a mode change. Single throws unless exactly one block has that type.
            return trace.OutputBlocks.Single(b => b.DataType == _manager.TransferDataInput).Data;
        }

        [Test]
        public void Connect_DiscoversTheApplication_ReadsItsGroupsATraceAndADelay_AndRunsTheGenerator()
        {
            // Assume, rather than Assert, makes the test inconclusive instead of failed on a
            // machine with no up, non-loopback adapter.
            Assume.That(NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback),
                "discovery broadcasts on a network adapter");
            var port = FreePort();
            StartApplication(port);
            // The loopback broadcast address makes the scan reach the local process started just
            // above.
            RegistryAccess.SetStringRegistryValue(SAPIConnectionManager.BROADCAST_ADDRESS_SETTING, IPAddress.Loopback.ToString());

            // What the ribbon's Connect shows: scan, take the application found, connect.
            _dialog.ScanNetwork();
            // Waits up to 100 × 50 ms for the scan to select an application; if none is found, the
            // next line throws on the null selection.
            for (int wait = 0; wait < 100 && _dialog.SelectedSmaartApp == null; wait++)
                Thread.Sleep(50);
            Assert.AreEqual(port, _dialog.SelectedSmaartApp.Port);
            _dialog.SmaartAPI = true;
            _dialog.AutoScanSmartApplication = true;
            Assert.IsTrue(_dialog.AcceptChanges());
            Assert.IsTrue(_modes.IsInMode(PMMsrmtConnectionStatus.Connected));
            // The first reply to wait for is the echo that opens the session.
            Assert.AreEqual("test:test", _replies.Wait<ISAPICmdEcho>().OutputMsg);

            // The transfer groups are asked for on connecting; the ribbon asks for each one's status.
            var names = _replies.Wait<ISAPICmdGroupGetNames>();
            Assert.AreEqual(SAPI_GROUP_TYPE.Xfer, names.GroupTypeInput);
            CollectionAssert.AreEqual(new[] { "Main", "Fill" }, names.GroupNamesOutput);
            // Nothing has been started yet, so the group's channels come back with no running
            // ones.
            _manager.RequestGroupStatus(SAPI_GROUP_TYPE.Xfer, "Main");
            var main = _replies.Wait<ISAPICmdGroupGetStatus>();
            CollectionAssert.AreEqual(new[] { "Main L", "Main R" }, main.Channels);
            CollectionAssert.IsEmpty(main.RunningChannels);

            // A channel that plays starts its measurement, then asks for its data. Transfer draws its
            // magnitude, Delay its phase, which the arrival time turns.
            _modes.ChangeMode(PMMainWorkflow.Measurement);
            _modes.ChangeMode(PMMeasurementShow.Xfer);
            // Entering Measurement and then its Xfer view sets the manager's selected type to
            // Xfer.
            Assert.AreEqual(SAPI_GROUP_TYPE.Xfer, _manager.SelectedMeasurementType);
            var start = new SAPICmdMeasStart { GroupTypeInput = SAPI_GROUP_TYPE.Xfer, MeasNameInput = "Main L" };
            _connection.SendSmaartRequest(start.CommandID, start);
            Assert.AreEqual("Main L", _replies.Wait<ISAPICmdMeasStart>().MeasNameOutput);
            var trace = Trace("Main L");
            Assert.AreEqual("Main", trace.MeaDataOutput.GroupName);
            Assert.IsInstanceOf<ILiveXferMeasData>(trace.MeaDataOutput);
            CollectionAssert.AreEqual(new[] { SAPI_DATA_TYPE.sapiDataFreq, SAPI_DATA_TYPE.sapiDataMag, SAPI_DATA_TYPE.sapiDataPhase, SAPI_DATA_TYPE.sapiDataCoh },
                trace.OutputBlocks.Select(b => b.DataType));
            // Block 0 is the frequency axis; its 31 points fix the length of every other block.
            Assert.AreEqual(31, trace.OutputBlocks[0].Data.Length);
            CollectionAssert.AreEqual(Enumerable.Repeat(0f, 31), Drawn(trace));
            _modes.ChangeMode(PMMeasurementShow.Delay);
            // Same trace object as above; only the mode changed, so Drawn now returns the phase
            // block.
            Assert.IsTrue(Drawn(trace).Any(phase => Math.Abs(phase) > 1));

            // The delay found, once inserted, is the channel's delay and flattens its phase.
            _manager.FindDelay("Main L");
            var found = _replies.Wait<ISAPICmdDelayFind>();
            Assert.AreEqual(3.2f, found.DelayOutput, 0.001f);
            _manager.SetDelay("Main L", found.DelayOutput);
            Assert.AreEqual(found.DelayOutput, _replies.Wait<ISAPICmdDelaySet>().DelayInOut, 0.001f);
            // A fresh trace is fetched after the delay is set, because the earlier one still holds
            // the phase from before.
            Assert.IsTrue(Drawn(Trace("Main L")).All(phase => Math.Abs(phase) < 0.5f));

            // The generator keeps the level it is given, and its state, for the status it reports.
            _manager.ChangeSignalGeneratorLevel(-12);
            Assert.AreEqual(-12f, _replies.Wait<ISAPICmdGeneratorSetLevel>().OutputGain);
            _manager.StartSignalGenerator();
            // The filter matters because status replies with the generator off can also be queued.
            var on = _replies.Wait<ISAPICmdGeneratorGetStatus>(s => s.IsOnOutput);
            Assert.AreEqual(-12f, on.GainOutput);
            // Index 3 is the coherence block, by the block order asserted earlier.
            CollectionAssert.AreEqual(Enumerable.Repeat(1f, 31), Trace("Main L").OutputBlocks[3].Data, "full coherence while it plays");
            _manager.StopSignalGenerator();
            // The returned status is unused; a missing off status fails inside Wait.
            _replies.Wait<ISAPICmdGeneratorGetStatus>(s => !s.IsOnOutput);
        }


        [Test]
        public void Connect_ToAPortWithNothingListening_IsReported()
        {
            string reported = null;
            // AcceptChanges shows a modal box that would block the test thread. A background
            // thread therefore checks the open WinForms forms every 50 ms, for up to 10 s. It
            // records the first modal's title and closes it through Invoke on that form's own
            // thread.
            var closer = new Thread(() =>
            {
                for (int wait = 0; wait < 200 && reported == null; wait++)
                {
                    Thread.Sleep(50);
                    var box = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Modal);
                    if (box != null)
                    {
                        reported = box.Text;
                        box.Invoke((Action)box.Close);
                    }
                }
            }) { IsBackground = true };
            closer.Start();

            _dialog.AutoScanSmartApplication = false;
            _dialog.FirstIPAddr = "127";
            _dialog.SecondIPAddr = "0";
            _dialog.ThirdIPAddr = "0";
            _dialog.FourthIPAddr = "1";
            _dialog.PortNumberField = FreePort().ToString();
            _dialog.AcceptChanges();

            Assert.AreEqual("Smaart connection", reported);
            Assert.IsFalse(_connection.IsSmaartConnectionActive);
            Assert.IsFalse(_modes.IsInMode(PMMsrmtConnectionStatus.Connected));
            // After the failed connection, the port field is back at its default value.
            Assert.AreEqual("26000", _dialog.PortNumberField, "the fields go back to this machine's address and the default port");
        }
    }
}
