/*
 * Lets the user look up products whose code contains the typed text, shows each match with its
 * stock summed across productstock rows, and submits a purchase-price change through the stored
 * procedure pro_tjd. Each search builds a fresh adapter, fills ds table "table" and hooks position
 * changes. The current row's code, old price and stock then fill read-only boxes, and the new
 * price starts equal to the old. Editing the new price recomputes the profit or loss. Saving sends
 * the boxes' text plus today's date.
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
	/// Summary description for tjdedit.
	/// </summary>
	public class tjdedit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox tb_bm;
		private System.Windows.Forms.Button bt_ser;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tb_bm2;
		private System.Windows.Forms.TextBox tb_cgj1;
		private System.Windows.Forms.TextBox tb_cgj2;
		private System.Windows.Forms.TextBox tb_kc;
		private System.Windows.Forms.TextBox tb_tjyk;
		private System.Windows.Forms.Button bt_save;
		private System.Windows.Forms.DataGrid dg;
        private SqlConnection conn =new SqlConnection();
        private SqlDataAdapter da;
        private DataSet ds =new DataSet();
        private string strselect;
        private string strtype;
        private System.Windows.Forms.BindingManagerBase bm;
       
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

		public tjdedit()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

        public string StrType
        {
            get
            {
                return strtype;
            }
            set
            {
                strtype = value;
            }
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tb_bm = new System.Windows.Forms.TextBox();
            this.bt_ser = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_bm2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_cgj1 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_cgj2 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_kc = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tb_tjyk = new System.Windows.Forms.TextBox();
            this.bt_save = new System.Windows.Forms.Button();
            this.dg = new System.Windows.Forms.DataGrid();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dg)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.bt_ser);
            this.groupBox1.Controls.Add(this.tb_bm);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(240, 48);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "查询商品编码";
            // 
            // tb_bm
            // 
            this.tb_bm.Location = new System.Drawing.Point(24, 16);
            this.tb_bm.MaxLength = 12;
            this.tb_bm.Name = "tb_bm";
            this.tb_bm.TabIndex = 0;
            this.tb_bm.Text = "";
            this.tb_bm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_bm_KeyDown);
            // 
            // bt_ser
            // 
            this.bt_ser.Location = new System.Drawing.Point(136, 16);
            this.bt_ser.Name = "bt_ser";
            this.bt_ser.TabIndex = 1;
            this.bt_ser.Text = "查询";
            this.bt_ser.Click += new System.EventHandler(this.bt_ser_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tb_kc);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.tb_cgj2);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.tb_cgj1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.tb_bm2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.bt_save);
            this.groupBox2.Location = new System.Drawing.Point(8, 56);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(776, 56);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "采购价调整";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "编码：";
            // 
            // tb_bm2
            // 
            this.tb_bm2.Enabled = false;
            this.tb_bm2.Location = new System.Drawing.Point(64, 16);
            this.tb_bm2.Name = "tb_bm2";
            this.tb_bm2.Size = new System.Drawing.Size(96, 21);
            this.tb_bm2.TabIndex = 1;
            this.tb_bm2.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(176, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "原采购价：";
            // 
            // tb_cgj1
            // 
            this.tb_cgj1.Enabled = false;
            this.tb_cgj1.Location = new System.Drawing.Point(240, 16);
            this.tb_cgj1.Name = "tb_cgj1";
            this.tb_cgj1.Size = new System.Drawing.Size(80, 21);
            this.tb_cgj1.TabIndex = 3;
            this.tb_cgj1.Text = "";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(336, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 23);
            this.label3.TabIndex = 4;
            this.label3.Text = "现采购价：";
            // 
            // tb_cgj2
            // 
            this.tb_cgj2.Location = new System.Drawing.Point(400, 16);
            this.tb_cgj2.Name = "tb_cgj2";
            this.tb_cgj2.Size = new System.Drawing.Size(88, 21);
            this.tb_cgj2.TabIndex = 5;
            this.tb_cgj2.Text = "";
            this.tb_cgj2.TextChanged += new System.EventHandler(this.tb_cgj2_TextChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(504, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 16);
            this.label4.TabIndex = 6;
            this.label4.Text = "库存数量：";
            // 
            // tb_kc
            // 
            this.tb_kc.Enabled = false;
            this.tb_kc.Location = new System.Drawing.Point(568, 16);
            this.tb_kc.Name = "tb_kc";
            this.tb_kc.TabIndex = 7;
            this.tb_kc.Text = "";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(496, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 23);
            this.label5.TabIndex = 2;
            this.label5.Text = "调价盈亏：";
            // 
            // tb_tjyk
            // 
            this.tb_tjyk.Enabled = false;
            this.tb_tjyk.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
            this.tb_tjyk.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.tb_tjyk.Location = new System.Drawing.Point(576, 24);
            this.tb_tjyk.Name = "tb_tjyk";
            this.tb_tjyk.TabIndex = 3;
            this.tb_tjyk.Text = "";
            // 
            // bt_save
            // 
            this.bt_save.Enabled = false;
            this.bt_save.Location = new System.Drawing.Point(688, 16);
            this.bt_save.Name = "bt_save";
            this.bt_save.TabIndex = 4;
            this.bt_save.Text = "确定";
            this.bt_save.Click += new System.EventHandler(this.bt_save_Click);
            // 
            // dg
            // 
            this.dg.AllowSorting = false;
            this.dg.AlternatingBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.dg.CaptionVisible = false;
            this.dg.DataMember = "";
            this.dg.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dg.Location = new System.Drawing.Point(8, 120);
            this.dg.Name = "dg";
            this.dg.ReadOnly = true;
            this.dg.Size = new System.Drawing.Size(776, 376);
            this.dg.TabIndex = 4;
            // 
            // tjdedit
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(792, 536);
            this.Controls.Add(this.dg);
            this.Controls.Add(this.tb_tjyk);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "tjdedit";
            this.Text = "调价单";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.tjdedit_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dg)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// The connection string is set only here, and both search and save depend on it.
        /// </summary>
        private void tjdedit_Load(object sender, System.EventArgs e)
        {
            conn.ConnectionString=lag.torberex.cwgl.Fm_main.DSource;
        }

        private void bt_ser_Click(object sender, System.EventArgs e)
        {
            ds.Clear();
            // Matches any code containing @bm, so empty text matches every product. The inner join
            // drops products without a stock row. Column order matters: the position handler reads
            // index 0 (code), 7 (old price) and 8 (summed stock).
            strselect="select a.编码,a.品名,a.类别,a.款式,a.颜色,a.尺码,a.供应商,a.成本价 as 原采购价,sum(b.库存数量) as 库存数量 from product a,productstock b   where a.编码 like '%'+@bm+'%' and a.编码=b.产品编码 group by  a.编码,a.品名,a.类别,a.款式,a.颜色,a.尺码,a.供应商,a.成本价 ";
            da=new SqlDataAdapter(strselect,conn);
            da.SelectCommand.Parameters.AddWithValue("@bm",tb_bm.Text);
            dg.DataSource=null;
            da.Fill(ds,"table");
            dg.DataSource= ds.Tables["table"];
            bm=this.BindingContext[ds.Tables["table"]];
            bm.PositionChanged +=new EventHandler(bm_PositionChanged);
            bm.Position=0;
            // Called directly so the boxes are synced to the current position whether or not the
            // assignment above raised the event.
            bm_PositionChanged(sender,e);
                }

       

       

        private void bm_PositionChanged(object sender, System.EventArgs e)
        {
            // Position is -1 when there is no current row, for example when the search found
            // nothing; editing and saving are then disabled.
            if(bm.Position >=0)
            {
                tb_cgj2.Enabled=true;
                bt_save.Enabled=true;
                tb_bm2.Text=ds.Tables["table"].Rows[bm.Position][0].ToString();
                tb_cgj1.Text= ds.Tables["table"].Rows[bm.Position][7].ToString();
                tb_kc.Text=ds.Tables["table"].Rows[bm.Position][8].ToString();
                // Stock is filled before this, because setting the new price fires TextChanged,
                // which reads stock; the profit therefore starts at 0.
                tb_cgj2.Text=tb_cgj1.Text;
            }
            else
            {
                tb_cgj2.Enabled=false;
                bt_save.Enabled=false;
            }
        }

        private void tb_bm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode==Keys.Enter)
                bt_ser.Focus();
        }

        private void tb_cgj2_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The profit is (new price − old price) × stock. For example, (15 − 12.5) × 40 =
                // 100.0. Empty or partly typed text such as "-" makes Parse throw, so a message is
                // shown and the previous profit stays.
                tb_tjyk.Text=((decimal.Parse(tb_cgj2.Text) - decimal.Parse(tb_cgj1.Text))*(decimal.Parse(tb_kc.Text))).ToString();
            }
            catch(Exception err)
            {
                MessageBox.Show(err.Message);
            }

        }

        /// <summary>
        /// All values are passed as the boxes' text, and SqlClient converts them to the declared
        /// types when the command runs.
        /// </summary>
        private void bt_save_Click(object sender, System.EventArgs e)
        {
            SqlCommand comm=new SqlCommand();
            comm.CommandText="pro_tjd";
            comm.CommandType=CommandType.StoredProcedure;
            comm.Connection=conn;
            comm.Parameters.Add("@bm",SqlDbType.NVarChar,12);
            comm.Parameters.Add("@cgj1",SqlDbType.Money);
            comm.Parameters.Add("@cgj2",SqlDbType.Money);
            comm.Parameters.Add("@sl",SqlDbType.Int,4);
            comm.Parameters.Add("@tjyk",SqlDbType.Money);
            comm.Parameters.Add("@rq",SqlDbType.DateTime);
            comm.Parameters[0].Value=tb_bm2.Text;
            comm.Parameters[1].Value=tb_cgj1.Text;
            comm.Parameters[2].Value=tb_cgj2.Text;
            comm.Parameters[3].Value=tb_kc.Text;
            comm.Parameters[4].Value=tb_tjyk.Text;
            // Date only, with the time of day dropped.
            comm.Parameters[5].Value=DateTime.Now.Date;
            
            try
            {
                // Opens only when closed, and the finally block closes it again, so no connection
                // stays open between saves.
                if(conn.State==ConnectionState.Closed)
                    conn.Open();
                comm.ExecuteNonQuery();
                MessageBox.Show("调价单已成功提交。");
                comm.CommandText="";

            }
            catch(Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                conn.Close();
            }
        }
	}
}
