/*
 * Opens a device file for a set of nodes, or saves one node to a device file.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IDeviceFileHandler
    {
        void OpenDeviceFile(IEnumerable<INode> nodes);
        void SaveDeviceFile(INode deviceToSave);
    }
}
