using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using lag.torberex.cwgl;

namespace lag.torberex.pub
{
	/// <summary>
	/// One bill: its header from the master table and its lines from the detail table. The sales
	/// and purchase entry forms differ only in their tables and in the picker's StrType. The header
	/// fields are the master table's columns between ID and the last one, 单据状态.
	/// </summary>
	public abstract class BillEntryForm : System.Windows.Forms.Form
	{
		public System.Windows.Forms.DateTimePicker tddate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_code;
		private System.Windows.Forms.Button bt_find;
		private System.Windows.Forms.DataGrid dg;
		private System.Windows.Forms.Button bt_save;
		private string strmaster;
		private string strdetail;
		private string strtype;
		private string mode;
		private int id;	//单据ID，0表示新单据
		private DataTable master=new DataTable();
		private DataTable lines=new DataTable();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected BillEntryForm(string Strmaster,string Strdetail,string Strtype,int Id,string Mode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			strmaster=Strmaster;
			strdetail=Strdetail;
			strtype=Strtype;
			id=Id;
			mode=Mode;
		}

		/// <summary>
		/// The product row that the picker handed to the entry form's static dr.
		/// </summary>
		protected abstract DataRow Picked
		{
			get;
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
			this.tddate = new System.Windows.Forms.DateTimePicker();
			this.label1 = new System.Windows.Forms.Label();
			this.tb_code = new System.Windows.Forms.TextBox();
			this.bt_find = new System.Windows.Forms.Button();
			this.dg = new System.Windows.Forms.DataGrid();
			this.bt_save = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dg)).BeginInit();
			this.SuspendLayout();
			// 
			// tddate
			// 
			this.tddate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.tddate.Name = "tddate";
			this.tddate.Size = new System.Drawing.Size(112, 21);
			this.tddate.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 128);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "商品编码：";
			// 
			// tb_code
			// 
			this.tb_code.Location = new System.Drawing.Point(80, 124);
			this.tb_code.MaxLength = 12;
			this.tb_code.Name = "tb_code";
			this.tb_code.Size = new System.Drawing.Size(112, 21);
			this.tb_code.TabIndex = 2;
			this.tb_code.Text = "";
			this.tb_code.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_code_KeyDown);
			// 
			// bt_find
			// 
			this.bt_find.Location = new System.Drawing.Point(208, 123);
			this.bt_find.Name = "bt_find";
			this.bt_find.Size = new System.Drawing.Size(72, 23);
			this.bt_find.TabIndex = 3;
			this.bt_find.Text = "选择商品";
			this.bt_find.Click += new System.EventHandler(this.bt_find_Click);
			// 
			// dg
			// 
			this.dg.AlternatingBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.dg.CaptionVisible = false;
			this.dg.DataMember = "";
			this.dg.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dg.Location = new System.Drawing.Point(16, 160);
			this.dg.Name = "dg";
			this.dg.Size = new System.Drawing.Size(760, 320);
			this.dg.TabIndex = 4;
			// 
			// bt_save
			// 
			this.bt_save.Location = new System.Drawing.Point(704, 123);
			this.bt_save.Name = "bt_save";
			this.bt_save.Size = new System.Drawing.Size(72, 23);
			this.bt_save.TabIndex = 5;
			this.bt_save.Text = "保存";
			this.bt_save.Click += new System.EventHandler(this.bt_save_Click);
			// 
			// BillEntryForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(792, 496);
			this.Controls.Add(this.bt_save);
			this.Controls.Add(this.dg);
			this.Controls.Add(this.bt_find);
			this.Controls.Add(this.tb_code);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tddate);
			this.Name = "BillEntryForm";
			this.Load += new System.EventHandler(this.BillEntryForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dg)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void BillEntryForm_Load(object sender, System.EventArgs e)
		{
			SqlDataAdapter da=new SqlDataAdapter("select * from "+strmaster+" where ID=@id",Fm_main.DSource);
			da.SelectCommand.Parameters.AddWithValue("@id",id);
			SqlDataAdapter dadetail=new SqlDataAdapter("select d.产品编码,p.品名,d.数量,d.单价 from "+strdetail+" d join product p on p.编码=d.产品编码 where d.单据ID=@id order by d.ID",Fm_main.DSource);
			dadetail.SelectCommand.Parameters.AddWithValue("@id",id);
			// The lines are kept as text, so that what is typed into the grid reaches the checks of
			// 保存 as it is.
			foreach(string col in new string[]{"产品编码","品名","数量","单价"})
				lines.Columns.Add(col);
			try
			{
				da.Fill(master);
				dadetail.Fill(lines);
			}
			catch(System.Exception err)
			{
				MessageBox.Show(err.Message);
				return;
			}
			// One label and field per header column, four to a row; 日期 takes the date picker.
			for(int i=1;i<master.Columns.Count-1;i++)
			{
				string col=master.Columns[i].ColumnName;
				object value=master.Rows.Count>0 ? master.Rows[0][i] : DBNull.Value;
				Label lb=new Label();
				lb.Text=col+"：";
				lb.Location=new Point(16+(i-1)%4*192,20+(i-1)/4*32);
				lb.Size=new Size(64,20);
				Controls.Add(lb);
				Control field=tddate;
				if(col=="日期")
				{
					if(value!=DBNull.Value)
						tddate.Value=(DateTime)value;
				}
				else
				{
					TextBox tb=new TextBox();
					tb.Name="tb_"+col;
					tb.Text=value.ToString();
					tb.ReadOnly=mode=="view";
					tb.Size=new Size(112,21);
					Controls.Add(tb);
					field=tb;
				}
				field.Location=new Point(lb.Left+64,lb.Top-4);
			}
			dg.DataSource=lines;
			if(mode=="view")
			{
				this.Text=this.Text+"（查看）";
				tddate.Enabled=false;
				dg.ReadOnly=true;
				tb_code.Enabled=false;
				bt_find.Enabled=false;
				bt_save.Enabled=false;
			}
		}

		/// <summary>
		/// Turns the window into a new, empty bill dated today.
		/// </summary>
		public void loadend()
		{
			id=0;
			foreach(Control c in Controls)
				if(c is TextBox)
					c.Text="";
			lines.Clear();
			tddate.Value=DateTime.Today;
		}

		private void tb_code_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode==Keys.Enter)
				bt_find_Click(sender,e);
		}

		private void bt_find_Click(object sender, System.EventArgs e)
		{
			Fmproductserch fs=new Fmproductserch();
			fs.StrId=tb_code.Text;
			fs.StrType=strtype;
			DialogResult result=fs.ShowDialog();
			if(result==DialogResult.OK)
			{
				// A sale starts at the product's retail price; a purchase price is typed in.
				lines.Rows.Add(new object[]{Picked["编码"],Picked["品名"],"1",strtype=="xsgl" ? Picked["零售价"] : ""});
				tb_code.Text="";
			}
			if(result==DialogResult.Retry)
				MessageBox.Show("没有找到编码含有“"+tb_code.Text+"”的商品。");
		}

		private void bt_save_Click(object sender, System.EventArgs e)
		{
			int n=0;
			foreach(DataRow r in lines.Rows)
			{
				int sl;
				decimal dj;
				if(r.RowState==DataRowState.Deleted)
					continue;
				n++;
				if(r["产品编码"].ToString().Trim()=="")
				{
					MessageBox.Show("第"+n+"行没有选择商品。");
					return;
				}
				if(!int.TryParse(r["数量"].ToString(),out sl))
				{
					MessageBox.Show("第"+n+"行的数量不是数字。");
					return;
				}
				if(!decimal.TryParse(r["单价"].ToString(),out dj))
				{
					MessageBox.Show("第"+n+"行的单价不是数字。");
					return;
				}
			}
			SqlConnection conn=new SqlConnection(Fm_main.DSource);
			SqlCommand comm=new SqlCommand("",conn);
			string cols="",values="",sets="";
			for(int i=1;i<master.Columns.Count-1;i++)
			{
				string col=master.Columns[i].ColumnName;
				cols=cols+col+",";
				values=values+"@h"+i+",";
				sets=sets+col+"=@h"+i+",";
				if(col=="日期")
					comm.Parameters.AddWithValue("@h"+i,tddate.Value.Date);
				else
					comm.Parameters.AddWithValue("@h"+i,Controls["tb_"+col].Text);
			}
			comm.Parameters.AddWithValue("@id",id);
			try
			{
				conn.Open();
				// A new bill takes the id the database gives it, so a second 保存 updates it.
				if(id==0)
				{
					comm.CommandText="insert into "+strmaster+"("+cols+"单据状态) values("+values+"'未记帐'); select SCOPE_IDENTITY()";
					id=Convert.ToInt32(comm.ExecuteScalar());
				}
				else
				{
					comm.CommandText="update "+strmaster+" set "+sets+"单据状态='未记帐' where ID=@id";
					comm.ExecuteNonQuery();
				}
				// The lines are written anew.
				comm=new SqlCommand("delete from "+strdetail+" where 单据ID=@id",conn);
				comm.Parameters.AddWithValue("@id",id);
				comm.ExecuteNonQuery();
				comm.CommandText="insert into "+strdetail+"(单据ID,产品编码,数量,单价) values(@id,@bm,@sl,@dj)";
				comm.Parameters.Add("@bm",SqlDbType.NVarChar,12);
				comm.Parameters.Add("@sl",SqlDbType.Int);
				comm.Parameters.Add("@dj",SqlDbType.Money);
				foreach(DataRow r in lines.Rows)
					if(r.RowState!=DataRowState.Deleted)
					{
						comm.Parameters["@bm"].Value=r["产品编码"];
						comm.Parameters["@sl"].Value=r["数量"];
						comm.Parameters["@dj"].Value=r["单价"];
						comm.ExecuteNonQuery();
					}
				MessageBox.Show("单据已保存。");
			}
			catch(System.Exception err)
			{
				MessageBox.Show(err.Message);
			}
			conn.Close();
		}
	}
}
