/*
 * Describes a binary file to send: its bytes, an FTP name, a site command, a path, a version and
 * an approximate time.
 */
namespace Foundation.Interfaces
{
    public interface IBinFile
    {
        int ApproximateTime { get; }
        byte[] File { get; set; }
        string FTPName { get; }
        string SiteCommand { get; }
        string Pathname { get; }
        string Version { get; }
    }
}
