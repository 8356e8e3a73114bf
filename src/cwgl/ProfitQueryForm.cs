/*
 * Collects filter values for the profit summary and turns them into a parameterised WHERE clause.
 * It then opens the detail form as an MDI child with that clause and its parameters. Load seeds
 * the aggregate part of the clause and sets the start date. The query button appends the
 * conditions, closes any detail form already open, shows a new one and closes this form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace lag.torberex.cwgl
{
	/// <summary>
	/// ProfitQueryForm 的摘要说明。
	/// </summary>
	public class ProfitQueryForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tb_bm;
		private System.Windows.Forms.TextBox tb_djid;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.DateTimePicker dt_start;
		private System.Windows.Forms.DateTimePicker dt_end;
		private System.Windows.Forms.TextBox tb_cbjstart;
		private System.Windows.Forms.TextBox tb_cbjend;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox tb_lsjend;
		private System.Windows.Forms.TextBox tb_lsjstart;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

        public  ProfitQueryForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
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
            label4 = new Label();
            label5 = new Label();
            tb_bm = new TextBox();
            tb_djid = new TextBox();
            label6 = new Label();
            dt_start = new DateTimePicker();
            dt_end = new DateTimePicker();
            tb_cbjstart = new TextBox();
            tb_cbjend = new TextBox();
            label7 = new Label();
            label8 = new Label();
            tb_lsjend = new TextBox();
            tb_lsjstart = new TextBox();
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
            label1.Text = "产品编码：";
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(16, 80);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(72, 23);
            label2.TabIndex = 1;
            label2.Text = "单据号：";
            // 
            // label3
            // 
            label3.Location = new System.Drawing.Point(16, 120);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(72, 23);
            label3.TabIndex = 2;
            label3.Text = "起至日期：";
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(16, 160);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(72, 23);
            label4.TabIndex = 3;
            label4.Text = "成本价：";
            // 
            // label5
            // 
            label5.Location = new System.Drawing.Point(16, 200);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(72, 23);
            label5.TabIndex = 4;
            label5.Text = "零售价：";
            // 
            // tb_bm
            // 
            tb_bm.Location = new System.Drawing.Point(88, 32);
            tb_bm.Name = "tb_bm";
            tb_bm.TabIndex = 5;
            tb_bm.Text = "";
            // 
            // tb_djid
            // 
            tb_djid.Location = new System.Drawing.Point(88, 72);
            tb_djid.Name = "tb_djid";
            tb_djid.TabIndex = 6;
            tb_djid.Text = "";
            // 
            // label6
            // 
            label6.Location = new System.Drawing.Point(184, 120);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(56, 23);
            label6.TabIndex = 7;
            label6.Text = "至：";
            // 
            // dt_start
            // 
            dt_start.Format = DateTimePickerFormat.Short;
            dt_start.Location = new System.Drawing.Point(88, 112);
            dt_start.Name = "dt_start";
            dt_start.Size = new System.Drawing.Size(88, 21);
            dt_start.TabIndex = 8;
            // 
            // dt_end
            // 
            dt_end.Format = DateTimePickerFormat.Short;
            dt_end.Location = new System.Drawing.Point(208, 112);
            dt_end.Name = "dt_end";
            dt_end.Size = new System.Drawing.Size(96, 21);
            dt_end.TabIndex = 9;
            // 
            // tb_cbjstart
            // 
            tb_cbjstart.Location = new System.Drawing.Point(88, 152);
            tb_cbjstart.Name = "tb_cbjstart";
            tb_cbjstart.Size = new System.Drawing.Size(80, 21);
            tb_cbjstart.TabIndex = 10;
            tb_cbjstart.Text = "0";
            // 
            // tb_cbjend
            // 
            tb_cbjend.Location = new System.Drawing.Point(208, 152);
            tb_cbjend.Name = "tb_cbjend";
            tb_cbjend.Size = new System.Drawing.Size(96, 21);
            tb_cbjend.TabIndex = 11;
            tb_cbjend.Text = "99999";
            // 
            // label7
            // 
            label7.Location = new System.Drawing.Point(184, 160);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(56, 23);
            label7.TabIndex = 12;
            label7.Text = "至：";
            // 
            // label8
            // 
            label8.Location = new System.Drawing.Point(184, 200);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(56, 23);
            label8.TabIndex = 13;
            label8.Text = "至：";
            // 
            // tb_lsjend
            // 
            tb_lsjend.Location = new System.Drawing.Point(208, 192);
            tb_lsjend.Name = "tb_lsjend";
            tb_lsjend.Size = new System.Drawing.Size(96, 21);
            tb_lsjend.TabIndex = 15;
            tb_lsjend.Text = "99999";
            // 
            // tb_lsjstart
            // 
            tb_lsjstart.Location = new System.Drawing.Point(88, 192);
            tb_lsjstart.Name = "tb_lsjstart";
            tb_lsjstart.Size = new System.Drawing.Size(80, 21);
            tb_lsjstart.TabIndex = 14;
            tb_lsjstart.Text = "0";
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(72, 248);
            button1.Name = "button1";
            button1.TabIndex = 16;
            button1.Text = "查询";
            button1.Click += new System.EventHandler(button1_Click);
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(184, 248);
            button2.Name = "button2";
            button2.TabIndex = 17;
            button2.Text = "关闭";
            button2.Click += new System.EventHandler(button2_Click);
            // 
            // ProfitQueryForm
            // 
            AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            ClientSize = new System.Drawing.Size(344, 302);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(tb_lsjend);
            Controls.Add(tb_lsjstart);
            Controls.Add(tb_cbjend);
            Controls.Add(label8);
            Controls.Add(label7);
            Controls.Add(tb_cbjstart);
            Controls.Add(dt_end);
            Controls.Add(dt_start);
            Controls.Add(label6);
            Controls.Add(tb_djid);
            Controls.Add(tb_bm);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Name = "ProfitQueryForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "毛利查询";
            Load += new EventHandler(ProfitQueryForm_Load);
            ResumeLayout(false);
        }
		#endregion
		//合成字符串变量
		string strwhere;
		SqlParameter[] sqlparams;
		private void ProfitQueryForm_Load(object sender, System.EventArgs e)
		{
			// Holds the aggregate columns and the FROM part; the detail form puts its column list
			// before this text and GROUP BY after it.
			strwhere=" ,sum(数量) as 数量,sum(毛利) as 毛利 from ml where ";
			DateTime datetimein=DateTime.Now;//用来保存获取的系统时间
			int intday=datetimein.Day;
			// Steps back Day-1 days to the first of the month; for example, on the 17th
			// AddDays(-16) gives the 1st.
			dt_start.Text =datetimein.AddDays(1-intday).ToShortDateString();
		}
		//抓取文本框内容，用于查询wherestr
		private void button1_Click(object sender, System.EventArgs e)
		{
			brwhere();
			// Closes any open detail form, so only the new one remains.
			foreach(Form  f in this.ParentForm.MdiChildren)
			{
				if (f.Name=="ProfitDetailForm")
				{
					f.Close();
				}
			}
			ProfitDetailForm  mpj = new ProfitDetailForm();
			mpj.StrWhere=strwhere;
			mpj.QueryParams=sqlparams;
			mpj.MdiParent= this.MdiParent;
			mpj.Show();
			// Because the form closes here, brwhere appends its conditions to strwhere only once
			// per form.
			this.Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		//合成查询字符串
		private void brwhere()
		{
			// Blank price bounds fall back to the same 0 and 99999 defaults that the designer
			// sets.
			if(tb_cbjstart.Text.Trim()=="")
				tb_cbjstart.Text="0";
			if(tb_cbjend.Text.Trim()=="")
				tb_cbjend.Text="99999";
			if(tb_lsjstart.Text.Trim()=="")
				tb_lsjstart.Text="0";
			if(tb_lsjend.Text.Trim()=="")
				tb_lsjend.Text="99999";
			if(dt_start.Text=="")
			{
				MessageBox.Show("起至日期不能为空！");
			}
			else
			{
				// Code and document number are matched as substrings, so a blank box gives like
				// '%%', which matches any non-null value.
				strwhere=strwhere+" 产品编码 like '%'+@bm+'%'  and 单据号 like '%'+@djid+'%' and 日期 between @start and  @end and 成本价 >=@cbjstart and 成本价 <= @cbjend and 零售价 >=@lsjstart and 零售价 <= @lsjend ";
				// Every value is passed as the text shown in its control, dates included in the
				// picker's short format, and the server converts them for the comparisons.
				sqlparams=new SqlParameter[]
				{
					new SqlParameter("@bm",tb_bm.Text),
					new SqlParameter("@djid",tb_djid.Text),
					new SqlParameter("@start",dt_start.Text),
					new SqlParameter("@end",dt_end.Text),
					new SqlParameter("@cbjstart",tb_cbjstart.Text),
					new SqlParameter("@cbjend",tb_cbjend.Text),
					new SqlParameter("@lsjstart",tb_lsjstart.Text),
					new SqlParameter("@lsjend",tb_lsjend.Text)
				};
			}
		}
	}
}
