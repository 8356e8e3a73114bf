using System;
using System.Windows.Forms;

namespace lag.torberex.cwgl
{
	/// <summary>
	/// The filter dialog of PriceAdjustForm.
	/// </summary>
	public class FilterForm : System.Windows.Forms.Form
	{
		public FilterForm(PriceAdjustForm owner)
		{
		}
	}
}
