using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using Microsoft.Win32;
using NetworkUtils;
using NUnit.Framework;
using PMShell.Options;
using SoundwebLondon;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace PMShell.Tests
{
    /// <summary>
    /// The event logs of two London devices of a device file, imported over FTP once Open For Control
    /// has brought the devices online: each device's address has a pyftpdlib server (Debian's
    /// python3-pyftpdlib), and the second one's holds no EventLog.xml.
    /// </summary>
    [TestFixture]
    public class EventLogImportTests
    {
        const string ImportKey = @"Software\ValteZo\Audio Architect\ImportRALRAREXEventLog";
        string _folder;
        readonly List<Process> _servers = new List<Process>();
        Func<Type, string, object> _getInstance;

        [SetUp]
        public void ServeTheDevicesLogs()
        {
            _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(_folder, "31"));
            Directory.CreateDirectory(Path.Combine(_folder, "32"));
            File.WriteAllText(Path.Combine(_folder, "31", "EventLog.xml"), "<Log><Events>" +
                "<E ID=\"1\" C=\"1\" P=\"1\" D=\"03/04/2021\" T=\"8:00:00\"/>" +
                "<E ID=\"10\" C=\"2\" P=\"2\" I=\"Fan 2\" D=\"03/04/2021\" T=\"8:05:00\"/></Events></Log>");
            File.WriteAllLines(Path.Combine(_folder, "devices.txt"), new[] { "31\tSoundwebLondon\tStage\t127.0.0.2\t3101", "32\tSoundwebLondon\tFoyer\t127.0.0.3\t3201" });
            RegistryAccess.SetStringRegistryValue(DiscoveryManager.DEVICE_FILE_SETTING, Path.Combine(_folder, "devices.txt"));
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ImportKey, "FTPUsername", "pm");
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ImportKey, "FTPPassword", "events");
            Registry.SetValue(@"HKEY_CURRENT_USER\" + ImportKey, "SuccessIntervalSeconds", 1);
            foreach (string device in new[] { "31", "32" })
            {
                string address = device == "31" ? "127.0.0.2" : "127.0.0.3";
                _servers.Add(Process.Start(new ProcessStartInfo("/usr/bin/python3",
                    string.Format("-m pyftpdlib -i {0} -p 21 -d \"{1}\" -u pm -P events", address, Path.Combine(_folder, device))) { UseShellExecute = false, RedirectStandardError = true }));
                Assert.That(SpinWait.SpinUntil(() => Listening(address), 10000), address);
            }
            _getInstance = IoC.GetInstance;
        }

        static bool Listening(string address)
        {
            try
            {
                using (new TcpClient(address, 21)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [TearDown]
        public void StopTheServers()
        {
            ImportRALRAREXEventLogThrottleInitializer.Throttle.Stop();
            PMCompositionRoot.DestroyInstance();
            IoC.GetInstance = _getInstance;
            TeltaNexLog.Preferences = null;
            foreach (Process server in _servers)
            {
                server.Kill();
                server.WaitForExit();
            }
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryAccess.ApplicationKey, true))
                key.DeleteValue(DiscoveryManager.DEVICE_FILE_SETTING, false);
            using (var key = Registry.CurrentUser.OpenSubKey(ImportKey, true))
                foreach (string name in new[] { "FTPUsername", "FTPPassword", "SuccessIntervalSeconds" })
                    key.DeleteValue(name, false);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Waits, running what the timers and the viewer hand to the user-interface thread.
        /// </summary>
        static bool Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return done();
        }

        [Test]
        public void ALondonDevicesLogIsImportedOnceItIsOnline_AMissingLogIsAWarning()
        {
            var root = PMCompositionRoot.Instance;
            IoC.GetInstance = (type, key) => root.Resolve(type, false);
            // Options, Event Log: Capture Logs.
            ((EventLogSettingsViewModel)root.Resolve(typeof(EventLogSettingsViewModel), false)).CaptureRALRAREXLogs = true;
            // The start: the viewer, and the import's throttle, which reads the shipped definitions.
            ((EventLogStartStopDisplay)root.Resolve(typeof(IDisplayEventLog), false)).Start();
            ((ImportRALRAREXEventLogThrottleInitializer)root.Resolve(typeof(ImportRALRAREXEventLogThrottleInitializer), false)).Start();
            TeltaNexEventLogViewer viewer = TeltaNexEventLogViewer.Instance;
            viewer.Show();

            // The London library's product, as it is added to the catalogue; its devices made as the
            // program makes devices.
            var ncm = NodeCollectionManager.Instance;
            ncm.Startup(false);
            var london = new ProductInfo("London", 0x100, "SoundwebLondon")
            {
                AssemblyClassName = typeof(SoundwebLondonNode).FullName,
                DllFileName = typeof(SoundwebLondonNode).Assembly.Location
            };
            ((IProductHost)root.Resolve(typeof(IProductHost), false)).AddProduct(london);
            var ftpClients = (IFTPClientFactory)root.Resolve(typeof(IFTPClientFactory), false);
            var imports = new List<IImportRALRAREXEventLogController>();
            foreach (ushort address in new ushort[] { 31, 32 })
            {
                // CreateProduct's steps: its passive-device step names a type with WPF members,
                // which Mono cannot load.
                IProductInfo product = ncm.Products.FindProductClassName("London");
                var device = (SoundwebLondonNode)AbstractNodeFactory.GetNodeFactoryForAssembly(AssemblyLoader.GetAssembly(product.DllFileName))
                    .CreateProduct(product, address, null, ncm.DiscoveryManager.Messaging);
                ncm.AddNode(device, "\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);
                // What the device's view model (WPF) does: it hands the device its FTP clients and
                // starts the import when the device is online (ImportEventLogWhileOnline).
                device.FTPClientFactory = ftpClients;
                device.INodeOnlineStatusChanged += node =>
                {
                    IDetectedNode found;
                    ITCPNetInfo netInfo;
                    if (node.Online && ((ISoundwebLondonNode)node).GetOnlineNode(out found, out netInfo))
                    {
                        var import = new ImportRALRAREXEventLogControllerFacade(ftpClients, node.Address, netInfo.IpAddress, NodeCollectionManager.Synchronizer);
                        import.Start();
                        imports.Add(import);
                    }
                };
            }

            // Open For Control's go-online steps (GoOnlineAutoMatchRunShow): the session sorts the
            // London devices by the configuration marker their devices report; matched and sent, they
            // are online.
            var modes = (IStateMachine)root.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(modes);
            var sync = (INetworkSynchronizationMediator)root.Resolve(typeof(INetworkSynchronizationMediator), false);
            var syncEvents = (IPMNetworkSyncEvents)root.Resolve(typeof(IPMNetworkSyncEvents), false);
            syncEvents.ResetSyncInitializationEvent();
            modes.ChangeMode(PMPreShowWorkflow.Design);
            modes.ChangeMode(PMOnlineControl.MatchingDevices);
            ncm.StartNetwork();
            Assert.That(Task.Run(() => syncEvents.WaitForSyncInitialization()).Wait(5000), Is.True, "the start returns");
            foreach (ushort address in new ushort[] { 31, 32 })
            {
                Assert.That(ncm.MatchDevice(address, true), Is.True);
                sync.FindOrCreateDeviceStateMachine(address).Send();
            }
            Assert.That(imports.Count, Is.EqualTo(2));

            var list = (ListView)((Control)viewer.LogViewCtrl).Controls[0];
            Func<IEnumerable<string>> rows = () => list.Items.Cast<ListViewItem>().Select(i => string.Join(" | ", i.SubItems[1].Text, i.SubItems[2].Text, i.SubItems[5].Text, i.SubItems[6].Text));
            Assert.That(Pump(() => rows().Count(r => r.StartsWith("31 ")) >= 3 && rows().Any(r => r.StartsWith("32 | Warning | RALRAREX"))), string.Join("\n", rows()));
            foreach (var import in imports) import.Dispose();

            Assert.That(rows().Where(r => r.StartsWith("31 ")).Distinct().Reverse(), Is.EqualTo(new[]
            {
                "31 | Warning | Invalid configuration marker | The device's configuration marker [] is not a Guid.",
                "31 | Info | Power On | The device started. System",
                "31 | Warning | Fan Speed | A fan runs outside its range. Fan 2. Hardware"
            }));
            Assert.That(rows().First(r => r.StartsWith("32 ")), Does.StartWith("32 | Warning | RALRAREXEventLogDownloader").And.Contains("550"));
            viewer.Close();
        }
    }
}
