/*
 * Holds one recorded state-variable value: object address, SVID, numeric type code and text form
 * (base64 for byte data).
 */
using System;

using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class PresetSVData : IPresetSVData
    {
        public UInt32 ObjAddr { get; set; }
        public UInt16 SVID { get; set; }
        public Int32 DataType { get; set; }
        public String StringValue { get; set; }
    }
}
