using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace lag.torberex.pub
{
	/// <summary>
	/// Chooses the columns a bill list shows. It opens with the shown columns ticked; on OK the
	/// unticked columns of the list's table are hidden, which the grid follows.
	/// </summary>
	public class FmChooseColumn : System.Windows.Forms.Form
	{
		public System.Windows.Forms.CheckedListBox clb;
		private System.Windows.Forms.Button btok;
		private System.Windows.Forms.Button btcancel;
		private BillListForm fmfront;
		private int intcolumn;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FmChooseColumn()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public BillListForm FmFront
		{
			get {return fmfront;}
			set {fmfront=value;}
		}
		public int IntColumn
		{
			get {return intcolumn;}
			set {intcolumn=value;}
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
			this.clb = new System.Windows.Forms.CheckedListBox();
			this.btok = new System.Windows.Forms.Button();
			this.btcancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// clb
			// 
			this.clb.CheckOnClick = true;
			this.clb.Location = new System.Drawing.Point(16, 16);
			this.clb.Name = "clb";
			this.clb.Size = new System.Drawing.Size(160, 260);
			this.clb.TabIndex = 0;
			// 
			// btok
			// 
			this.btok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btok.Location = new System.Drawing.Point(192, 16);
			this.btok.Name = "btok";
			this.btok.Size = new System.Drawing.Size(64, 24);
			this.btok.TabIndex = 1;
			this.btok.Text = "确定";
			this.btok.Click += new System.EventHandler(this.btok_Click);
			// 
			// btcancel
			// 
			this.btcancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btcancel.Location = new System.Drawing.Point(192, 56);
			this.btcancel.Name = "btcancel";
			this.btcancel.Size = new System.Drawing.Size(64, 24);
			this.btcancel.TabIndex = 2;
			this.btcancel.Text = "取消";
			// 
			// FmChooseColumn
			// 
			this.AcceptButton = this.btok;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btcancel;
			this.ClientSize = new System.Drawing.Size(272, 294);
			this.Controls.Add(this.btcancel);
			this.Controls.Add(this.btok);
			this.Controls.Add(this.clb);
			this.Name = "FmChooseColumn";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "字段选择";
			this.Load += new System.EventHandler(this.FmChooseColumn_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FmChooseColumn_Load(object sender, System.EventArgs e)
		{
			for(int i=0;i<intcolumn;i++)
				clb.SetItemChecked(i,fmfront.Data.Tables["Master"].Columns[i].ColumnMapping!=MappingType.Hidden);
		}

		private void btok_Click(object sender, System.EventArgs e)
		{
			DataTable table=fmfront.Data.Tables["Master"];
			for(int i=0;i<intcolumn;i++)
				table.Columns[i].ColumnMapping=clb.GetItemChecked(i) ? MappingType.Element : MappingType.Hidden;
			// Bound anew, the list's grid makes its columns again from the columns not hidden.
			DataGrid dg=(DataGrid)fmfront.Controls["dg"];
			dg.DataSource=null;
			dg.DataSource=table;
		}
	}
}
