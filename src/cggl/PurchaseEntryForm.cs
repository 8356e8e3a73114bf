using System;
using System.Windows.Forms;

namespace lag.torberex.cggl
{
	/// <summary>
	/// Entry form of one bill.
	/// </summary>
	public class PurchaseEntryForm : System.Windows.Forms.Form
	{
		public static System.Data.DataRow dr;
		public System.Windows.Forms.DateTimePicker tddate=new DateTimePicker();

		public PurchaseEntryForm(int id,string mode)
		{
		}

		public void loadend()
		{
		}
	}
}
