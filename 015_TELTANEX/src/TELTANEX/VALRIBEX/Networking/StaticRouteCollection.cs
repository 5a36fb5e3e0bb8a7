using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// A static route: a device address the router sends to directly instead of finding it by
    /// broadcast, and whether the route is used.
    /// </summary>
    public class StaticRouteItem : IStaticRouteItem
    {
        /// <summary>
        /// The HiQnet port, which every route reaches.
        /// </summary>
        public const int HIQNET_PORT = 3804;

        public StaticRouteItem(string ip, bool isActive)
        {
            IP = ip;
            IsActive = isActive;
        }

        /// <summary>
        /// Read from IP each time; text that is no address gives IPAddress.None.
        /// </summary>
        public IPEndPoint EP
        {
            get
            {
                IPAddress address;
                return new IPEndPoint(IPAddress.TryParse(IP, out address) ? address : IPAddress.None, HIQNET_PORT);
            }
        }

        public string IP { get; set; }
        public bool IsActive { get; set; }

        public override string ToString()
        {
            return IP;
        }
    }

    /// <summary>
    /// The static routes file, shared with the other programs of the network: one route a line,
    /// "address 0|1", ';' starting a comment. A named mutex keeps the programs from using it at the
    /// same time.
    /// </summary>
    public class StaticRouteCollection
    {
        private const string TELTANEX_STATIC_ROUTES_ACCESS = @"TELTANEX_StaticRoutesAccess";
        private static StaticRouteCollection _instance;

        public static StaticRouteCollection GetInstance()
        {
            return _instance ?? (_instance = new StaticRouteCollection());
        }

        public static string StaticRoutesFilePath
        {
            get { return Path.Combine(TeltaNexApplication.NetworkingFolderPath, "StaticRoutes.xml"); }
        }

        /// <summary>
        /// Reads the given file, or the shared one when fileName is null. A repeated address is
        /// read once; a missing file gives no routes.
        /// </summary>
        public List<IStaticRouteItem> ReadStaticRoutesFromFileOnDisk(string fileName)
        {
            fileName = fileName ?? StaticRoutesFilePath;
            var routes = new List<IStaticRouteItem>();
            using (var access = new Mutex(false, TELTANEX_STATIC_ROUTES_ACCESS))
            {
                access.WaitOne();
                try
                {
                    if (File.Exists(fileName))
                    {
                        foreach (string line in File.ReadAllLines(fileName))
                        {
                            string readLine = line.Trim();
                            if (readLine.StartsWith(";"))
                            {
                                continue;
                            }
                            string[] split = readLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                            if (split.Length >= 2 && !routes.Any(x => x.IP == split[0]))
                            {
                                routes.Add(new StaticRouteItem(split[0], split[1] == "1"));
                            }
                        }
                    }
                }
                finally
                {
                    access.ReleaseMutex();
                }
            }
            return routes;
        }

        /// <summary>
        /// Rewrites the given file, or the shared one when fileName is null. With no routes the
        /// file is deleted.
        /// </summary>
        public void WriteStaticRoutesToDisk(List<IStaticRouteItem> routes, string fileName)
        {
            fileName = fileName ?? StaticRoutesFilePath;
            using (var access = new Mutex(false, TELTANEX_STATIC_ROUTES_ACCESS))
            {
                access.WaitOne();
                try
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    if (routes.Count != 0)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                        var contents = new StringBuilder();
                        foreach (IStaticRouteItem route in routes)
                        {
                            contents.AppendFormat("{0} {1}", route.IP, Convert.ToUInt16(route.IsActive)).AppendLine();
                        }
                        File.WriteAllText(fileName, contents.ToString().Trim());
                    }
                }
                finally
                {
                    access.ReleaseMutex();
                }
            }
        }
    }
}
