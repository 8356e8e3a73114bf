using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace lag.torberex.cwgl
{
	/// <summary>
	/// 过滤 of PriceAdjustForm: OK hands the owner a query on tjd for the adjustments whose code
	/// contains the typed text and whose date lies in the range, with its parameters.
	/// </summary>
	public class FilterForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tb_bm;
		private System.Windows.Forms.DateTimePicker dt_start;
		private System.Windows.Forms.DateTimePicker dt_end;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private PriceAdjustForm owner;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FilterForm(PriceAdjustForm Owner)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			owner=Owner;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			label1 = new Label();
			label2 = new Label();
			label3 = new Label();
			tb_bm = new TextBox();
			dt_start = new DateTimePicker();
			dt_end = new DateTimePicker();
			button1 = new Button();
			button2 = new Button();
			SuspendLayout();
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(16, 40);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(72, 23);
			label1.TabIndex = 0;
			label1.Text = "商品编码：";
			// 
			// label2
			// 
			label2.Location = new System.Drawing.Point(16, 80);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(72, 23);
			label2.TabIndex = 1;
			label2.Text = "起至日期：";
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(184, 80);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(24, 23);
			label3.TabIndex = 2;
			label3.Text = "至：";
			// 
			// tb_bm
			// 
			tb_bm.Location = new System.Drawing.Point(88, 32);
			tb_bm.MaxLength = 12;
			tb_bm.Name = "tb_bm";
			tb_bm.TabIndex = 3;
			tb_bm.Text = "";
			// 
			// dt_start
			// 
			dt_start.Format = DateTimePickerFormat.Short;
			dt_start.Location = new System.Drawing.Point(88, 72);
			dt_start.Name = "dt_start";
			dt_start.Size = new System.Drawing.Size(88, 21);
			dt_start.TabIndex = 4;
			// 
			// dt_end
			// 
			dt_end.Format = DateTimePickerFormat.Short;
			dt_end.Location = new System.Drawing.Point(208, 72);
			dt_end.Name = "dt_end";
			dt_end.Size = new System.Drawing.Size(96, 21);
			dt_end.TabIndex = 5;
			// 
			// button1
			// 
			button1.Location = new System.Drawing.Point(72, 128);
			button1.Name = "button1";
			button1.TabIndex = 6;
			button1.Text = "确定";
			button1.Click += new System.EventHandler(button1_Click);
			// 
			// button2
			// 
			button2.DialogResult = DialogResult.Cancel;
			button2.Location = new System.Drawing.Point(184, 128);
			button2.Name = "button2";
			button2.TabIndex = 7;
			button2.Text = "取消";
			// 
			// FilterForm
			// 
			AcceptButton = button1;
			AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			CancelButton = button2;
			ClientSize = new System.Drawing.Size(328, 176);
			Controls.Add(button2);
			Controls.Add(button1);
			Controls.Add(dt_end);
			Controls.Add(dt_start);
			Controls.Add(tb_bm);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(label1);
			Name = "FilterForm";
			StartPosition = FormStartPosition.CenterParent;
			Text = "过滤";
			Load += new EventHandler(FilterForm_Load);
			ResumeLayout(false);
		}
		#endregion

		private void FilterForm_Load(object sender, System.EventArgs e)
		{
			// The range starts on the first of the current month.
			dt_start.Value=DateTime.Today.AddDays(1-DateTime.Today.Day);
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			owner.Strselect="select * from tjd where 编码 like '%'+@bm+'%' and 日期 between @start and @end";
			owner.QueryParams=new SqlParameter[]
			{
				new SqlParameter("@bm",tb_bm.Text),
				new SqlParameter("@start",dt_start.Value.Date),
				new SqlParameter("@end",dt_end.Value.Date)
			};
			this.DialogResult=DialogResult.OK;
		}
	}
}
