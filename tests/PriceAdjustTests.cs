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
		/// Then the last row is clicked: the grid's current row and the form's position in the
		/// table must follow.
		/// </summary>
		static DataTable Shown(Form form)
		{
			var dg = Get<DataGrid>(form, "dg");
			var table = (DataTable)dg.DataSource;
			if (table.Rows.Count > 0)
			{
				int last = table.Rows.Count - 1;
				dg.Focus();
				Pump();
				dg.GetCellBounds(last, 0);
				dg.CurrentCell = new DataGridCell(last, 0);
				Pump();
				Assert.Equal(last, dg.CurrentRowIndex);
				Assert.Equal(last, form.BindingContext[table].Position);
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

		[Fact]
		public void LoadWithoutTheDatabaseShowsTheErrorAndShowAllRecovers()
		{
			Sql("insert into tjd(编码,原采购价,现采购价,库存数量,调价盈亏,日期) values ('A100',10,12,40,80,'2026-12-05')");
			Form list = null;
			Offline(() => list = Menu("商品调价"));
			Assert.Single(messages);
			Click(list, "button1");
			Assert.Equal(new[] { "A100" }, Codes(list));
		}

		/// <summary>
		/// Opens 调价单 from 商品调价 on an empty tjd, finds nothing, then both products (A100's stock
		/// rows sum to 40, B200 has 7) and clicks the second one; gives its code.
		/// </summary>
		Form Adjustment(out Form list, out string code)
		{
			Sql("insert into productstock(产品编码,库存数量) values ('A100',10), ('A100',30), ('B200',7)");
			list = Menu("商品调价");
			Click(list, "bt_add");
			var edit = main.ActiveMdiChild;
			Get<TextBox>(edit, "tb_bm").Text = "Z9";
			Click(edit, "bt_ser");
			Get<TextBox>(edit, "tb_bm").Text = "0";
			Click(edit, "bt_ser");
			var table = Shown(edit);
			Assert.Equal(2, table.Rows.Count);
			code = (string)table.Rows[1]["编码"];
			Assert.Equal(code, Get<TextBox>(edit, "tb_bm2").Text);
			Assert.Equal(code == "A100" ? "10.00" : "20.00", Get<TextBox>(edit, "tb_cgj1").Text);
			Assert.Equal(code == "A100" ? "40" : "7", Get<TextBox>(edit, "tb_kc").Text);
			return edit;
		}

		[Fact]
		public void AdjustmentIsSavedAndSetsTheCostPrice()
		{
			Form list;
			string code;
			var edit = Adjustment(out list, out code);
			Get<TextBox>(edit, "tb_cgj2").Text = "12.5";
			Assert.Equal(code == "A100" ? "100.00" : "-52.50", Get<TextBox>(edit, "tb_tjyk").Text);
			Click(edit, "bt_save");

			Assert.Equal(new[] { "调价单已成功提交。" }, messages);
			Assert.Equal(code == "A100" ? "A100 10.00 12.50 40 100.00" : "B200 20.00 12.50 7 -52.50",
				Sql("select 编码||' '||原采购价||' '||现采购价||' '||库存数量||' '||调价盈亏 from tjd where 日期=current_date"));
			Assert.Equal(12.5m, Sql("select 成本价 from product where 编码=@p0", code));
			Click(list, "button1");
			Assert.Equal(new[] { code }, Codes(list));
		}

		[Fact]
		public void PriceThatIsNotANumberSavesNothing()
		{
			Form list;
			var edit = Adjustment(out list, out _);
			Get<TextBox>(edit, "tb_cgj2").Text = "abc";
			Click(edit, "bt_save");

			Assert.Equal(2, messages.Count);
			Assert.Equal(0L, Sql("select count(*) from tjd"));
			Assert.Equal(30m, Sql("select sum(成本价) from product"));
		}
	}
}
