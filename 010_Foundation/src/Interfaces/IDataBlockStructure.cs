/*
 * Declares a settable block of float data with a SAPI data type and a 32-bit size.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IDataBlockStructure
    {
        SAPI_DATA_TYPE DataType { get; set; }
        Int32 Size { get; set; }
        float[] Data { get; set; }
    }
}
