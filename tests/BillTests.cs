/*
 * Drives the sales and purchase bill screens through the UiTest helpers and checks each result on
 * the forms, in the database and in messages. Tests seed rows with Sql, open a list from the main
 * menu and click buttons by control name. A list's bills are read from its Master table, and an
 * entry's lines from the DataTable behind its grid. A dialog that a click opens is handled by the
 * callback given to Answer just before that click.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using lag.torberex.pub;
using Xunit;

namespace lag.torberex.Tests
{
	public class BillTests : UiTest
	{
		static string[] Numbers(BillListForm list)
		{
			// Reads the Master table rather than the grid, so the result keeps the table's order
			// whatever the grid is sorted by. Tests that depend on order sort the result
			// themselves.
			return list.Data.Tables["Master"].Rows.Cast<DataRow>().Select(r => (string)r["单据号"]).ToArray();
		}

		static DataTable Lines(Form entry)
		{
			// The cast expects the entry grid to be bound straight to a DataTable; a DataView as
			// source would throw InvalidCastException.
			return (DataTable)Get<DataGrid>(entry, "dg").DataSource;
		}

		Form Open(BillListForm list, string button)
		{
			Click(list, button);
			return main.ActiveMdiChild;
		}

		void Pick(Form entry, string code, Action<Form> answer)
		{
			Get<TextBox>(entry, "tb_code").Text = code;
			// Answer comes before the click because the picker that bt_find opens is handled by
			// that callback, not by code after the click.
			Answer(answer);
			Click(entry, "bt_find");
		}

		static void Ok(Form picker)
		{
			Click(picker, "btenter");
		}

		/// <summary>Clicks the header of a grid's column, which sorts the grid by it.</summary>
		static void SortBy(DataGrid dg, int column)
		{
			Pump();
			// The point cell.X + 5, cell.Y - 5 lies five pixels above the first row's cell of that
			// column, inside its header. Pump runs first so the grid has laid out and the bounds
			// are current.
			var cell = dg.GetCellBounds(0, column);
			Raise(dg, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y - 5, 0));
		}

		/// <summary>A sale S1 (2 x A100 at 15, 1 x B200 at 30) and a purchase P1 (5 x A100 at 8), both in the given state.</summary>
		static void SeedBills(string state)
		{
			// Both detail inserts point at 单据ID 1, so the master tables must be empty and must
			// give their first row ID 1.
			Sql("insert into SellMaster(单据号,日期,客户,单据状态) values ('S1','2026-12-01','甲',@p0)", state);
			Sql("insert into SellDetail(单据ID,产品编码,数量,单价) values (1,'A100',2,15), (1,'B200',1,30)");
			Sql("insert into PurchaseMaster(单据号,日期,供应商,单据状态) values ('P1','2026-12-01','甲厂',@p0)", state);
			Sql("insert into PurchaseDetail(单据ID,产品编码,数量,单价) values (1,'A100',5,8)");
		}

		[Fact]
		public void ListShowsBillsByStateAndRefreshes()
		{
			Sql("insert into SellMaster(单据号,日期,客户,单据状态) values ('S1','2026-12-01','甲','未记帐'), ('S2','2026-12-02','乙','已记帐')");
			var list = (BillListForm)Menu("销售单据");
			Assert.Equal(new[] { "S1" }, Numbers(list));

			// Index 0 lists unposted bills and index 1 lists posted ones; while posted bills show,
			// 记帐 and delete are disabled.
			Get<ComboBox>(list, "cbstate").SelectedIndex = 1;
			Pump();
			Assert.Equal(new[] { "S2" }, Numbers(list));
			Assert.False(Get<Button>(list, "btjz").Enabled);
			Assert.False(Get<Button>(list, "btdel").Enabled);

			// S3 is inserted after the list has loaded, so it must appear only through btref.
			Sql("insert into SellMaster(单据号,日期,单据状态) values ('S3','2026-12-03','已记帐')");
			Click(list, "btref");
			Assert.Equal(new[] { "S2", "S3" }, Numbers(list).OrderBy(n => n));
			Assert.Empty(messages);
		}

		[Fact]
		public void ListWithoutTheDatabaseShowsTheErrorAndRecovers()
		{
			SeedBills("未记帐");
			BillListForm list = null;
			Offline(() =>
			{
				list = (BillListForm)Menu("销售单据");
				Click(list, "btedit");
				Get<ComboBox>(list, "cbstate").SelectedIndex = 1;
			});
			Assert.Equal(2, messages.Count);
			// Once the database is back, btref and a switch to index 0 must still load S1, so a
			// failed load must leave the list usable.
			Click(list, "btref");
			Get<ComboBox>(list, "cbstate").SelectedIndex = 0;
			Pump();
			Assert.Equal(new[] { "S1" }, Numbers(list));
		}

		[Fact]
		public void ButtonsTakeTheBillSelectedInASortedList()
		{
			Sql("insert into SellMaster(单据号,日期,单据状态) values ('S2','2026-12-02','未记帐'), ('S1','2026-12-01','未记帐')");
			var list = (BillListForm)Menu("销售单据");
			// The inserts put S2 first, but after sorting by column 1 S1 is on top. Look, edit and
			// 记帐 must therefore take the bill at the grid's current row, not table row 0.
			SortBy(Get<DataGrid>(list, "dg"), 1);
			Assert.Equal("S1", Get<TextBox>(Open(list, "btlook"), "tb_单据号").Text);
			main.ActiveMdiChild.Close();
			Assert.Equal("S1", Get<TextBox>(Open(list, "btedit"), "tb_单据号").Text);
			main.ActiveMdiChild.Close();
			Click(list, "btjz");
			Assert.Equal("已记帐", Sql("select 单据状态 from SellMaster where 单据号='S1'"));

			Sql("insert into SellMaster(单据号,日期,单据状态) values ('S0','2026-12-03','未记帐')");
			Click(list, "btref");
			SortBy(Get<DataGrid>(list, "dg"), 1);
			// Delete must remove S0 and leave S1 S2, so after the refresh and a new sort S0 is the
			// bill on top.
			Click(list, "btdel");
			Assert.Equal("S1 S2", Sql("select string_agg(单据号,' ' order by 单据号) from SellMaster"));
		}

		[Fact]
		public void AddSalesAndPurchaseBillsWithTwoLines()
		{
			var sale = Open((BillListForm)Menu("销售单据"), "btadd");
			Get<TextBox>(sale, "tb_单据号").Text = "S9";
			Pick(sale, "A1", Ok);
			Pick(sale, "B2", Ok);
			Assert.Equal("15.00", Lines(sale).Rows[0]["单价"]);
			Lines(sale).Rows[0]["数量"] = "3";
			Click(sale, "bt_save");

			var purchase = Open((BillListForm)Menu("采购单据"), "btadd");
			Get<TextBox>(purchase, "tb_供应商").Text = "甲厂";
			Pick(purchase, "A1", Ok);
			Pick(purchase, "B2", Ok);
			Lines(purchase).Rows[0]["单价"] = "8";
			Lines(purchase).Rows[1]["单价"] = "16";
			Click(purchase, "bt_save");

			Assert.Equal(new[] { "单据已保存。", "单据已保存。" }, messages);
			// 75 = 3 × 15 for the first line plus 1 × 30 for the second, and 24 = 1 × 8 + 1 × 16,
			// so a picked line starts at quantity 1.
			Assert.Equal(75m, Sql("select sum(d.数量*d.单价) from SellDetail d join SellMaster m on m.ID=d.单据ID where m.单据号='S9' and m.单据状态='未记帐'"));
			Assert.Equal(24m, Sql("select sum(d.数量*d.单价) from PurchaseDetail d join PurchaseMaster m on m.ID=d.单据ID where m.供应商='甲厂' and m.单据状态='未记帐'"));
			Assert.Equal(2L, Sql("select count(*) from PurchaseDetail"));
		}

		[Fact]
		public void EditUnpostedBillSavesHeaderAndLines()
		{
			SeedBills("未记帐");
			var entry = Open((BillListForm)Menu("销售单据"), "btedit");
			Assert.Equal("甲", Get<TextBox>(entry, "tb_客户").Text);
			Assert.Equal(2, Lines(entry).Rows.Count);
			Get<TextBox>(entry, "tb_客户").Text = "乙";
			Lines(entry).Rows[0]["数量"] = "4";
			// The deleted line must also go from SellDetail, leaving only A100 with quantity 4.
			Lines(entry).Rows[1].Delete();
			Click(entry, "bt_save");

			Assert.Equal("乙", Sql("select 客户 from SellMaster where ID=1"));
			Assert.Equal("A100 4", Sql("select string_agg(产品编码||' '||数量, ',') from SellDetail where 单据ID=1"));
			Assert.Equal(1L, Sql("select count(*) from SellMaster"));
		}

		[Fact]
		public void EditOfPostedBillIsRefused()
		{
			SeedBills("已记帐");
			var list = (BillListForm)Menu("采购单据");
			Get<ComboBox>(list, "cbstate").SelectedIndex = 1;
			Pump();
			Click(list, "btedit");
			Assert.Equal(new[] { "单据已经记帐，不能修改。" }, messages);
			// Only the list stays open; no entry form was opened for the posted bill.
			Assert.Single(main.MdiChildren);
		}

		[Fact]
		public void ViewByButtonAndDoubleClickIsReadOnly()
		{
			SeedBills("未记帐");
			var list = (BillListForm)Menu("销售单据");
			var entry = Open(list, "btlook");
			Assert.True(Get<TextBox>(entry, "tb_客户").ReadOnly);
			Assert.False(Get<Button>(entry, "bt_save").Enabled);
			Assert.True(Get<DataGrid>(entry, "dg").ReadOnly);
			Assert.Equal(new[] { "A100", "B200" }, Lines(entry).Rows.Cast<DataRow>().Select(r => r["产品编码"]));
			entry.Close();
			Pump();

			Raise(Get<DataGrid>(list, "dg"), "OnDoubleClick");
			Assert.True(Get<TextBox>(main.ActiveMdiChild, "tb_单据号").ReadOnly);
			Assert.Equal("S1", Get<TextBox>(main.ActiveMdiChild, "tb_单据号").Text);
		}

		[Fact]
		public void PostMovesStockAndState()
		{
			SeedBills("未记帐");
			Sql("insert into productstock(产品编码,库存数量) values ('A100',10)");
			var sales = (BillListForm)Menu("销售单据");
			Click(sales, "btjz");
			Assert.Empty(Numbers(sales));
			// A100 goes from 10 to 10 − 2 = 8. B200 has no stock row and ends at −1. The purchase
			// then adds 5 to A100, giving 13.
			Assert.Equal(8L, Sql("select sum(库存数量) from productstock where 产品编码='A100'"));
			Assert.Equal(-1L, Sql("select sum(库存数量) from productstock where 产品编码='B200'"));

			Click((BillListForm)Menu("采购单据"), "btjz");
			Assert.Equal(13L, Sql("select sum(库存数量) from productstock where 产品编码='A100'"));
			Assert.Equal("已记帐 已记帐", Sql("select s.单据状态||' '||p.单据状态 from SellMaster s, PurchaseMaster p"));
			Assert.Empty(messages);
		}

		[Fact]
		public void DeleteRemovesUnpostedBillWithItsLines()
		{
			SeedBills("未记帐");
			var sales = (BillListForm)Menu("销售单据");
			Click(sales, "btdel");
			Assert.Empty(Numbers(sales));
			Click((BillListForm)Menu("采购单据"), "btdel");
			// Each list's delete must take the bill's lines with it, so all four counts add up to
			// 0.
			Assert.Equal(0L, Sql("select (select count(*) from SellMaster)+(select count(*) from SellDetail)+(select count(*) from PurchaseMaster)+(select count(*) from PurchaseDetail)"));
		}

		[Fact]
		public void ColumnChooserHidesAndShowsColumns()
		{
			var list = (BillListForm)Menu("销售单据");
			Func<string[]> shown = () =>
			{
				var style = (DataGridTableStyle)typeof(DataGrid).GetProperty("CurrentTableStyle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<DataGrid>(list, "dg"));
				return style.GridColumnStyles.Cast<DataGridColumnStyle>().Select(c => c.MappingName).ToArray();
			};
			Assert.Contains("客户", shown());
			Answer(f =>
			{
				var clb = Get<CheckedListBox>(f, "clb");
				// Ten columns start checked. Unchecking 客户 leaves 9 shown, and the second chooser
				// must remember that 客户 was off.
				Assert.Equal(10, clb.CheckedItems.Count);
				clb.SetItemChecked(clb.Items.IndexOf("客户"), false);
				Click(f, "btok");
			});
			Click(list, "btchoose");
			Assert.DoesNotContain("客户", shown());
			Assert.Equal(9, shown().Length);

			Answer(f =>
			{
				var clb = Get<CheckedListBox>(f, "clb");
				Assert.False(clb.GetItemChecked(clb.Items.IndexOf("客户")));
				clb.SetItemChecked(clb.Items.IndexOf("客户"), true);
				Click(f, "btok");
			});
			Click(list, "btchoose");
			Assert.Contains("客户", shown());
		}

		[Fact]
		public void PickerReturnsTheClickedProductOrRetry()
		{
			var entry = Open((BillListForm)Menu("销售单据"), "btadd");
			Pick(entry, "", f =>
			{
				var dg = Get<DataGrid>(f, "dg");
				// Row 1 of the unfiltered picker is B200, and clicking a row picks it at once.
				dg.CurrentRowIndex = 1;
				Raise(dg, "OnClick");
			});
			Assert.Equal("B200", Lines(entry).Rows[0]["产品编码"]);

			Pick(entry, "ZZ", Ok);
			Assert.Single(Lines(entry).Rows);
			Assert.Equal(new[] { "没有找到编码含有“ZZ”的商品。" }, messages);

			Sql("insert into product(编码,品名) values ('A050','袜子')");
			Pick(entry, "", f =>
			{
				var dg = Get<DataGrid>(f, "dg");
				// A050 was inserted last, yet after sorting it is the current row on top, so the
				// picker must take the sorted row.
				SortBy(dg, 1);
				Raise(dg, "OnClick");
			});
			Assert.Equal("A050", Lines(entry).Rows[1]["产品编码"]);
			// While offline, the pick adds no line and gives the third message.
			Offline(() => Pick(entry, "A1", Ok));
			Assert.Equal(2, Lines(entry).Rows.Count);
			Assert.Equal(3, messages.Count);
		}

		[Fact]
		public void SaveRefusesLineWithoutProductOrQuantity()
		{
			var entry = Open((BillListForm)Menu("销售单据"), "btadd");
			// Values go in column order with an empty product; the line numbers in the messages
			// count from 1.
			Lines(entry).Rows.Add("", "", "1", "5");
			Click(entry, "bt_save");
			Lines(entry).Rows[0]["产品编码"] = "A100";
			Lines(entry).Rows[0]["数量"] = "两件";
			Click(entry, "bt_save");
			Assert.Equal(new[] { "第1行没有选择商品。", "第1行的数量不是数字。" }, messages);
			Assert.Equal(0L, Sql("select count(*) from SellMaster"));
		}
	}
}
