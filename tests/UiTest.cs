using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using lag.torberex.cwgl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lag.torberex.Tests
{
	/// <summary>
	/// Drives the program as a user does: the main window and its menu, buttons by name, and the
	/// modal dialogs and message boxes they open. Message boxes are closed and their text recorded;
	/// other dialogs get the answers queued with Answer, in order. Each test starts on a database
	/// holding two products and nothing else.
	/// </summary>
	public abstract class UiTest : IDisposable
	{
		protected readonly Fm_main main = new Fm_main();
		protected readonly List<string> messages = new List<string>();
		readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
		readonly HashSet<Form> seen = new HashSet<Form>();
		readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 20 };

		protected UiTest()
		{
			Sql("truncate product, productstock, tjd, SellMaster, SellDetail, PurchaseMaster, PurchaseDetail restart identity cascade");
			Sql("insert into product(编码,货号,品名,类别,款式,颜色,尺码,供应商,成本价,零售价) values " +
				"('A100','H1','衬衫','上衣','长袖','白','L','甲厂',10,15), ('B200','H2','长裤','裤子','直筒','黑','M','乙厂',20,30)");
			watcher.Tick += Watch;
			watcher.Start();
			main.Show();
			Pump();
		}

		static FieldInfo MessageText(Form f)
		{
			return f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
		}

		/// <summary>
		/// Message boxes go first; a dialog is answered only in a tick with none, as a user can't
		/// reach a dialog that is still loading behind a message box.
		/// </summary>
		void Watch(object sender, EventArgs e)
		{
			bool box = false;
			foreach (Form f in Application.OpenForms.Cast<Form>().OrderBy(f => MessageText(f) == null).ToList())
				if (f.Modal && f.Visible && !box && seen.Add(f))
				{
					var text = MessageText(f);
					if (text != null)
					{
						messages.Add((string)text.GetValue(f));
						f.DialogResult = DialogResult.OK;
						box = true;
					}
					else if (answers.Count > 0)
						answers.Dequeue()(f);
					else
						f.DialogResult = DialogResult.Cancel;
				}
		}

		/// <summary>Queues answers for the next dialogs that open.</summary>
		protected void Answer(params Action<Form>[] handlers)
		{
			foreach (var h in handlers)
				answers.Enqueue(h);
		}

		/// <summary>Clicks a menu item of the main window and returns the window it opened.</summary>
		protected Form Menu(string text)
		{
			main.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).Single(m => m.Text == text).PerformClick();
			Pump();
			return main.ActiveMdiChild;
		}

		protected static T Get<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		protected static void Click(Control form, string button)
		{
			Get<Button>(form, button).PerformClick();
			Pump();
		}

		/// <summary>Raises a control's event as the mouse would, e.g. "OnDoubleClick".</summary>
		protected static void Raise(Control c, string method, EventArgs args = null)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { args ?? EventArgs.Empty });
			Pump();
		}

		protected static void Pump()
		{
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		/// <summary>Runs a step while the database can't be reached: the connection string names a closed port.</summary>
		protected static void Offline(Action step)
		{
			string good = Fm_main.DSource;
			Fm_main.DSource = good.Replace(",1433", ",1");
			try { step(); }
			finally { Fm_main.DSource = good; }
		}

		/// <summary>Runs SQL on the database through the stand-in, values as @p0, @p1, ...; returns the first value.</summary>
		protected static object Sql(string sql, params object[] values)
		{
			using (var conn = new SqlConnection(Fm_main.DSource))
			{
				var cmd = new SqlCommand(sql, conn);
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.AddWithValue("@p" + i, values[i]);
				conn.Open();
				return cmd.ExecuteScalar();
			}
		}

		public void Dispose()
		{
			watcher.Stop();
			main.Close();
			main.Dispose();
			Pump();
		}
	}
}
