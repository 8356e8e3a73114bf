/*
 * A modal product picker. On Load it lists Product rows whose 编码 contains StrId. Confirming stores
 * the current row in SelectedRow and also in the static dr of the entry form chosen by StrType. A
 * click or double click on the grid confirms at once. When there is no row, the dialog closes with
 * Retry instead of OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using lag.torberex.cwgl;

namespace lag.torberex.pub
{
	public class Fmproductserch : System.Windows.Forms.Form
	{
		private System.Data.SqlClient.SqlDataAdapter daproduct;	//查询货品的dataadaper
		private System.Data.SqlClient.SqlConnection sqlconn;
		private System.Windows.Forms.DataGrid dg;
		/// <summary>
		/// The substring searched for in 编码; it must be set before the dialog is shown.
		/// </summary>
		private string strid;
		private System.Data.DataSet ds;
		private System.Windows.Forms.Button btenter;	//确定按钮。返回数据
		private System.Windows.Forms.Button btcancle;	//取消按钮
		private System.Windows.Forms.BindingManagerBase bmbook;
		private System.Data.DataRow dr;
		private System.Data.SqlClient.SqlCommand sqlSelectCommand1;

		/// <summary>
		/// "cggl" or "xsgl" chooses which entry form receives the chosen row; any other value only
		/// sets SelectedRow.
		/// </summary>
		private string strtype;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Fmproductserch()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();	
		}

		public string StrId
		{
			get {return strid;}
			set {strid=value;}
		}
		public string StrType
		{
			get {return strtype;}
			set {strtype=value;}
		}
		public System.Data.DataRow SelectedRow
		{
			get {return dr;}
			set {dr=value;}
		}
		/// <summary>
		/// Clean up any resources being used.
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


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.daproduct = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlconn = new System.Data.SqlClient.SqlConnection();
			this.dg = new System.Windows.Forms.DataGrid();
			this.btenter = new System.Windows.Forms.Button();
			this.btcancle = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dg)).BeginInit();
			this.SuspendLayout();
			// 
			// daproduct
			// 
			this.daproduct.SelectCommand = this.sqlSelectCommand1;
			this.daproduct.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
                                                                                                new System.Data.Common.DataTableMapping("Table", "Product", new System.Data.Common.DataColumnMapping[] {
                                                                                                                                                                                                      new System.Data.Common.DataColumnMapping("ID", "ID"),
                                                                                                                                                                                                      new System.Data.Common.DataColumnMapping("编码", "编码"),
                                                                                                                                                                                                      new System.Data.Common.DataColumnMapping("货号", "货号"),
                                                                                                                                                                                                      new System.Data.Common.DataColumnMapping("品名", "品名"),
                                                                                                                                                                                                      new System.Data.Common.DataColumnMapping("颜色", "颜色"),
                                                                                                                                                                                                      new System.Data.Common.DataColumnMapping("尺码", "尺码"),
                                                                                                                                                                                                      new System.Data.Common.DataColumnMapping("零售价", "零售价")})});
			// 
			// sqlSelectCommand1
			// 
			this.sqlSelectCommand1.CommandText = "SELECT ID, 编码, 货号, 品名, 颜色, 尺码, 零售价 FROM Product";
			this.sqlSelectCommand1.Connection = this.sqlconn;
			// 
			// sqlconn
			// 
			this.sqlconn.ConnectionString = "workstation id=dbserver.example;packet size=4096;user id=sa;data source=dbserver.example;persist secu" +
				"rity info=False;initial catalog=torberex";
			// 
			// dg
			// 
			this.dg.AlternatingBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.dg.CaptionVisible = false;
			this.dg.DataMember = "";
			this.dg.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dg.Location = new System.Drawing.Point(16, 16);
			this.dg.Name = "dg";
			this.dg.ReadOnly = true;
			this.dg.Size = new System.Drawing.Size(464, 312);
			this.dg.TabIndex = 1;
			this.dg.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dg_KeyDown);
			this.dg.Click += new System.EventHandler(this.dg_Click);
			this.dg.DoubleClick += new System.EventHandler(this.dg_DoubleClick);
			// 
			// btenter
			// 
			this.btenter.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btenter.Location = new System.Drawing.Point(496, 32);
			this.btenter.Name = "btenter";
			this.btenter.Size = new System.Drawing.Size(64, 24);
			this.btenter.TabIndex = 0;
			this.btenter.Text = "确定";
			this.btenter.Click += new System.EventHandler(this.btenter_Click);
			// 
			// btcancle
			// 
			this.btcancle.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btcancle.Location = new System.Drawing.Point(496, 72);
			this.btcancle.Name = "btcancle";
			this.btcancle.Size = new System.Drawing.Size(64, 24);
			this.btcancle.TabIndex = 2;
			this.btcancle.Text = "取消";
			// 
			// Fmproductserch
			// 
			this.AcceptButton = this.btenter;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btcancle;
			this.ClientSize = new System.Drawing.Size(568, 342);
			this.Controls.Add(this.btcancle);
			this.Controls.Add(this.btenter);
			this.Controls.Add(this.dg);
			this.Name = "Fmproductserch";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "选择产品";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Fmproductserch_KeyDown);
			this.Load += new System.EventHandler(this.Fmproductserch_Load);
			((System.ComponentModel.ISupportInitialize)(this.dg)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void Fmproductserch_Load(object sender, System.EventArgs e)
		{
			sqlconn.ConnectionString=Fm_main.DSource;
			// The where clause is appended to the designer query; for example, StrId "A1" gives
			// the pattern '%A1%'.
			this.daproduct.SelectCommand.CommandText=this.daproduct.SelectCommand.CommandText+" where 编码 like @code";
			this.daproduct.SelectCommand.Parameters.AddWithValue("@code","%"+strid+"%");
			ds=new System.Data.DataSet();
			ds.Tables.Add("product");
			try
			{
				daproduct.Fill(ds,"product");
				dg.DataSource=ds.Tables["product"];
			}
			catch(System.Exception err)
			{
				MessageBox.Show(err.Message);
			}
			// Bound outside the try, so the binding manager exists even when Fill fails and the
			// grid stays empty.
			this.bmbook=this.BindingContext[ds.Tables["product"],""];
			btenter.Focus();
		}

		private void dg_DoubleClick(object sender, System.EventArgs e)
		{
			btenter_Click(sender,e);
		}

		private void btenter_Click(object sender, System.EventArgs e)
		{
			if(bmbook.Position!=-1)
			{
				// The row is taken through DefaultView at the bound position, so it matches the
				// row the grid shows.
				dr=ds.Tables["product"].DefaultView[bmbook.Position].Row;
				if(strtype=="cggl")
					lag.torberex.cggl.PurchaseEntryForm.dr=dr;
				if(strtype=="xsgl")
					lag.torberex.xsgl.SalesEntryForm.dr=dr;
				this.DialogResult=DialogResult.OK;
				this.Close();
			}
			// Position -1 means the search found no rows; Retry lets the caller tell this apart
			// from OK and Cancel.
			if(bmbook.Position==-1)
			{
				this.DialogResult=DialogResult.Retry;
				this.Close();
			}
		}

		private void dg_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter moves focus to OK, which is the accept button.
			if (e.KeyCode == Keys.Enter)
				btenter.Focus();	
		}

		private void Fmproductserch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				btenter.Focus();	
		}

		/// <summary>
		/// A single click on the grid confirms the current row and closes the dialog.
		/// </summary>
		private void dg_Click(object sender, System.EventArgs e)
		{
			btenter_Click(sender,e);
		}
	}
}
