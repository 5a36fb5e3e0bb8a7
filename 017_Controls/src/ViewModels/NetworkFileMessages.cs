namespace Controls.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// One design file found on the device network, as the open/remove dialog lists it.
    /// </summary>
    public class NetworkDesignFileInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// Key of the file's node header at the network venue collector.
        /// </summary>
        public Guid Uniquer { get; set; }

        /// <summary>
        /// True when the copy is held by a Contrio server.
        /// </summary>
        public bool IsContrioServer { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Published when the collection of design files on the network has finished.
    /// </summary>
    public class LoadVenueFileListFromNetworkResponse
    {
        public List<NetworkDesignFileInfo> DesignFiles { get; set; }

        /// <summary>
        /// Backup copies, keyed by design file name.
        /// </summary>
        public Dictionary<string, List<NetworkDesignFileInfo>> BackupDesignFiles { get; set; }
    }

    /// <summary>
    /// Published when a design file read from the network has arrived, failed or was canceled.
    /// </summary>
    public class LoadVenueFileFromNetworkResponse
    {
        public Stream DesignFile { get; set; }

        public string DesignFileName { get; set; }

        public bool Canceled { get; set; }
    }

    /// <summary>
    /// Published once a design file from the network has been opened as the venue.
    /// </summary>
    public class NetworkFileLoadedMessage
    {
        public string FileName { get; set; }
    }
}
