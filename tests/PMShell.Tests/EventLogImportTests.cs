using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml;
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using Microsoft.Win32;
using Moq;
using NetworkUtils;
using NUnit.Framework;
using PMShell.Options;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using TELTANEX.VALRIBEX.Storage.Products;
using Utilities;

namespace PMShell.Tests
{
    /// <summary>
    /// A venue file of two London devices, opened in the program as it starts (performance-manager
    /// mode, the catalogue filled by DllLoader from the device libraries beside the program); Open For
    /// Control with a device file that lists them brings them online, and their event logs are
    /// imported over FTP from a pyftpdlib server (Debian's python3-pyftpdlib) on this machine, which
    /// the FTPServer setting names; once its EventLog.xml is gone each import warns.
    /// </summary>
    [TestFixture]
    public class EventLogImportTests
    {
        const string ImportKey = @"Software\ValteZo\Audio Architect\ImportRALRAREXEventLog";
        static readonly string[] ImportSettings = { "FTPServer", "FTPUsername", "FTPPassword", "SuccessIntervalSeconds" };
        string _folder;
        Process _server;
        Func<Type, string, object> _getInstance;

        [SetUp]
        public void ServeTheDevicesLogs()
        {
            _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(_folder, "ftp"));
            File.WriteAllText(Path.Combine(_folder, "ftp", "EventLog.xml"), "<Log><Events>" +
                "<E ID=\"1\" C=\"1\" P=\"1\" D=\"03/04/2021\" T=\"8:00:00\"/>" +
                "<E ID=\"10\" C=\"2\" P=\"2\" I=\"Fan 2\" D=\"03/04/2021\" T=\"8:05:00\"/></Events></Log>");
            File.WriteAllLines(Path.Combine(_folder, "devices.txt"), new[] { "31\tSoundwebLondon\tStage\t127.0.0.1\t3101", "32\tSoundwebLondon\tFoyer\t127.0.0.1\t3201" });
            RegistryAccess.SetStringRegistryValue(DiscoveryManager.DEVICE_FILE_SETTING, Path.Combine(_folder, "devices.txt"));
            foreach (var setting in new object[] { "127.0.0.1", "pm", "events", 1 }.Select((value, i) => new { Name = ImportSettings[i], Value = value }))
                Registry.SetValue(@"HKEY_CURRENT_USER\" + ImportKey, setting.Name, setting.Value);
            _server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m pyftpdlib -i 127.0.0.1 -p 21 -d \"{0}\" -u pm -P events", Path.Combine(_folder, "ftp"))) { UseShellExecute = false, RedirectStandardError = true });
            Assert.That(SpinWait.SpinUntil(Listening, 10000));
            _getInstance = IoC.GetInstance;
        }

        static bool Listening()
        {
            try
            {
                using (new TcpClient("127.0.0.1", 21)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [TearDown]
        public void StopTheServer()
        {
            ImportRALRAREXEventLogThrottleInitializer.Throttle.Stop();
            PMCompositionRoot.DestroyInstance();
            IoC.GetInstance = _getInstance;
            TeltaNexLog.Preferences = null;
            typeof(ApplicationState).GetField("_performanceManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            _server.Kill();
            _server.WaitForExit();
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryAccess.ApplicationKey, true))
                key.DeleteValue(DiscoveryManager.DEVICE_FILE_SETTING, false);
            using (var key = Registry.CurrentUser.OpenSubKey(ImportKey, true))
                foreach (string name in ImportSettings)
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

        /// <summary>
        /// The device made as the product factory's CreateProduct makes it, by its product's node
        /// factory (its passive-device step names a type with WPF members, which Mono cannot load).
        /// </summary>
        static Node Make(IProductInfo product, ushort address, XmlTextReader saved, NodeCollectionManager nodes)
        {
            return (Node)AbstractNodeFactory.GetNodeFactoryForAssembly(AssemblyLoader.GetAssembly(product.DllFileName))
                .CreateProduct(product, address, saved, nodes.DiscoveryManager.Messaging);
        }

        [Test]
        public void TwoLondonDevicesOfAVenueFileGoOnlineAndTheirLogsAreImported_AMissingLogIsAWarning()
        {
            // Mono: the node collection's parent step names Storage.Device (WPF members), which Mono
            // compiles only before the catalogue names PassiveDevice; a node added first compiles it.
            new NodeCollection().Add(new Node(0, false, null));

            // The start (PMAppBootstrapper, PMStartupDependencies): performance-manager mode, the
            // catalogue, the saved options, the viewer and the import's throttle.
            ApplicationState.SetPerformanceManager();
            var root = PMCompositionRoot.Instance;
            IoC.GetInstance = (type, key) => root.Resolve(type, false);
            ((DllLoader)root.Resolve(typeof(DllLoader), false)).Start();
            ((IStartupDependency)root.Resolve(typeof(ISupportOptions), false)).Start();
            ((EventLogStartStopDisplay)root.Resolve(typeof(IDisplayEventLog), false)).Start();
            ((ImportRALRAREXEventLogThrottleInitializer)root.Resolve(typeof(ImportRALRAREXEventLogThrottleInitializer), false)).Start();
            TeltaNexEventLogViewer viewer = TeltaNexEventLogViewer.Instance;
            viewer.Show();
            // Options, Event Log: performance-manager mode shows no Capture Logs, which stays as saved.
            Assert.That(((EventLogSettingsViewModel)root.Resolve(typeof(EventLogSettingsViewModel), false)).ShowCaptureRALRAREXLogs, Is.False);
            var nodes = NodeCollectionManager.Instance;
            nodes.Startup(false);
            var products = (ProductInfoCollection)root.Resolve(typeof(ProductInfoCollection), false);
            IProductInfo london = products.FindProductClassName("London");
            Assert.That(Path.GetDirectoryName(london?.DllFileName), Is.EqualTo(TeltaNexStrings.DEVICE_INFO_PATH));

            // The venue file of two London devices, written by the venue file writer.
            string venueFile = Path.Combine(_folder, "London.5PM");
            var stage = Make(london, 31, null, nodes);
            stage.Name = "Stage";
            var foyer = Make(london, 32, null, nodes);
            foyer.Name = "Foyer";
            var writer = new PMVenueFileWriter(venueFile, 4, new Mock<IVenuePresetRecall>().Object, new Mock<ISupportSchedulerIO>().Object,
                nodes, new Mock<IVenueModel>().Object, new Mock<IExplorer>().Object, new Mock<IGenericSpeakerManager>().Object);
            writer.WriteDevices(new List<IVenueDevice> { stage, foyer });
            Assert.That(writer.Close(), Is.True);

            // Opened: ReadDevices' steps (the venue model names WPF types): each entry's product found
            // by its class name, the device made from its saved form and put in the venue.
            var ftpClients = (IFTPClientFactory)root.Resolve(typeof(IFTPClientFactory), false);
            var imports = new List<IImportRALRAREXEventLogController>();
            foreach (XmlTextReader xml in PMShellTests.DeviceEntries(new PMShellTests.TableOfContentsReader(venueFile)))
            {
                Node device = Make(products.GetProdInfoFromClassName(xml.GetAttribute("ClassName")), 0, xml, nodes);
                nodes.AddNode(device, "\\", false, SyncReasonType.NotSpecified, FileLoadReasonSubtype.None);
                // What the device's view model (WPF) does: it hands the device its FTP clients and
                // starts the import while the device is online (ImportEventLogWhileOnline).
                ((ISoundwebLondonNode)device).FTPClientFactory = ftpClients;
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
            var venue = nodes.Root.AllVenueDevices;
            Assert.That(venue.Select(d => d.Name + " " + d.ClassName), Is.EqualTo(new[] { "Stage SoundwebLondon", "Foyer SoundwebLondon" }));
            Assert.That(venue.Select(d => ((Node)d).Address), Is.EqualTo(new ushort[] { 31, 32 }));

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
            nodes.StartNetwork();
            Assert.That(Task.Run(() => syncEvents.WaitForSyncInitialization()).Wait(5000), Is.True, "the start returns");
            foreach (ushort address in new ushort[] { 31, 32 })
            {
                Assert.That(nodes.MatchDevice(address, true), Is.True);
                sync.FindOrCreateDeviceStateMachine(address).Send();
            }
            Assert.That(imports.Count, Is.EqualTo(2));

            var list = (ListView)((Control)viewer.LogViewCtrl).Controls[0];
            Func<string, IEnumerable<string>> rows = device => list.Items.Cast<ListViewItem>()
                .Select(i => string.Join(" | ", i.SubItems[1].Text, i.SubItems[2].Text, i.SubItems[5].Text, i.SubItems[6].Text))
                .Where(r => r.StartsWith(device + " ")).Distinct().Reverse();
            foreach (string device in new[] { "31", "32" })
            {
                Assert.That(Pump(() => rows(device).Count() >= 3), string.Join("\n", rows(device)));
                Assert.That(rows(device), Is.EqualTo(new[]
                {
                    device + " | Warning | Invalid configuration marker | The device's configuration marker [] is not a Guid.",
                    device + " | Info | Power On | The device started. System",
                    device + " | Warning | Fan Speed | A fan runs outside its range. Fan 2. Hardware"
                }));
            }

            // The log taken off the server: each device's next poll warns.
            File.Delete(Path.Combine(_folder, "ftp", "EventLog.xml"));
            foreach (string device in new[] { "31", "32" })
                Assert.That(Pump(() => rows(device).Any(r => r.StartsWith(device + " | Warning | RALRAREXEventLogDownloader") && r.Contains("550"))), string.Join("\n", rows(device)));
            foreach (var import in imports) import.Dispose();
            viewer.Close();
        }
    }
}
