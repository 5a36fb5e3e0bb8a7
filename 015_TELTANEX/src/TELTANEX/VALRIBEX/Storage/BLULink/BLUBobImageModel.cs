/*
 * Turns a 1-based slot number into two values: its group of eight, written as six binary digits
 * with one byte per digit, and its position from 1 to 8 within that group.
 */
using System.Linq;

namespace TELTANEX.VALRIBEX.Storage.BLULink
{
  public class BLUBobImageModel
  {
    private ushort _actualslotID;

    private byte[] _binaryValues;

    private ushort _slotArrangement;

    public BLUBobImageModel(ushort slotId)
    {
      this._actualslotID = (ushort)(slotId - 1);

      this.ImageArrangement();
    }

    public byte[] BinaryValues
    {
      get
      {
        return this._binaryValues;
      }
    }

    public string SlotArrangement
    {
      get
      {
        return $" , {this._slotArrangement}";
      }
    }

    private void ImageArrangement()
    {
      // For slotId 20, 19 / 8 = 2 gives {0,0,0,0,1,0}, and 19 % 8 + 1 = 4.
      ushort firstBinaryValue = (ushort)(System.Math.Abs(this._actualslotID / 8));
      this._binaryValues = System
          .Convert
          .ToString(firstBinaryValue, 2)
          .PadLeft(6, '0')
          .Select(c => byte.Parse(c.ToString()))
          .ToArray();
      this._slotArrangement = (ushort)(this._actualslotID % 8 + 1);
    }
  }
}
