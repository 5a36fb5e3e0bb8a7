/*
 * An application and startup dependency that loads, saves and resets preferences, disables and
 * enables networking, and handles proxy lists.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ISupportOptions : IApplicationDependency, IStartupDependency
    {
        IPreferences Prefs { get;}
        bool LoadPreferences(bool initNetworkPrefDefaults);
        bool SavePreferences();
        bool ResetPreferences();

        void NetworkConfigChanged(object sender);


        void DisableNetworking();
        void EnableNetworking();

        /// <summary>
        /// ReadProxiesFromDisk returns the list of proxies, while LoadProxiesFromDisk returns
        /// nothing.
        /// </summary>
        List<IProxyInfo> ReadProxiesFromDisk();
        void LoadProxiesFromDisk();

        bool NetworkingCurrentlyDisabled { get; }
        bool OkToStartNetworking { get; }
    }
}
