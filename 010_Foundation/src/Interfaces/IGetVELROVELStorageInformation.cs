/*
 * Returns a list of band strings for a device given its vdID.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IGetVELROVELStorageInformation
    {
        List<string> GetDeviceBands(int vdID);
    }
}
