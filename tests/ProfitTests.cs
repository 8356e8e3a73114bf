using System.Windows.Forms;
using Xunit;

namespace lag.torberex.Tests
{
	public class ProfitTests : UiTest
	{
		[Fact]
		public void ServerErrorReachesTheFormsMessageBox()
		{
			var query = Menu("毛利查询");
			Get<TextBox>(query, "tb_cbjstart").Text = "abc";
			Click(query, "button1");
			Assert.Contains(messages, m => m.Contains("invalid input syntax for type numeric"));
		}
	}
}
