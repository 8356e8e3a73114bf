/*
 * Seeds sales bills, runs the profit query for December 2026 from the main menu, and checks the
 * ProfitDetailForm grouped by product and by bill. It also checks that a server error reaches
 * messages.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using lag.torberex.cwgl;
using Xunit;

namespace lag.torberex.Tests
{
	public class ProfitTests : UiTest
	{
		static string[] Rows(Form detail)
		{
			var table = ((DataView)Get<DataGrid>(detail, "dg").DataSource).ToTable();
			// Rows are joined into strings and sorted, so the grid's own order does not matter.
			return table.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).OrderBy(r => r).ToArray();
		}

		Form Query(string price)
		{
			var query = Menu("毛利查询");
			Get<DateTimePicker>(query, "dt_start").Value = new DateTime(2026, 12, 1);
			Get<DateTimePicker>(query, "dt_end").Value = new DateTime(2026, 12, 31);
			Get<TextBox>(query, "tb_cbjstart").Text = price;
			Click(query, "button1");
			// SingleOrDefault gives null when the query opened no detail form, as after an error.
			return main.MdiChildren.OfType<ProfitDetailForm>().SingleOrDefault();
		}

		[Fact]
		public void ProfitOfPostedSalesWithinTheDatesByProductAndByBill()
		{
			Sql("insert into SellMaster(单据号,日期,备注,单据状态) values ('S1','2026-12-02','','已记帐'), ('S2','2026-12-03','','已记帐'), " +
				"('S3','2026-11-20','','已记帐'), ('S4','2026-12-04','','未记帐')");
			Sql("insert into SellDetail(单据ID,产品编码,数量,单价) values (1,'A100',2,15), (1,'B200',1,30), (2,'A100',3,15), (3,'A100',10,15), (4,'A100',7,15)");
			var detail = Query("0");
			// Three lines qualify: S1's two and S2's one. S3 falls before the dates and S4 is
			// unposted.
			Assert.Equal(3, Rows(detail).Length);

			foreach (var box in new[] { "cb_rq", "cb_djh", "cb_bz" })
				Get<CheckBox>(detail, box).Checked = false;
			Assert.False(Get<Button>(detail, "bt_rq").Enabled);
			Click(detail, "bt_bm");
			// The last field is (third − second) × fourth. A100's 2 + 3 = 5 units give (15 − 10) ×
			// 5 = 25.00, and B200 gives (30 − 20) × 1 = 10.00.
			Assert.Equal(new[] { "A100 10.00 15.00 5 25.00", "B200 20.00 30.00 1 10.00" }, Rows(detail));

			Get<CheckBox>(detail, "cb_djh").Checked = true;
			Click(detail, "bt_djh");
			Assert.Equal("单据号", ((DataView)Get<DataGrid>(detail, "dg").DataSource).Table.Columns[0].ColumnName);
			// By bill, A100 splits into S1's 2 × 5 = 10.00 and S2's 3 × 5 = 15.00.
			Assert.Equal(new[] { "S1 A100 10.00 15.00 2 10.00", "S1 B200 20.00 30.00 1 10.00", "S2 A100 10.00 15.00 3 15.00" }, Rows(detail));
			Assert.Empty(messages);
		}

		[Fact]
		public void ServerErrorReachesTheFormsMessageBox()
		{
			Query("abc");
			Assert.Contains(messages, m => m.Contains("invalid input syntax for type numeric"));
		}
	}
}
