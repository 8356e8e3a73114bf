using System;
using System.Data;

namespace lag.torberex.xsgl
{
	/// <summary>
	/// 销售单: a sales bill in SellMaster with its lines in SellDetail.
	/// </summary>
	public class SalesEntryForm : lag.torberex.pub.BillEntryForm
	{
		/// <summary>
		/// The product that Fmproductserch hands back for StrType "xsgl".
		/// </summary>
		public static DataRow dr;

		public SalesEntryForm(int id,string mode) : base("SellMaster","SellDetail","xsgl",id,mode)
		{
			this.Text="销售单";
		}

		protected override DataRow Picked
		{
			get {return dr;}
		}
	}
}
