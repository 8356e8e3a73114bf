/*
 * Shows a grouped profit summary from the ml table. The query form supplies the WHERE clause and
 * its parameters, and four buttons choose which of date, document number, product code and remark
 * leads the SELECT and GROUP BY lists. Load builds the column fragments, checks every box and
 * builds the initial lists with date first. It then creates the connection, adapter and dataset
 * and runs the first query. Each later button click rebuilds both lists, resets the dataset and
 * refills the grid through datafill, reusing the same adapter and parameters.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace lag.torberex.cwgl
{
	/// <summary>
	/// ProfitDetailForm 的摘要说明。
	/// </summary>
	public class ProfitDetailForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bt_rq;
		private System.Windows.Forms.Button bt_djh;
		private System.Windows.Forms.Button bt_bm;
		private System.Windows.Forms.Button bt_bz;
		private System.Windows.Forms.CheckBox cb_rq;
		private System.Windows.Forms.CheckBox cb_djh;
		private System.Windows.Forms.CheckBox cb_bm;
		private System.Windows.Forms.CheckBox cb_bz;
		private System.Windows.Forms.DataGrid dg;
		SqlConnection conn = new SqlConnection();
		string strselect;
		string strgroup;
		string strwhere;
		/// <summary>
		/// Must be set before Show, because Load copies it into the query text.
		/// </summary>
		public string StrWhere
		{
			get{return strwhere;}
			set{strwhere=value;}
		}
		SqlParameter[] queryParams;
		/// <summary>
		/// Added once to the adapter's select command in Load; every later refill reuses the same
		/// parameters.
		/// </summary>
		internal SqlParameter[] QueryParams
		{
			get{return queryParams;}
			set{queryParams=value;}
		}
		/// <summary>
		/// Stays zero until the list build inside Load finishes, so that first build does not query
		/// before the adapter and dataset exist.
		/// </summary>
		int firstload;
		System.Data.DataSet ds;
		System.Data.SqlClient.SqlDataAdapter da;
		System.Data.DataView dv;
		/// <summary>
		/// The first four fragments end in a comma for the SELECT list; the second four are bare
		/// names joined into GROUP BY.
		/// </summary>
		string strrq,strdjh,strbm,strbz,strrq2,strdjh2,strbm2,strbz2;
		string strsqlend;
		/// <summary>
		/// The price columns are both selected and appended to GROUP BY, so they need no aggregate.
		/// </summary>
		string strsum;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

        public  ProfitDetailForm()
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
            bt_rq = new Button();
            bt_djh = new Button();
            bt_bm = new Button();
            bt_bz = new Button();
            cb_rq = new CheckBox();
            cb_djh = new CheckBox();
            cb_bm = new CheckBox();
            cb_bz = new CheckBox();
            dg = new DataGrid();
            ((System.ComponentModel.ISupportInitialize)(dg)).BeginInit();
            SuspendLayout();
            // 
            // bt_rq
            // 
            bt_rq.Location = new System.Drawing.Point(16, 16);
            bt_rq.Name = "bt_rq";
            bt_rq.TabIndex = 0;
            bt_rq.Text = "日期";
            bt_rq.Click += new System.EventHandler(bt_rq_Click);
            // 
            // bt_djh
            // 
            bt_djh.Location = new System.Drawing.Point(112, 16);
            bt_djh.Name = "bt_djh";
            bt_djh.TabIndex = 1;
            bt_djh.Text = "单据号";
            bt_djh.Click += new System.EventHandler(bt_djh_Click);
            // 
            // bt_bm
            // 
            bt_bm.Location = new System.Drawing.Point(200, 16);
            bt_bm.Name = "bt_bm";
            bt_bm.TabIndex = 2;
            bt_bm.Text = "产品编码";
            bt_bm.Click += new System.EventHandler(bt_bm_Click);
            // 
            // bt_bz
            // 
            bt_bz.Location = new System.Drawing.Point(296, 16);
            bt_bz.Name = "bt_bz";
            bt_bz.TabIndex = 3;
            bt_bz.Text = "备注";
            bt_bz.Click += new System.EventHandler(bt_bz_Click);
            // 
            // cb_rq
            // 
            cb_rq.Location = new System.Drawing.Point(24, 48);
            cb_rq.Name = "cb_rq";
            cb_rq.Size = new System.Drawing.Size(64, 24);
            cb_rq.TabIndex = 4;
            cb_rq.Text = "日期";
            cb_rq.CheckedChanged += new System.EventHandler(cb_rq_CheckedChanged);
            // 
            // cb_djh
            // 
            cb_djh.Location = new System.Drawing.Point(112, 48);
            cb_djh.Name = "cb_djh";
            cb_djh.Size = new System.Drawing.Size(72, 24);
            cb_djh.TabIndex = 5;
            cb_djh.Text = "单据号";
            cb_djh.CheckedChanged += new System.EventHandler(cb_djh_CheckedChanged);
            // 
            // cb_bm
            // 
            cb_bm.Location = new System.Drawing.Point(208, 48);
            cb_bm.Name = "cb_bm";
            cb_bm.Size = new System.Drawing.Size(88, 24);
            cb_bm.TabIndex = 6;
            cb_bm.Text = "产品编码";
            cb_bm.CheckedChanged += new System.EventHandler(cb_bm_CheckedChanged);
            // 
            // cb_bz
            // 
            cb_bz.Location = new System.Drawing.Point(312, 48);
            cb_bz.Name = "cb_bz";
            cb_bz.Size = new System.Drawing.Size(56, 24);
            cb_bz.TabIndex = 7;
            cb_bz.Text = "备注";
            cb_bz.CheckedChanged += new System.EventHandler(cb_bz_CheckedChanged);
            // 
            // dg
            // 
            dg.AlternatingBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            dg.CaptionVisible = false;
            dg.DataMember = "";
            dg.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            dg.Location = new System.Drawing.Point(16, 80);
            dg.Name = "dg";
            dg.ReadOnly = true;
            dg.Size = new System.Drawing.Size(768, 408);
            dg.TabIndex = 8;
            // 
            // ProfitDetailForm
            // 
            AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            ClientSize = new System.Drawing.Size(800, 494);
            Controls.Add(dg);
            Controls.Add(cb_bz);
            Controls.Add(cb_bm);
            Controls.Add(cb_djh);
            Controls.Add(cb_rq);
            Controls.Add(bt_bz);
            Controls.Add(bt_bm);
            Controls.Add(bt_djh);
            Controls.Add(bt_rq);
            Name = "ProfitDetailForm";
            Text = "毛利查询";
            WindowState = FormWindowState.Maximized;
            Load += new EventHandler(ProfitDetailForm_Load);
            ((System.ComponentModel.ISupportInitialize)(dg)).EndInit();
            ResumeLayout(false);
        }
		#endregion
		//加载事件
		private void ProfitDetailForm_Load(object sender, System.EventArgs e)
		{
			firstload=0;
			strsum=" 成本价,零售价 ";
			strselect="select ";
			strgroup="group by ";
			strload();
			cbcheck();
			// Only builds the lists, because firstload is still 0 and ds has not been created yet.
			bt_rq_Click(sender, e);
			conn.ConnectionString=Fm_main.DSource;
			// strsqlend has not been assigned at this point; datafill sets the command text before
			// every fill.
			da=new SqlDataAdapter(strsqlend,conn);
			if(queryParams!=null)
				da.SelectCommand.Parameters.AddRange(queryParams);
			ds=new System.Data.DataSet();
			datafill();
		}
		private void strload()
		{
			strrq="日期,";
			strdjh="单据号,";
			strbm="产品编码,";
			strbz="备注,";
			strrq2="日期";
			strdjh2="单据号";
			strbm2="产品编码";
			strbz2="备注";
		}
		private void cbcheck()
		{
			cb_rq.Checked=true;
			cb_bm.Checked=true;
			cb_djh.Checked=true;
			cb_bz.Checked=true;
		}
		private void datafill()
		{
			// With every box checked after the date button, this gives "select 日期,单据号,产品编码,备注,
			// 成本价,零售价 ", then the aggregate and WHERE text from strwhere, then "group by
			// 日期,单据号,产品编码,备注, 成本价,零售价 ".
			strsqlend=strselect+strsum+strwhere+strgroup+","+strsum;
			da.SelectCommand.CommandText=strsqlend;
			try
			{
				da.Fill(ds,"mlcx");
				dv = new System.Data.DataView(ds.Tables["mlcx"]);
				dg.DataSource = dv;				
			}
			catch(Exception ex)
			{
				// A failed query is only reported, and the grid keeps the data source it already
				// had.
				MessageBox.Show(ex.Message);
			}
		}
		private void cb_rq_CheckedChanged(object sender, System.EventArgs e)
		{
			// A column's button is usable only while that column is included, so the clicked
			// button's column is always present to lead the list.
			if(cb_rq.Checked==true)
				bt_rq.Enabled=true;
			else
				bt_rq.Enabled=false;

		}

		private void cb_djh_CheckedChanged(object sender, System.EventArgs e)
		{
			if(cb_djh.Checked==true)
				bt_djh.Enabled=true;
			else
				bt_djh.Enabled=false;
		}

		private void cb_bm_CheckedChanged(object sender, System.EventArgs e)
		{
			if(cb_bm.Checked==true)
				bt_bm.Enabled=true;
			else
				bt_bm.Enabled=false;
		}

		private void cb_bz_CheckedChanged(object sender, System.EventArgs e)
		{
			if(cb_bz.Checked==true)
				bt_bz.Enabled=true;
			else
				bt_bz.Enabled=false;
		}
		private void bt_rq_Click(object sender, System.EventArgs e)
		{
			strselect="select ";
			strgroup="group by ";
			// Date leads, and the other checked columns follow in a fixed order; every GROUP BY
			// entry after the first gets a leading comma.
			if(cb_rq.Checked==true)
			{
				strselect=strselect+strrq;
				strgroup=strgroup+strrq2;
			}
			if(cb_djh.Checked==true)
			{
				strselect=strselect+strdjh;
				strgroup=strgroup+","+strdjh2;
			}
			if(cb_bm.Checked==true)
			{
				strselect=strselect+strbm;
				strgroup=strgroup+","+strbm2;
			}
			if(cb_bz.Checked==true)
			{
				strselect=strselect+strbz;
				strgroup=strgroup+","+strbz2;
			}
			if (firstload==1)
			{
				// Reset drops the old mlcx table and its columns, so a changed column set is not
				// merged into the previous schema.
				ds.Reset();
				datafill();
			}
			firstload=1;
		}

		private void bt_djh_Click(object sender, System.EventArgs e)
		{
			// Same as the date button, but the document number leads.
			strselect="select ";
			strgroup="group by ";
			if(cb_djh.Checked==true)
			{
				strselect=strselect+strdjh;
				strgroup=strgroup+strdjh2;
			}
			if(cb_rq.Checked==true)
			{
				strselect=strselect+strrq;
				strgroup=strgroup+","+strrq2;
			}
			if(cb_bm.Checked==true)
			{
				strselect=strselect+strbm;
				strgroup=strgroup+","+strbm2;
			}
			if(cb_bz.Checked==true)
			{
				strselect=strselect+strbz;
				strgroup=strgroup+","+strbz2;
			}
			if (firstload==1)
			{
				ds.Reset();
				datafill();
			}
			firstload=1;
		}

		private void bt_bm_Click(object sender, System.EventArgs e)
		{
			// Same as the date button, but the product code leads.
			strselect="select ";
			strgroup="group by ";
			if(cb_bm.Checked==true)
			{
				strselect=strselect+strbm;
				strgroup=strgroup+strbm2;
			}
			if(cb_djh.Checked==true)
			{
				strselect=strselect+strdjh;
				strgroup=strgroup+","+strdjh2;
			}
			if(cb_rq.Checked==true)
			{
				strselect=strselect+strrq;
				strgroup=strgroup+","+strrq2;
			}
			if(cb_bz.Checked==true)
			{
				strselect=strselect+strbz;
				strgroup=strgroup+","+strbz2;
			}
			if (firstload==1)
			{
				ds.Reset();
				datafill();
			}
			firstload=1;
		}

		private void bt_bz_Click(object sender, System.EventArgs e)
		{
			// Same as the date button, but the remark leads, with the other columns in reverse
			// order.
			strselect="select ";
			strgroup="group by ";
			if(cb_bz.Checked==true)
			{
				strselect=strselect+strbz;
				strgroup=strgroup+strbz2;
			}
			if(cb_bm.Checked==true)
			{
				strselect=strselect+strbm;
				strgroup=strgroup+","+strbm2;
			}
			if(cb_djh.Checked==true)
			{
				strselect=strselect+strdjh;
				strgroup=strgroup+","+strdjh2;
			}
			if(cb_rq.Checked==true)
			{
				strselect=strselect+strrq;
				strgroup=strgroup+","+strrq2;
			}
			if (firstload==1)
			{
				ds.Reset();
				datafill();
			}
			firstload=1;
		}
	}
}
