/*
 * Starts and stops the network, reports whether it is active, can go offline and holds an
 * online-mode flag; Startup is told whether this is the first application instance running.
 */
using System;

namespace Foundation.Interfaces
{
    public interface INetworkInitializer
    {
        bool Startup(bool firstAppRunning);
        void StartNetwork();
        bool Shutdown();
        bool StopNetwork();
        bool IsNetworkActive();
        void GoOffline();

        Boolean OnlineMode { get; set; }
    }
}
