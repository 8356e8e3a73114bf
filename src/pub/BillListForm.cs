/*
 * Lists bill headers from the table named in strtable, showing only rows whose 单据状态 equals the
 * text chosen in cbstate. It lets the user add, view, edit, post (记帐) or delete a bill. Load
 * builds the first query and the binding manager bm, and the state combo and the refresh button
 * rebuild the "Master" table the same way. Each row action reads bm.Position against
 * Data.Tables["Master"].DefaultView. Add, view and edit open a sales or purchase entry form as an
 * MDI child of ParentForm, activating one already open under the same Name instead. Posting and
 * deleting call a stored procedure with the row's first column as @djid, then refresh.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using lag.torberex.cwgl;

namespace lag.torberex.pub
{
	public class BillListForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btadd;
		private System.Windows.Forms.Button btedit;
		private System.Windows.Forms.Button btdel;
		private System.Windows.Forms.Button btchoose;
		private System.Windows.Forms.Button btref;
		private System.Windows.Forms.Button btjz;
		/// <summary>
		/// Table name used in every query; the row actions only act when it is "SellMaster" or
		/// "PurchaseMaster".
		/// </summary>
		private string strtable;
		private string sqlcommand;
		private int stage;	//记帐标志，未记帐和已记帐0表示未记帐1表示已经记帐。
		private int firstload=0;//判断是否是第一次窗口加载的变量，防止再次load时会数据重复添加
		private System.Windows.Forms.ComboBox cbstate;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Holds a single table, "Master", which is dropped and re-added on each reload.
		/// </summary>
		public System.Data.DataSet Data=new System.Data.DataSet();	//datagrid的数据集
		private System.Windows.Forms.DataGrid dg;
		private System.Data.SqlClient.SqlDataAdapter da;
		/// <summary>
		/// Tracks the grid's current row. It is replaced on reload because the re-added table is a
		/// new object.
		/// </summary>
		private System.Windows.Forms.BindingManagerBase bm;
		private System.Windows.Forms.Button btlook;
		/// <summary>
		/// Created in Load and reused by posting and deletion, which open it if closed and close it
		/// after each call.
		/// </summary>
		private System.Data.SqlClient.SqlConnection sqlconn;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		public BillListForm(string Strtable,int Stage)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			strtable=Strtable;
			stage=Stage;
			// Index 0 is "未记帐" and 1 is "已记帐", so Stage must be 0 or 1. Setting it here fires
			// cbstate_SelectedIndexChanged before Load, while firstload is still 0, so only the
			// button states change.
			cbstate.SelectedIndex=stage;
		}
      
		public string Strtable
		{
			get {return this.strtable;}
			set	{this.strtable=value;}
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
			this.btadd = new System.Windows.Forms.Button();
			this.btedit = new System.Windows.Forms.Button();
			this.btdel = new System.Windows.Forms.Button();
			this.btchoose = new System.Windows.Forms.Button();
			this.btref = new System.Windows.Forms.Button();
			this.dg = new System.Windows.Forms.DataGrid();
			this.btjz = new System.Windows.Forms.Button();
			this.cbstate = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btlook = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dg)).BeginInit();
			this.SuspendLayout();
			// 
			// btadd
			// 
			this.btadd.Location = new System.Drawing.Point(24, 24);
			this.btadd.Name = "btadd";
			this.btadd.Size = new System.Drawing.Size(56, 23);
			this.btadd.TabIndex = 0;
			this.btadd.Text = "添加";
			this.btadd.Click += new System.EventHandler(this.btadd_Click);
			// 
			// btedit
			// 
			this.btedit.Location = new System.Drawing.Point(168, 24);
			this.btedit.Name = "btedit";
			this.btedit.Size = new System.Drawing.Size(56, 23);
			this.btedit.TabIndex = 1;
			this.btedit.Text = "修改";
			this.btedit.Click += new System.EventHandler(this.btedit_Click);
			// 
			// btdel
			// 
			this.btdel.Location = new System.Drawing.Point(240, 24);
			this.btdel.Name = "btdel";
			this.btdel.Size = new System.Drawing.Size(56, 23);
			this.btdel.TabIndex = 2;
			this.btdel.Text = "删除";
			this.btdel.Click += new System.EventHandler(this.btdel_Click);
			// 
			// btchoose
			// 
			this.btchoose.Location = new System.Drawing.Point(384, 24);
			this.btchoose.Name = "btchoose";
			this.btchoose.Size = new System.Drawing.Size(56, 23);
			this.btchoose.TabIndex = 3;
			this.btchoose.Text = "字段选择";
			this.btchoose.Click += new System.EventHandler(this.btchoose_Click);
			// 
			// btref
			// 
			this.btref.Location = new System.Drawing.Point(456, 24);
			this.btref.Name = "btref";
			this.btref.Size = new System.Drawing.Size(56, 23);
			this.btref.TabIndex = 4;
			this.btref.Text = "刷新";
			this.btref.Click += new System.EventHandler(this.btref_Click);
			// 
			// dg
			// 
			this.dg.AlternatingBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.dg.CaptionVisible = false;
			this.dg.DataMember = "";
			this.dg.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dg.Location = new System.Drawing.Point(16, 64);
			this.dg.Name = "dg";
			this.dg.ReadOnly = true;
			this.dg.Size = new System.Drawing.Size(760, 424);
			this.dg.TabIndex = 5;
			this.dg.DoubleClick += new System.EventHandler(this.dg_DoubleClick);
			// 
			// btjz
			// 
			this.btjz.Location = new System.Drawing.Point(312, 24);
			this.btjz.Name = "btjz";
			this.btjz.Size = new System.Drawing.Size(56, 23);
			this.btjz.TabIndex = 6;
			this.btjz.Text = "记帐";
			this.btjz.Click += new System.EventHandler(this.btjz_Click);
			// 
			// cbstate
			// 
			this.cbstate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbstate.Items.AddRange(new object[] {
															 "未记帐",
															 "已记帐"});
			this.cbstate.Location = new System.Drawing.Point(696, 24);
			this.cbstate.Name = "cbstate";
			this.cbstate.Size = new System.Drawing.Size(88, 20);
			this.cbstate.TabIndex = 7;
			this.cbstate.SelectedIndexChanged += new System.EventHandler(this.cbstate_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(592, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 8;
			this.label1.Text = "选择要显示单据：";
			// 
			// btlook
			// 
			this.btlook.Location = new System.Drawing.Point(96, 24);
			this.btlook.Name = "btlook";
			this.btlook.Size = new System.Drawing.Size(56, 23);
			this.btlook.TabIndex = 9;
			this.btlook.Text = "查看";
			this.btlook.Click += new System.EventHandler(this.btlook_Click);
			// 
			// BillListForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(804, 502);
			this.Controls.Add(this.btlook);
			this.Controls.Add(this.cbstate);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btjz);
			this.Controls.Add(this.dg);
			this.Controls.Add(this.btref);
			this.Controls.Add(this.btchoose);
			this.Controls.Add(this.btdel);
			this.Controls.Add(this.btedit);
			this.Controls.Add(this.btadd);
			this.Name = "Fmdjgl";
			this.Text = "单据管理";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.BillListForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dg)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void BillListForm_Load(object sender, System.EventArgs e)
		{
			// The filter value is the combo text itself; for example, Stage 1 selects rows whose
			// 单据状态 is '已记帐'.
			sqlcommand="select * from "+strtable+" where 单据状态='"+cbstate.SelectedItem+"'";
			sqlconn=new SqlConnection(Fm_main.DSource);
			da=new SqlDataAdapter(sqlcommand,sqlconn);
			// The table is added before Fill so it exists, and bm can bind to it, even if Fill
			// throws.
			Data.Tables.Add("Master");
			try
			{
				da.Fill(Data,"Master");
				dg.DataSource=Data.Tables["Master"];
			}
			catch(System.Exception err)
			{
				MessageBox.Show(err.Message);
			}
			firstload=1;
			this.bm=this.BindingContext[Data.Tables["Master"],""];
		}

		private void cbstate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(firstload!=0)
			{
				// Removing and re-adding the table gives the refill an empty schema, not just an
				// empty row set.
				Data.Tables["Master"].Clear();
				Data.Tables.Remove("Master");
				Data.Tables.Add("Master");
				sqlcommand="select * from "+strtable+" where 单据状态='"+cbstate.SelectedItem+"'";	//整个select语句
				SqlConnection conn=new SqlConnection(Fm_main.DSource);
				da=new SqlDataAdapter(sqlcommand,conn);
				try
				{
					da.Fill(Data,"Master");
					dg.DataSource=Data.Tables["Master"];
					this.bm=this.BindingContext[Data.Tables["Master"],""];
				}
				catch(System.Exception err)
				{
					MessageBox.Show(err.Message);
				}
			}
			// A posted bill cannot be posted or deleted again, so the 已记帐 view disables both
			// buttons, and the 未记帐 view enables them again.
			if(cbstate.SelectedItem.ToString()=="已记帐")
			{
				btjz.Enabled=false;
				btdel.Enabled=false;
			}
			if(cbstate.SelectedItem.ToString()=="未记帐")
			{
				btjz.Enabled=true;
				btdel.Enabled=true;					
			}

		}

		private void btchoose_Click(object sender, System.EventArgs e)
		{
			int i,j;
			// Gives the dialog this form, the column count and every Master column name in order,
			// then shows it modally.
			FmChooseColumn Fmc=new FmChooseColumn();
			i=Data.Tables["Master"].Columns.Count;
			Fmc.FmFront=this;
			Fmc.IntColumn=i;
			for(j=0;j<i;j++)
				Fmc.clb.Items.Add(Data.Tables["Master"].Columns[j].ColumnName);
			Fmc.ShowDialog();
		}

		private void btadd_Click(object sender, System.EventArgs e)
		{
			// Only one new-sales form stays open: an MDI child already named "xslradd" is
			// activated instead of creating another.
			if(strtable=="SellMaster")	//批发销售记录
			{
				bool b=false;
				foreach(Form fm in this.ParentForm.MdiChildren)
					if(fm.Name=="xslradd")
					{
						fm.Activate();
						b=true;
					}
				if(!b)
				{
					// Opens with id 1, mode "new" and today's date; loadend is called after Show.
					lag.torberex.xsgl.SalesEntryForm fx=new lag.torberex.xsgl.SalesEntryForm(1,"new");
					fx.Name="xslradd";
					fx.MdiParent=this.ParentForm;
					fx.tddate.Value=System.DateTime.Today;
					fx.Show();	
					fx.loadend();
				}
			}
			if(strtable=="PurchaseMaster")	//采购进货记录
			{
				bool b=false;
				foreach(Form fm in this.ParentForm.MdiChildren)
					if(fm.Name=="cglradd")
					{
						fm.Activate();
						b=true;
					}
				if(!b)
				{
					lag.torberex.cggl.PurchaseEntryForm fx=new lag.torberex.cggl.PurchaseEntryForm(1,"new");
					fx.Name="cglradd";
					fx.MdiParent=this.ParentForm;
					fx.tddate.Value=System.DateTime.Today;
					fx.Show();	
					fx.loadend();
				}
			}
		
		}

		private void btedit_Click(object sender, System.EventArgs e)
		{
			string str;
			// Position is negative when the view has no rows.
			if(bm.Position<0)
				return;
			if(strtable=="SellMaster")	//批发销售记录
			{
				// For SellMaster the status is read from column 9, and for PurchaseMaster from
				// column 10. Only "未记帐" bills open for editing, using column 0 as the bill id.
				str=Data.Tables["Master"].DefaultView[bm.Position][9].ToString().Trim();
				bool b=false;
				if(str=="未记帐")
				{
					foreach(Form fm in this.ParentForm.MdiChildren)
						if(fm.Name=="xslredit")
						{
							fm.Activate();
							b=true;
						}
					if(!b)
					{
						lag.torberex.xsgl.SalesEntryForm fx=new lag.torberex.xsgl.SalesEntryForm(int.Parse(Data.Tables["Master"].DefaultView[bm.Position][0].ToString()),"new");
						fx.Name="xslredit";
						fx.MdiParent=this.ParentForm;
						fx.Show();	
					}
				}
				if(str=="已记帐")
					MessageBox.Show("单据已经记帐，不能修改。");
			}
			if(strtable=="PurchaseMaster")	//采购进货记录
			{
				
				str=Data.Tables["Master"].DefaultView[bm.Position][10].ToString().Trim();
				if(str=="未记帐")
				{
					bool b=false;
					foreach(Form fm in this.ParentForm.MdiChildren)
						if(fm.Name=="cglredit")
						{
							fm.Activate();
							b=true;
						}
					if(!b)
					{
						lag.torberex.cggl.PurchaseEntryForm fx=new lag.torberex.cggl.PurchaseEntryForm(int.Parse(Data.Tables["Master"].DefaultView[bm.Position][0].ToString()),"new");
						fx.Name="cglredit";
						fx.MdiParent=this.ParentForm;
						fx.tddate.Value=System.DateTime.Today;
						fx.Show();	
					}
				}
				if(str=="已记帐")
					MessageBox.Show("单据已经记帐，不能修改。");

			}
		}

		/// <summary>
		/// Double-clicking the grid behaves like the view button.
		/// </summary>
		private void dg_DoubleClick(object sender, System.EventArgs e)
		{
			btlook_Click(sender,e);
		}


		/// <summary>
		/// Re-runs the Load query for the current cbstate text. Posting and deletion also call it
		/// afterwards.
		/// </summary>
		private void btref_Click(object sender, System.EventArgs e)
		{
			Data.Tables["Master"].Clear();
			Data.Tables.Remove("Master");
			Data.Tables.Add("Master");
			sqlcommand="select * from "+strtable+" where 单据状态='"+cbstate.SelectedItem+"'";
			SqlConnection conn=new SqlConnection(Fm_main.DSource);
			da=new SqlDataAdapter(sqlcommand,conn);
			try
			{
				da.Fill(Data,"Master");
				dg.DataSource=Data.Tables["Master"];
				this.bm = this.BindingContext[Data.Tables["Master"],""];
			}
			catch(System.Exception err)
			{
				MessageBox.Show(err.Message);
			}

		}

		private void btlook_Click(object sender, System.EventArgs e)
		{
			if(bm.Position<0)
				return;
			if(strtable=="SellMaster")	//批发销售记录
			{
				// Viewing reuses the names "xslradd" and "cglradd" from the add path, so an open
				// add form is activated instead of opening the selected bill.
				bool b=false;
				foreach(Form fm in this.ParentForm.MdiChildren)
					if(fm.Name=="xslradd")
					{
						fm.Activate();
						b=true;
					}
				if(!b)
				{
					// Mode "view", with the selected row's column 0 as the id.
					lag.torberex.xsgl.SalesEntryForm fx=new lag.torberex.xsgl.SalesEntryForm
						(int.Parse(Data.Tables["Master"].DefaultView[bm.Position][0].ToString()),"view");
					fx.Name="xslradd";
					fx.MdiParent=this.ParentForm;
					fx.tddate.Value=System.DateTime.Today;
					fx.Show();	
				}
			}
			if(strtable=="PurchaseMaster")	//采购进货记录
			{
				bool b=false;
				foreach(Form fm in this.ParentForm.MdiChildren)
					if(fm.Name=="cglradd")
					{
						fm.Activate();
						b=true;
					}
				if(!b)
				{
					lag.torberex.cggl.PurchaseEntryForm fx=new lag.torberex.cggl.PurchaseEntryForm
						(int.Parse(Data.Tables["Master"].DefaultView[bm.Position][0].ToString()),"view");
					fx.Name="cglradd";
					fx.MdiParent=this.ParentForm;
					fx.tddate.Value=System.DateTime.Today;
					fx.Show();	
				}
			}
		}

		private void btjz_Click(object sender, System.EventArgs e)
		{
			//执行记帐存储过程
			if(bm.Position>=0)
			{
				// Uses the connection created in Load; it is opened only if closed and always
				// closed in finally.
				SqlCommand sqlcomm=new SqlCommand();
				sqlcomm.Connection=sqlconn;	
				if(strtable=="SellMaster")
					sqlcomm.CommandText="pro_sell";
				if(strtable=="PurchaseMaster")
					sqlcomm.CommandText="pro_purchase";
				sqlcomm.CommandType=System.Data.CommandType.StoredProcedure;
				// Column 0 of the selected row becomes the int @djid; for example, a row whose
				// first column is 57 posts bill 57.
				sqlcomm.Parameters.Add(new SqlParameter("@djid",System.Data.SqlDbType.Int,8));
				sqlcomm.Parameters[0].Value=Data.Tables["Master"].DefaultView[bm.Position][0];
				try
				{
					if(sqlconn.State==System.Data.ConnectionState.Closed)
						sqlconn.Open();
					sqlcomm.ExecuteNonQuery();
					sqlcomm.CommandText="";
				}
				catch(System.Exception err)
				{
					MessageBox.Show(err.Message);
				}
				finally
				{
					sqlconn.Close();
				}
				//记帐后刷新datagird

			}
			else
				MessageBox.Show("没有选中行");
			// Refresh runs whether or not a row was selected and whether or not the call failed.
			btref_Click(sender,e);
		}

		private void btdel_Click(object sender, System.EventArgs e)
		{	
			// Unlike posting, deletion with no selected row returns without refreshing.
			if(bm.Position<0)
			{
				MessageBox.Show("没有选中行");
				return;
			}
			SqlCommand sqlcomm=new SqlCommand();
			sqlcomm.Connection=sqlconn;	
			// pro_delsel is used for sales and pro_delpurchase for purchases, with the same @djid
			// as posting.
			if(strtable=="SellMaster")
				sqlcomm.CommandText="pro_delsel";
			if(strtable=="PurchaseMaster")
				sqlcomm.CommandText="pro_delpurchase";
			sqlcomm.CommandType=System.Data.CommandType.StoredProcedure;
			sqlcomm.Parameters.Add(new SqlParameter("@djid",System.Data.SqlDbType.Int,8));
			sqlcomm.Parameters[0].Value=Data.Tables["Master"].DefaultView[bm.Position][0];
			try
			{
				if(sqlconn.State==System.Data.ConnectionState.Closed)
					sqlconn.Open();
				sqlcomm.ExecuteNonQuery();
				sqlcomm.CommandText="";
			}
			catch(System.Exception err)
			{
				MessageBox.Show(err.Message);
			}
			finally
			{
				sqlconn.Close();
			}
			//删除后刷新datagird
			btref_Click(sender,e);

		}

	}
}
