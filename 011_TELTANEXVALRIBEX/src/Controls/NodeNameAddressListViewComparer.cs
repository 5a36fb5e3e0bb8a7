using System;
using System.Collections;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// Sorts list view items by the numeric address in front of the colon,
	/// falling back to a text comparison.
	/// </summary>
	public class NodeNameAddressListViewComparer : IComparer
	{
		/// <summary>
		/// Index of the subitem whose text is compared, 0 by default.
		/// </summary>
		int col;

		public NodeNameAddressListViewComparer()
		{
			col = 0;
		}

		public NodeNameAddressListViewComparer(int column)
		{
			col = column;
		}
		
		public int Compare(object x, object y)
		{
			try 
			{
				// Only the text before the first colon is read. Text with no colon is used as a
				// whole.
				string[]  one  = ((ListViewItem)x).SubItems[col].Text.Split(new char[] {':'});
				string[]  two = ((ListViewItem)y).SubItems[col].Text.Split(new char[] {':'});
				// Text that is blank, not a number, or above 65535 throws, which sends the pair to
				// the text comparison.
				UInt16  oneN = System.Convert.ToUInt16(one[0].Trim());
				UInt16  twoN = System.Convert.ToUInt16(two[0].Trim());

				if(oneN < twoN) 
					return -1; 
				else if(oneN == twoN) 
					return 0;
				else 
					return 1;
			}
			catch
			{
				// Fallback: the full subitem text is compared with the current culture.
				return String.Compare(((ListViewItem)x).SubItems[col].Text,((ListViewItem)y).SubItems[col].Text);
			}
		}
	}
}
