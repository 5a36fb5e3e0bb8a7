/*
 * Loads and saves an XML device file by file name; each method returns a bool.
 */
using Utilities;
using Foundation.Interfaces.Events.Messages;


namespace Foundation.Interfaces
{
    public interface ISupportLoadSaveDeviceFile
    {
        bool LoadXml(string fileName);
        bool SaveXml(string fileName);
    }
}
