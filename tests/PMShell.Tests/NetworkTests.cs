/*
 * Tests the network settings. They cover this machine's IPv4 adapters with
 * DiscoveryManager.IsGoodIPAddress, and how NetworkConnectivityViewModel reconciles the stored
 * EthernetInfo list. They also cover ProxyInfoParser, the file round trip of
 * StaticRouteCollection, and ProxiesStaticRoutesSettingsViewModel. Stored adapter entries are
 * tab-separated strings: an address, a MAC, Static or DHCP, then two text fields, read back
 * through NICItem. Each page is built over a fresh PMPreferences passed in through the Options
 * helper, and assertions read the prefs lists because the pages write through to them. The adapter
 * tests read the real network interfaces, so what they exercise depends on the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Caliburn.Micro;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using PMShell.Options;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace PMShell.Tests
{
   /// <summary>
   /// The network options: this machine's adapters, the stored adapter list, proxies and static
   /// routes.
   /// </summary>
   [TestFixture]
   public class NetworkTests
   {
      /// <summary>
      /// A stored entry whose address is not active on this machine.
      /// </summary>
      private const string DEAD = "198.51.100.77\t02-00-00-00-00-01\tStatic\tGone\tRemoved adapter";

      /// <summary>
      /// Prefs and PMPrefs return the same object, so a page reading either sees the same lists.
      /// </summary>
      private static Mock<IPMSupportOptions> Options(PMPreferences prefs)
      {
         var options = new Mock<IPMSupportOptions>();
         options.Setup(o => o.Prefs).Returns(prefs);
         options.Setup(o => o.PMPrefs).Returns(prefs);
         return options;
      }

      private static List<NetworkInfoInterfaceData> Adapters()
      {
         // Cast throws InvalidCastException if any interface entry is not
         // NetworkInfoInterfaceData.
         return Router.GetNetworkInterfaceData().Cast<NetworkInfoInterfaceData>().ToList();
      }

      [Test]
      public void Adapters_AreTheUpIPv4AddressesOfThisMachine_AndStoredEntriesAreGoodWhileTheirAddressIsActive()
      {
         // On a host with no qualifying adapters the loop runs zero times and only the
         // stored-entry checks below apply.
         foreach (var adapter in Adapters())
         {
            var info = (TCPIPNetworkInfo)adapter.NetInfo;
            Assert.That(info.IPAddr.AddressFamily, Is.EqualTo(System.Net.Sockets.AddressFamily.InterNetwork));
            Assert.That(IPAddress.IsLoopback(info.IPAddr), Is.False);
            // An address this machine currently holds passes and leaves the reset list untouched.
            Assert.That(DiscoveryManager.IsGoodIPAddress(new[] { info.IPAddr.ToString() }, new List<NICItem>()), Is.True);
         }

         var reset = new List<NICItem>();
         // Split yields the entry's fields; an inactive address with an unknown MAC fails and adds
         // nothing to reset.
         Assert.That(DiscoveryManager.IsGoodIPAddress(DEAD.Split('\t'), reset), Is.False);
         Assert.That(reset, Is.Empty);

         // Only adapters with a six-byte MAC qualify; with none, the MAC check is skipped.
         var withMac = Adapters().FirstOrDefault(a => ((TCPIPNetworkInfo)a.NetInfo).MacAddr.Length == 6);
         if (withMac != null)
         {
            string mac = MacAddress.ToString(((TCPIPNetworkInfo)withMac.NetInfo).MacAddr);
            // A dead address paired with a live adapter's MAC fails, but that adapter's current
            // address is added to reset.
            Assert.That(DiscoveryManager.IsGoodIPAddress(new[] { "198.51.100.77", mac }, reset), Is.False);
            Assert.That(reset.Select(n => n.IPAddr), Does.Contain(((TCPIPNetworkInfo)withMac.NetInfo).IPAddr.ToString()), "the adapter moved to another address");
         }
      }

      [Test]
      public void NetworkConnectivity_DropsDeadAdaptersAndAddsActiveOnes_ButAClientOnlyDropsAStoredAllAdapters()
      {
         var prefs = new PMPreferences();
         prefs.EthernetInfo.Add(DEAD);
         // Only the constructor runs here; it rewrites prefs.EthernetInfo, and the page itself is
         // discarded.
         new NetworkConnectivityViewModel(Options(prefs).Object, new Mock<IAddNetworkConnection>().Object, new Mock<IEventAggregator>().Object);

         var expected = IQTCP.ActiveIPAddresses.Select(a => a.ToString()).ToList();
         // After reconciling, the stored addresses equal the active ones, with order ignored.
         Assert.That(prefs.EthernetInfo.Select(e => new NICItem(e).IPAddr), Is.EquivalentTo(expected));

         prefs.EthernetInfo.Clear();
         // With "All Adapters" stored first, the client drops only that entry and keeps DEAD.
         prefs.EthernetInfo.Add("All Adapters");
         prefs.EthernetInfo.Add(DEAD);
         new NetworkConnectivityViewModel(Options(prefs).Object, new Mock<IAddNetworkConnection>().Object, new Mock<IEventAggregator>().Object);
         Assert.That(prefs.EthernetInfo, Is.EqualTo(new[] { DEAD }), "the check stops at the corrupt entry");
      }

      [Test]
      public void NetworkConnectivity_RemovingTheSelectedAdapterRebuildsTheListAndStopsTheNetwork()
      {
         var prefs = new PMPreferences();
         var options = Options(prefs);
         // The page is built before the two entries are added, so its constructor's reconcile
         // never sees them.
         var page = new NetworkConnectivityViewModel(options.Object, new Mock<IAddNetworkConnection>().Object, new Mock<IEventAggregator>().Object);
         prefs.EthernetInfo.Clear();
         prefs.EthernetInfo.Add("10.0.0.5\t02-00-00-00-00-05\tStatic\tA\tFirst");
         prefs.EthernetInfo.Add("10.0.0.6\t02-00-00-00-00-06\tDHCP\tB\tSecond");

         // RemoveConnection works from the selected entry and its index, so both are set.
         page.SelectedEthernetInterface = prefs.EthernetInfo[0];
         page.EthernetInterfaceIndex = 0;
         page.RemoveConnection();

         Assert.That(prefs.EthernetInfo.Single(), Does.StartWith("10.0.0.6"));
         // The rebuilt interface list reflects the surviving entry, whose third field reads back
         // as IsDHCP.
         Assert.That(page.EthernetInterface.Single().IsDHCP, Is.EqualTo("DHCP"));
         Assert.That(page.ChangedNetworkConfig, Is.True);
         options.Verify(o => o.NetworkConfigChanged(page), Times.Once());

         // An index of -1 means nothing is selected, so removing does nothing.
         page.EthernetInterfaceIndex = -1;
         page.RemoveConnection();
         Assert.That(prefs.EthernetInfo.Count, Is.EqualTo(1), "nothing selected");
      }

      [Test]
      public void ProxyInfoParser_KeepsEachAddressOnce_OnTheHiQnetPortUnlessGiven()
      {
         var parser = new ProxyInfoParser();
         string msg;
         int kept = parser.ParseProxyInfo(new List<string> { "10.0.0.1", "10.0.0.1:3804", "10.0.0.1:4000", "0.0.0.0", "0.0.0.0", "10.0.1", "10.0.0.2:0", "host:80" }, out msg);

         Assert.That(kept, Is.EqualTo(3));
         Assert.That(parser.GenerateProxyInfo(), Is.EqualTo(new[] { "10.0.0.1:3804", "10.0.0.1:4000", "0.0.0.0:3804" }));
         Assert.That(msg.Split('\n').Length, Is.EqualTo(5));
         Assert.That(msg, Does.Contain("10.0.0.1:3804 is listed more than once"));
         Assert.That(msg, Does.Contain("10.0.1 is not a valid address"));

         // Input with nothing rejected leaves the message empty.
         Assert.That(parser.ParseProxyInfo(new List<string> { "10.0.0.9" }, out msg), Is.EqualTo(1));
         Assert.That(msg, Is.Empty);
      }

      [Test]
      public void StaticRoutes_AreWrittenAndReadBack_AndNoRoutesRemoveTheFile()
      {
         // A unique temporary folder per run keeps parallel or repeated runs apart.
         string file = Path.Combine(Path.GetTempPath(), "routes-" + Guid.NewGuid().ToString("N"), "StaticRoutes.xml");
         var routes = StaticRouteCollection.GetInstance();
         routes.WriteStaticRoutesToDisk(new List<IStaticRouteItem> { new StaticRouteItem("10.0.0.7", true), new StaticRouteItem("10.0.0.8", false) }, file);
         // The expected read-back holds only the two written routes, so the reader skips all three
         // appended lines.
         File.AppendAllText(file, Environment.NewLine + "; a comment" + Environment.NewLine + "10.0.0.7 0" + Environment.NewLine + "10.0.0.9");

         var read = routes.ReadStaticRoutesFromFileOnDisk(file);
         Assert.That(read.Select(r => r.IP + "=" + r.IsActive), Is.EqualTo(new[] { "10.0.0.7=True", "10.0.0.8=False" }));
         Assert.That(read[0].EP, Is.EqualTo(new IPEndPoint(IPAddress.Parse("10.0.0.7"), StaticRouteItem.HIQNET_PORT)));
         // An unparsable address yields an endpoint on IPAddress.None instead of throwing.
         Assert.That(new StaticRouteItem("not an address", true).EP.Address, Is.EqualTo(IPAddress.None));

         // Writing an empty list deletes the file, and reading a missing file gives an empty list.
         routes.WriteStaticRoutesToDisk(new List<IStaticRouteItem>(), file);
         Assert.That(File.Exists(file), Is.False);
         Assert.That(routes.ReadStaticRoutesFromFileOnDisk(file), Is.Empty);
         // Directory.Delete without recursion needs the folder to be empty, which the file removal
         // above ensures.
         Directory.Delete(Path.GetDirectoryName(file));
      }

      [Test]
      public void ProxiesAndRoutesPage_KeepsBothListsInStep_AndMovesTheSelectionToANeighbour()
      {
         var prefs = new PMPreferences();
         prefs.EthernetInfo.Add("10.0.0.5\t02-00-00-00-00-05\tStatic\tA\tFirst");
         prefs.ProxyInfo.AddRange(new IProxyInfo[] { new ProxyInfo("10.0.0.1:3804", true), new ProxyInfo("10.0.0.2:3804", true), new ProxyInfo("10.0.0.3:3804", true) });
         var page = new ProxiesStaticRoutesSettingsViewModel(Options(prefs).Object, new Mock<IDiscoveryManager>().Object, new ProxyInfoParser());

         // Removing the last item moves the selection to the one before it.
         page.CurrentlySelectedProxyConnection = page.ProxyConnections[2];
         page.RemoveProxyConnection();
         Assert.That(page.CurrentlySelectedProxyConnection, Is.SameAs(prefs.ProxyInfo[1]), "past the end: the one before");
         // Removing the first item moves the selection to the item that takes its place.
         page.CurrentlySelectedProxyConnection = page.ProxyConnections[0];
         page.RemoveProxyConnection();
         Assert.That(page.CurrentlySelectedProxyConnection.IPAddressWithPort, Is.EqualTo("10.0.0.2:3804"), "the one that moved up");
         Assert.That(prefs.ProxyInfo, Is.EqualTo(page.ProxyConnections));

         page.AddStaticRoute();
         Assert.That(page.StaticRoutes.Single().IP, Is.EqualTo("0.0.0.0"));
         Assert.That(prefs.StaticRoutes, Is.EqualTo(page.StaticRoutes));
         Assert.That(page.CanRemoveStaticRoute, Is.True);
         Assert.That(page.ValidatePage(), Is.True);
      }

      [Test]
      public void ProxiesAndRoutesPage_RemovingAfterTheLastRouteWentAndDiscoveryRefilledTheList_KeepsTheList()
      {
         var prefs = new PMPreferences();
         prefs.EthernetInfo.Add("10.0.0.5\t02-00-00-00-00-05\tStatic\tA\tFirst");
         var found = Mock.Of<IDetectedNode>(n => n.ClassID == 1 && n.NetInfo == Mock.Of<ITCPNetInfo>(t => t.IpAddress == IPAddress.Parse("10.0.0.20")));
         var page = new ProxiesStaticRoutesSettingsViewModel(Options(prefs).Object, Mock.Of<IDiscoveryManager>(d => d.OnlineNodeList == new[] { found }), new ProxyInfoParser());

         page.AddStaticRoute();
         // This leaves the route list empty, then AutoPopulateWithDiscoveredDevices refills it
         // from discovery. The second remove keeps that single route and selects it.
         page.RemoveStaticRoute();
         page.AutoPopulateWithDiscoveredDevices();
         page.RemoveStaticRoute();
         Assert.That(page.StaticRoutes.Single().IP, Is.EqualTo("10.0.0.20"));
         Assert.That(page.CurrentlySelectedStaticRoute, Is.SameAs(page.StaticRoutes[0]));
      }
   }
}
