/*
 * Lists the rows of the tjd table in a read-only grid and refills the shared DataSet ds, under the
 * table name "tjd", in three cases: when the form loads, when the filter dialog returns OK, and
 * when "show all" is clicked. The load handler creates the adapter da and sets the connection
 * string. The filter path reuses that adapter and swaps only its command text and parameters, so
 * it relies on the load having run first. Adding closes any open MDI sibling named "tjdedit"
 * before opening a fresh edit form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

namespace lag.torberex.cwgl
{
	/// <summary>
	/// Summary description for PriceAdjustForm.
	/// </summary>
	public class PriceAdjustForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bt_add;
		private System.Windows.Forms.Button bt_edit;
		private System.Windows.Forms.Button bt_del;
		private System.Windows.Forms.Button bt_jz;
		private System.Windows.Forms.Button bt_find;
        private SqlConnection conn=new SqlConnection();
        private DataSet ds=new DataSet();
        private System.Windows.Forms.DataGrid dg;
        private string strselect;
        private SqlDataAdapter da;
        private System.Windows.Forms.Button button1;
      

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Reassigned after every fill, so it tracks the binding for the newly bound tjd table.
        /// </summary>
        private System.Windows.Forms.BindingManagerBase bm;

		public PriceAdjustForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

        public string Strselect
        {
            get
            {
                return strselect;
            }
            set
            {
                strselect = value;
            }
        }

        /// <summary>
        /// Stays null until something assigns it; the filter path binds whatever array it holds.
        /// </summary>
        SqlParameter[] queryParams;
        /// <summary>
        /// The values of Strselect's parameters, set by the filter dialog with it.
        /// </summary>
        internal SqlParameter[] QueryParams
        {
            get{return queryParams;}
            set{queryParams=value;}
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
            this.bt_add = new System.Windows.Forms.Button();
            this.bt_edit = new System.Windows.Forms.Button();
            this.bt_del = new System.Windows.Forms.Button();
            this.bt_jz = new System.Windows.Forms.Button();
            this.bt_find = new System.Windows.Forms.Button();
            this.dg = new System.Windows.Forms.DataGrid();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dg)).BeginInit();
            this.SuspendLayout();
            // 
            // bt_add
            // 
            this.bt_add.Location = new System.Drawing.Point(24, 24);
            this.bt_add.Name = "bt_add";
            this.bt_add.TabIndex = 0;
            this.bt_add.Text = "添加";
            this.bt_add.Click += new System.EventHandler(this.bt_add_Click);
            // 
            // bt_edit
            // 
            this.bt_edit.Enabled = false;
            this.bt_edit.Location = new System.Drawing.Point(104, 24);
            this.bt_edit.Name = "bt_edit";
            this.bt_edit.TabIndex = 1;
            this.bt_edit.Text = "修改";
            // 
            // bt_del
            // 
            this.bt_del.Enabled = false;
            this.bt_del.Location = new System.Drawing.Point(184, 24);
            this.bt_del.Name = "bt_del";
            this.bt_del.TabIndex = 2;
            this.bt_del.Text = "删除";
            // 
            // bt_jz
            // 
            this.bt_jz.Enabled = false;
            this.bt_jz.Location = new System.Drawing.Point(264, 24);
            this.bt_jz.Name = "bt_jz";
            this.bt_jz.TabIndex = 3;
            this.bt_jz.Text = "记帐";
            // 
            // bt_find
            // 
            this.bt_find.Location = new System.Drawing.Point(464, 24);
            this.bt_find.Name = "bt_find";
            this.bt_find.Size = new System.Drawing.Size(80, 23);
            this.bt_find.TabIndex = 5;
            this.bt_find.Text = "过滤";
            this.bt_find.Click += new System.EventHandler(this.bt_find_Click);
            // 
            // dg
            // 
            this.dg.AlternatingBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.dg.CaptionVisible = false;
            this.dg.DataMember = "";
            this.dg.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dg.Location = new System.Drawing.Point(24, 64);
            this.dg.Name = "dg";
            this.dg.ReadOnly = true;
            this.dg.Size = new System.Drawing.Size(736, 432);
            this.dg.TabIndex = 9;
            this.dg.DoubleClick += new System.EventHandler(this.dg_DoubleClick);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(568, 24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(88, 23);
            this.button1.TabIndex = 10;
            this.button1.Text = "全部显示";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // PriceAdjustForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(790, 536);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.dg);
            this.Controls.Add(this.bt_find);
            this.Controls.Add(this.bt_jz);
            this.Controls.Add(this.bt_del);
            this.Controls.Add(this.bt_edit);
            this.Controls.Add(this.bt_add);
            this.Name = "tjd";
            this.Text = "商品调价";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.tjd_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dg)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        private void tjd_Load(object sender, System.EventArgs e)
        {
             // Resets the query to the unfiltered text, so reloading through this handler drops
             // any earlier filter and its parameters.
             strselect = "select * from tjd";
            conn.ConnectionString=lag.torberex.cwgl.Fm_main.DSource;
            da = new SqlDataAdapter(strselect,conn);
            try
            {
                // Detaches the grid while the table is refilled, then rebinds it to the same named
                // table.
                dg.DataSource=null;
                da.Fill(ds,"tjd");
                dg.DataSource= ds.Tables["tjd"];
                bm=this.BindingContext[ds.Tables["tjd"]];
            }
            catch(Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        private void bt_find_Click(object sender, System.EventArgs e)
        {
            lag.torberex.cwgl.FilterForm tj=new lag.torberex.cwgl.FilterForm(this);
            DialogResult dr= tj.ShowDialog();
            if(dr== DialogResult.OK)
            {
                // Fill appends to an existing table, so rows are cleared first to keep the
                // previous result from being duplicated.
                ds.Clear();
                // The adapter and its connection are reused; only the query text and its parameters change.
                da.SelectCommand.CommandText=strselect;
                // Removes the last filter's parameters so that only the set for the new query text
                // is bound.
                da.SelectCommand.Parameters.Clear();
                da.SelectCommand.Parameters.AddRange(queryParams);
                try{
                    dg.DataSource=null;
                    da.Fill(ds,"tjd");
                    dg.DataSource =ds.Tables["tjd"];
                    bm=this.BindingContext[ds.Tables["tjd"]];
                }
                catch(Exception err)
                {
                    MessageBox.Show(err.Message);
                }
             
            }
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Clearing is needed because the load handler fills the same table again and Fill
            // would otherwise append.
            ds.Clear();
            this.tjd_Load(sender,e);
        }

        private void dg_DoubleClick(object sender, System.EventArgs e)
        {
           
        }

        private void bt_add_Click(object sender, System.EventArgs e)
        {
            // Matches by form Name, which the edit form sets to "tjdedit", so at most one edit
            // window stays open after this.
            foreach (Form f in this.ParentForm.MdiChildren)
            {
                if (f.Name=="tjdedit")
                    {
                        f.Close();
                    }
            }
           
            tjdedit tje = new tjdedit();

            // The new form joins the same MDI parent as this list form.
            tje.MdiParent = this.MdiParent;
            tje.Show();
        }
	}
}
