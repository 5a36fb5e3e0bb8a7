using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Foundation;
using Foundation.Interfaces;
using Explorer.Models;
using Microsoft.Win32;
using NUnit.Framework;
using PMComponents;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using StorageObject = TELTANEX.VALRIBEX.Storage.Object;

namespace PMShell.Tests
{
    /// <summary>
    /// Open For Control on a venue of two amplifiers, with a device file that lists them and a
    /// third device: the go-online steps of the venue view model, through the root's classes.
    /// </summary>
    [TestFixture]
    public class GoOnlineTests
    {
        private string _deviceFile;

        [SetUp]
        public void WriteDeviceFile()
        {
            _deviceFile = Path.GetTempFileName();
            File.WriteAllLines(_deviceFile, new[]
            {
                "# address, class name, name, IP address, serial number",
                "21\tAmpA\tLeft\t127.0.0.1\t1001",
                "22\tAmpA\tRight\t127.0.0.1\t1002",
                "40\tAmpB\tSpare\t127.0.0.1\t1003",
            });
            RegistryAccess.SetStringRegistryValue(DiscoveryManager.DEVICE_FILE_SETTING, _deviceFile);
        }

        [TearDown]
        public void TearDown()
        {
            PMCompositionRoot.DestroyInstance();
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryAccess.ApplicationKey, true))
            {
                key.DeleteValue(DiscoveryManager.DEVICE_FILE_SETTING, false);
            }
            File.Delete(_deviceFile);
        }

        private static Node Amplifier(NodeCollectionManager ncm, ushort address, int level)
        {
            var node = new Node(address, false, ncm.DiscoveryManager.Messaging, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey));
            node.ProductInfo = new ProductInfo("AmpA", 0, "AmpA");
            node.VirtualDevices.Add(node.VirtualDeviceFactory(0));
            var vd = node.VirtualDeviceFactory(1);
            node.VirtualDevices.Add(vd);
            var gain = new StorageObject(0, 1, vd);
            vd.Objects.Add(gain);
            var sv = node.StateVariableFactory(0, 7, gain);
            sv.SetValue(null, level);
            gain.StateVariables.Add(sv);
            ncm.AddNode(node, "\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);
            return node;
        }

        private static StateVariable Level(Node node)
        {
            return node.VirtualDevices[1].Objects[1].StateVariables[7];
        }

        [Test]
        public void OpenForControl_DiscoversMatchesAndSynchronizesTheStandInDevices()
        {
            var root = PMCompositionRoot.Instance;
            var ncm = NodeCollectionManager.Instance;
            ncm.Startup(false);
            var modes = (IStateMachine)root.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(modes);
            var mute = (MuteMediator)root.Resolve(typeof(IMuteMediator), false);
            mute.Initialize();
            var sync = (INetworkSynchronizationMediator)root.Resolve(typeof(INetworkSynchronizationMediator), false);
            var syncEvents = (IPMNetworkSyncEvents)root.Resolve(typeof(IPMNetworkSyncEvents), false);
            var nodeEvents = (INodeEvents)root.Resolve(typeof(INodeEvents), false);
            var online = new System.Collections.Generic.List<IDetectedNode>();
            nodeEvents.NodeOnline += online.Add;
            var left = Amplifier(ncm, 21, 5);
            var right = Amplifier(ncm, 22, 6);
            var leftMachine = sync.FindOrCreateDeviceStateMachine(21);
            var rightMachine = sync.FindOrCreateDeviceStateMachine(22);

            // GoOnlineAutoMatchRunShow: GoOnline (mute protection already on), then wait for the devices to be sorted.
            modes.ChangeMode(PMMuteProtection.On);
            syncEvents.ResetSyncInitializationEvent();
            syncEvents.ResetDeviceSyncCompletionEvent();
            modes.ChangeMode(PMPreShowWorkflow.Design);
            modes.ChangeMode(PMOnlineControl.MatchingDevices);
            mute.IsMuteProtectionEnabled = false;
            modes.ChangeMode(PMMuteProtection.PreventSoundAcrossApplication);
            mute.IsMuteProtectionEnabled = modes.IsInMode(PMMuteProtection.Active);
            Assert.That(new[] { mute.IsMuteProtectionEnabled, modes.IsInMode(PMMuteProtection.Active) }, Is.EqualTo(new[] { true, true }));
            ncm.StartNetwork();
            Assert.That(Task.Run(() => syncEvents.WaitForSyncInitialization()).Wait(5000), Is.True, "the start returns");

            // What the discovered explorer lists (its items are WPF view models over these models).
            Assert.That(online.Select(n => n.ClassName + " " + n.Name), Is.EqualTo(new[] { "AmpA Left", "AmpA Right", "AmpB Spare" }));
            var discovered = online.Select(n => new DiscoveredDeviceModel(n, ncm)).ToList();
            Assert.That(discovered.Select(d => d.IpAddress + " " + d.SerialNo), Is.EqualTo(new[] { "127.0.0.1 1001", "127.0.0.1 1002", "127.0.0.1 1003" }));

            // MatchAndSynchronize: the venue devices whose address an online device of their class has.
            foreach (var device in new[] { left, right })
            {
                Assert.That(ncm.IsEquivalentClassName(ncm.DiscoveryManager.GetOnlineNode(device.Address).ClassName, device.ClassName), Is.True);
                Assert.That(ncm.MatchDevice(device.Address, true), Is.True);
            }
            Assert.That(discovered.Select(d => d.IsMatched), Is.EqualTo(new[] { true, true, false }), "the spare matches no venue device");
            Assert.That(new[] { leftMachine, rightMachine }.Select(m => m.CurrentStateSync.Value),
                Is.EqualTo(new[] { SynchronizationState.NeedsSynchronizing, SynchronizationState.NeedsSynchronizing }));

            // Send writes the level to the stand-in; Receive reads it back over a changed design.
            leftMachine.Send();
            Assert.That(leftMachine.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Synchronized));
            Level(left).SetValue(null, 9);
            leftMachine.Receive();
            Assert.That(Level(left).Value, Is.EqualTo(5));
            Assert.That(left.Online, Is.True);

            // OpenRunShow leaves Online, not the network: the matched devices keep their states.
            modes.ChangeMode(PMRunShow.Show);
            Assert.That(new[] { leftMachine, rightMachine }.Select(m => m.CurrentStateSync.Value),
                Is.EqualTo(new[] { SynchronizationState.Synchronized, SynchronizationState.NeedsSynchronizing }));

            // A request queued behind a prompt is dropped when the network stops.
            ncm.SyncRequest.Suspended = true;
            rightMachine.Send();
            ncm.StopNetwork();
            Assert.That(ncm.DiscoveryManager.OnlineNodeList, Is.Empty);
            ncm.StartNetwork();
            ncm.SyncRequest.Suspended = false;
            Assert.That(right.Online, Is.False);

            // After the rescan the stand-in still holds what was sent to it.
            Assert.That(ncm.MatchDevice(21, true), Is.True);
            Level(left).SetValue(null, 8);
            leftMachine.Receive();
            Assert.That(Level(left).Value, Is.EqualTo(5));
            Assert.That(leftMachine.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Synchronized));

            // Exit Run Show goes back to an online step; a design step then takes the program offline.
            modes.ChangeMode(PMPreShowWorkflow.SystemIdentification);
            modes.ChangeMode(PMOnlineControl.SystemMode);
            Assert.That(leftMachine.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Synchronized));
            modes.ChangeMode(PMOfflineDesign.TuneSpeakers);
            Assert.That(leftMachine.CurrentStateSync.Value, Is.EqualTo(SynchronizationState.Uninitialized));
        }

        private class LeftHandler : IHandleModeChanged<IModeLeftMessage>
        {
            public int Left;
            public void Handle(IModeLeftMessage message) { Left++; }
        }

        /// <summary>
        /// The Next and Previous mode buttons (PMVenueViewModel.NextMode/PreviousMode, a WPF type:
        /// the test enters what its steps enter) on the bootstrapper's mode tree.
        /// </summary>
        [Test]
        public void NextModeFromGoingOnline_ReachesEditGroups_AndLeavingTheMatchStepTellsTheToolboxes()
        {
            var modes = (IStateMachine)PMCompositionRoot.Instance.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(modes);
            // What the Match Devices and Online Devices toolboxes subscribe to.
            var matchToolbox = new LeftHandler();
            var onlineToolbox = new LeftHandler();
            modes.Subscribe(matchToolbox, PMOnlineControl.EnterMatchDevicesToolbox);
            modes.Subscribe(onlineToolbox, PMOnlineControl.PMOnline);

            // Next from SetSpeakerTunings: GoOnline.
            modes.ChangeMode(PMOfflineDesign.TuneSpeakers);
            modes.ChangeMode(PMPreShowWorkflow.Design);
            modes.ChangeMode(PMOnlineControl.MatchingDevices);
            Assert.That(modes.IsInMode(PMPreShowWorkflow.Online) && modes.IsInMode(PMOnlineControl.ConnectVenue), Is.True, "the step Next and Previous wait for after going online");

            // Next: OpenEditGroups; the toolboxes of the match step hear that it is left.
            modes.ChangeMode(PMOnlineControl.EditGroups);
            Assert.That(new[] { matchToolbox.Left, onlineToolbox.Left }, Is.EqualTo(new[] { 1, 1 }));
            Assert.That(modes.IsInMode(PMOnlineControl.ConnectVenue), Is.False);

            // Previous from EditGroups goes online again; Previous from there is offline design.
            modes.ChangeMode(PMPreShowWorkflow.Design);
            modes.ChangeMode(PMOnlineControl.MatchingDevices);
            Assert.That(modes.IsInMode(PMOnlineControl.ConnectVenue), Is.True);
            modes.ChangeMode(PMOfflineDesign.TuneSpeakers);
            Assert.That(new[] { matchToolbox.Left, onlineToolbox.Left }, Is.EqualTo(new[] { 2, 2 }));
            Assert.That(modes.IsInMode(PMPreShowWorkflow.Online), Is.False);
        }

        [Test]
        public void ADeviceFileThatDoesNotReadLeavesTheNetworkUpWithNoDevice()
        {
            File.WriteAllLines(_deviceFile, new[] { "21\tAmpA\tLeft\t127.0.0.1\t1001", "22\tAmpA\tRight\tnot an address\t1002" });
            var ncm = (NodeCollectionManager)PMCompositionRoot.Instance.Resolve(typeof(INodeAggregator), false);
            ncm.Startup(false);

            ncm.StartNetwork();

            Assert.That(ncm.IsNetworkActive(), Is.True);
            Assert.That(ncm.DiscoveryManager.OnlineNodeList, Is.Empty);
        }
    }
}
