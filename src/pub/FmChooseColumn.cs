using System;
using System.Windows.Forms;

namespace lag.torberex.pub
{
	/// <summary>
	/// Picks the columns that a bill list shows.
	/// </summary>
	public class FmChooseColumn : System.Windows.Forms.Form
	{
		public BillListForm FmFront;
		public int IntColumn;
		public System.Windows.Forms.CheckedListBox clb=new CheckedListBox();
	}
}
