namespace Foundation.Interfaces
{
    /// <summary>
    /// Creates the pieces a device's event-log import needs. The downloader and the importer are
    /// handed out as object, since their types live above this layer; callers cast them.
    /// </summary>
    public interface IFTPClientFactory
    {
        object CreateEventLogDownloader();
        ILogEvents CreateLogEvents();
        object CreateImportRALRAREXEventLog();
    }
}
