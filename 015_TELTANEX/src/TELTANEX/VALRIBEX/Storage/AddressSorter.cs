/*
 * Sorts address strings in numeric order, parsing each one through the shared Presets.DevicePreset
 * service.
 */
using EventLog;
using Foundation;
using Foundation.Interfaces;
using System.Data.SqlServerCe;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using System.Collections;
using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Storage
{
    public class AddressSorter : IComparer
    {
        #region IComparer Members

        int IComparer.Compare(object x, object y)
        {
            ushort xAddr = 0;
            ushort yAddr = 0;

            Presets.DevicePreset.GetNodeAddressFromString(x as string, out xAddr);
            Presets.DevicePreset.GetNodeAddressFromString(y as string, out yAddr);


           // The ushorts promote to int, so the subtraction cannot overflow: addresses 5 and 300
           // give -295, which puts 5 first.
           return xAddr - yAddr;
        }

        #endregion
    }


}
