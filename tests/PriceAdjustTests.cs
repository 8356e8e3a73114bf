using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace lag.torberex.Tests
{
	public class PriceAdjustTests : UiTest
	{
		/// <summary>
		/// The grid's table; where it has rows, the grid is focused as a click does and gives the
		/// bounds of the last row's cell: both throw where the grid has not taken the table's rows.
		/// </summary>
		static DataTable Shown(Form form)
		{
			var dg = Get<DataGrid>(form, "dg");
			var table = (DataTable)dg.DataSource;
			if (table.Rows.Count > 0)
			{
				dg.Focus();
				Pump();
				dg.GetCellBounds(table.Rows.Count - 1, 0);
			}
			return table;
		}

		static string[] Codes(Form list)
		{
			return Shown(list).Rows.Cast<DataRow>().Select(r => (string)r["编码"]).ToArray();
		}

		[Fact]
		public void FilterThenShowAll()
		{
			var list = Menu("商品调价");
			Assert.Empty(Codes(list));
			Sql("insert into tjd(编码,原采购价,现采购价,库存数量,调价盈亏,日期) values " +
				"('A100',10,12,40,80,'2026-12-05'), ('B200',20,22,5,10,'2026-12-06'), ('A100',9,10,40,40,'2026-11-01')");
			Answer(f =>
			{
				Get<TextBox>(f, "tb_bm").Text = "A1";
				Get<DateTimePicker>(f, "dt_start").Value = new DateTime(2026, 12, 1);
				Get<DateTimePicker>(f, "dt_end").Value = new DateTime(2026, 12, 31);
				Click(f, "button1");
			});
			Click(list, "bt_find");
			Assert.Equal(new[] { "A100" }, Codes(list));
			Assert.Equal(12m, Shown(list).Rows[0]["现采购价"]);

			Click(list, "button1");
			Assert.Equal(3, Codes(list).Length);
			Assert.Empty(messages);
		}

		/// <summary>Opens 调价单 from 商品调价 on an empty tjd, finds nothing, then A100, whose stock rows sum to 40.</summary>
		Form Adjustment(out Form list)
		{
			Sql("insert into productstock(产品编码,库存数量) values ('A100',10), ('A100',30), ('B200',7)");
			list = Menu("商品调价");
			Click(list, "bt_add");
			var edit = main.ActiveMdiChild;
			Get<TextBox>(edit, "tb_bm").Text = "Z9";
			Click(edit, "bt_ser");
			Get<TextBox>(edit, "tb_bm").Text = "A1";
			Click(edit, "bt_ser");
			Assert.Equal("A100", Shown(edit).Rows[0]["编码"]);
			Assert.Equal("10.00", Get<TextBox>(edit, "tb_cgj1").Text);
			Assert.Equal("40", Get<TextBox>(edit, "tb_kc").Text);
			return edit;
		}

		[Fact]
		public void AdjustmentIsSavedAndSetsTheCostPrice()
		{
			Form list;
			var edit = Adjustment(out list);
			Get<TextBox>(edit, "tb_cgj2").Text = "12.5";
			Assert.Equal("100", Get<TextBox>(edit, "tb_tjyk").Text);
			Click(edit, "bt_save");

			Assert.Equal(new[] { "调价单已成功提交。" }, messages);
			Assert.Equal("A100 10.00 12.50 40 100.00", Sql("select 编码||' '||原采购价||' '||现采购价||' '||库存数量||' '||调价盈亏 from tjd where 日期=current_date"));
			Assert.Equal(12.5m, Sql("select 成本价 from product where 编码='A100'"));
			Click(list, "button1");
			Assert.Equal(new[] { "A100" }, Codes(list));
		}

		[Fact]
		public void PriceThatIsNotANumberSavesNothing()
		{
			Form list;
			var edit = Adjustment(out list);
			Get<TextBox>(edit, "tb_cgj2").Text = "abc";
			Click(edit, "bt_save");

			Assert.Equal(2, messages.Count);
			Assert.Equal(0L, Sql("select count(*) from tjd"));
			Assert.Equal(10m, Sql("select 成本价 from product where 编码='A100'"));
		}
	}
}
