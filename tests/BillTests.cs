using System.Data;
using System.Linq;
using System.Windows.Forms;
using lag.torberex.pub;
using Xunit;

namespace lag.torberex.Tests
{
	public class BillTests : UiTest
	{
		static string[] Numbers(BillListForm list)
		{
			return list.Data.Tables["Master"].Rows.Cast<DataRow>().Select(r => (string)r["单据号"]).ToArray();
		}

		[Fact]
		public void ListShowsBillsByStateAndRefreshes()
		{
			Sql("insert into SellMaster(单据号,日期,客户,单据状态) values ('S1','2026-12-01','甲','未记帐'), ('S2','2026-12-02','乙','已记帐')");
			var list = (BillListForm)Menu("销售单据");
			Assert.Equal(new[] { "S1" }, Numbers(list));

			Get<ComboBox>(list, "cbstate").SelectedIndex = 1;
			Pump();
			Assert.Equal(new[] { "S2" }, Numbers(list));
			Assert.False(Get<Button>(list, "btjz").Enabled);
			Assert.False(Get<Button>(list, "btdel").Enabled);

			Sql("insert into SellMaster(单据号,日期,单据状态) values ('S3','2026-12-03','已记帐')");
			Click(list, "btref");
			Assert.Equal(new[] { "S2", "S3" }, Numbers(list).OrderBy(n => n));
			Assert.Empty(messages);
		}
	}
}
