/*
 * Opens each of the four menu entries and expects the matching form type, as an MDI child of main,
 * with no message shown. Sales and purchases share BillListForm and differ by Strtable.
 */
using lag.torberex.cwgl;
using lag.torberex.pub;
using Xunit;

namespace lag.torberex.Tests
{
	public class MainWindowTests : UiTest
	{
		[Fact]
		public void MenuOpensEachScreenAsChild()
		{
			Assert.Equal("SellMaster", Assert.IsType<BillListForm>(Menu("销售单据")).Strtable);
			Assert.Equal("PurchaseMaster", Assert.IsType<BillListForm>(Menu("采购单据")).Strtable);
			Assert.IsType<PriceAdjustForm>(Menu("商品调价"));
			Assert.IsType<ProfitQueryForm>(Menu("毛利查询"));
			Assert.Equal(4, main.MdiChildren.Length);
			Assert.All(main.MdiChildren, f => Assert.Same(main, f.MdiParent));
			Assert.Empty(messages);
		}
	}
}
