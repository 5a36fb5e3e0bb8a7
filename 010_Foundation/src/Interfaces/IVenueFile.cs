/*
 * Loads and saves the venue file through FileIO; one Load overload can load a template, and every
 * load and save returns a bool.
 */
namespace Foundation.Interfaces
{
    public interface IVenueFile
    {
        PMShell.IVenueFileIO FileIO { get; }
        string FileName { get; set; }
        bool Load();
        bool Load(string fileName, bool loadingTemplate = false);
        bool Save();
        bool SaveAs();
    }
}
