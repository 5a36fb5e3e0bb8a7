/*
 * Holds one parameter value with its ID, data type, object address and index, and formats these
 * fields as a single line of text.
 */
namespace Foundation
{
	/// <summary>
	/// the name of a value to look for in the file.
	/// </summary>
	public class PARAM_VAL
	{
		public ushort SVID { get; set; }
		public eSvValueTypes SVDataType { get; set; }
		public object Val { get; set; }
		public uint ObjAddr { get; set; }
		public byte VdIndex { get; set; }

		public override string ToString()
		{
			var builder = new System.Text.StringBuilder();
			builder.Append("SVID: ");
			builder.Append(SVID.ToString());
			builder.Append(" ");
			builder.Append(SVDataType.ToString());
			builder.Append(" VD: ");
			builder.Append(VdIndex.ToString());
			builder.Append(" Obj: ");
			// Upper-case hex padded to at least six digits, so ObjAddr 0x1A2B prints as 001A2B;
			// longer values print in full.
			builder.Append(ObjAddr.ToString("X6"));
			// Val is optional; when it is null, the text ends after the object address.
			if (Val != null)
			{
				builder.Append(" ");
				builder.Append(Val.ToString());
			}
			return builder.ToString();
		}
	}
}
