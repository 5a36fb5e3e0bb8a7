/*
 * Mutable holder for one data block: its data type, a size and float samples.
 */
using Foundation.Interfaces;

namespace Measurement
{
  public class DataBlockStructure : IDataBlockStructure
  {
    public Foundation.SAPI_DATA_TYPE DataType { get; set; }
    public int Size { get; set; }
    public float[] Data { get; set; }
  }
}
