/*
 * Collects a code fragment and a date range for the PriceAdjustForm passed to the constructor.
 * Only OK changes that owner: it sets Strselect and QueryParams, then sets DialogResult to close
 * the dialog. Cancel closes the dialog and leaves the owner untouched.
 */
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tb_bm = new System.Windows.Forms.TextBox();
			this.dt_start = new System.Windows.Forms.DateTimePicker();
			this.dt_end = new System.Windows.Forms.DateTimePicker();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "商品编码：";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "起至日期：";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(184, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(24, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "至：";
			// 
			// tb_bm
			// 
			this.tb_bm.Location = new System.Drawing.Point(88, 32);
			this.tb_bm.MaxLength = 12;
			this.tb_bm.Name = "tb_bm";
			this.tb_bm.TabIndex = 3;
			this.tb_bm.Text = "";
			// 
			// dt_start
			// 
			this.dt_start.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_start.Location = new System.Drawing.Point(88, 72);
			this.dt_start.Name = "dt_start";
			this.dt_start.Size = new System.Drawing.Size(88, 21);
			this.dt_start.TabIndex = 4;
			// 
			// dt_end
			// 
			this.dt_end.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_end.Location = new System.Drawing.Point(208, 72);
			this.dt_end.Name = "dt_end";
			this.dt_end.Size = new System.Drawing.Size(96, 21);
			this.dt_end.TabIndex = 5;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(72, 128);
			this.button1.Name = "button1";
			this.button1.TabIndex = 6;
			this.button1.Text = "确定";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(184, 128);
			this.button2.Name = "button2";
			this.button2.TabIndex = 7;
			this.button2.Text = "取消";
			// 
			// FilterForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(328, 176);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.dt_end);
			this.Controls.Add(this.dt_start);
			this.Controls.Add(this.tb_bm);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "FilterForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "过滤";
			this.Load += new System.EventHandler(this.FilterForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FilterForm_Load(object sender, System.EventArgs e)
		{
			// The range starts on the first of the current month.
			dt_start.Value=DateTime.Today.AddDays(1-DateTime.Today.Day);
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// The typed text enters only as @bm, with % on both sides, so an empty box matches
			// every code. A % or _ typed into the box still acts as a wildcard.
			owner.Strselect="select * from tjd where 编码 like '%'+@bm+'%' and 日期 between @start and @end";
			// Date drops the time of day, so the range runs from midnight of the start day to
			// midnight of the end day.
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
