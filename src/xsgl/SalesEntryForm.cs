using System;
using System.Windows.Forms;

namespace lag.torberex.xsgl
{
	/// <summary>
	/// Entry form of one bill.
	/// </summary>
	public class SalesEntryForm : System.Windows.Forms.Form
	{
		public static System.Data.DataRow dr;
		public System.Windows.Forms.DateTimePicker tddate=new DateTimePicker();

		public SalesEntryForm(int id,string mode)
		{
		}

		public void loadend()
		{
		}
	}
}
