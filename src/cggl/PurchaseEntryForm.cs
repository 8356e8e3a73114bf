using System;
using System.Data;

namespace lag.torberex.cggl
{
	/// <summary>
	/// 采购单: a purchase bill in PurchaseMaster with its lines in PurchaseDetail.
	/// </summary>
	public class PurchaseEntryForm : lag.torberex.pub.BillEntryForm
	{
		/// <summary>
		/// The product that Fmproductserch hands back for StrType "cggl".
		/// </summary>
		public static DataRow dr;

		public PurchaseEntryForm(int id,string mode) : base("PurchaseMaster","PurchaseDetail","cggl",id,mode)
		{
			this.Text="采购单";
		}

		protected override DataRow Picked
		{
			get {return dr;}
		}
	}
}
