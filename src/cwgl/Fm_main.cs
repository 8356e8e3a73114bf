using System;
using System.Drawing;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;
using lag.torberex.pub;

namespace lag.torberex.cwgl
{
	/// <summary>
	/// The MDI main window. Its menu opens the bill lists, the price adjustment and the profit
	/// query as child windows.
	/// </summary>
	public class Fm_main : System.Windows.Forms.Form
	{
		/// <summary>
		/// The connection string every form uses, read from the DSource setting in App.config.
		/// </summary>
		public static string DSource=ConfigurationManager.AppSettings["DSource"];
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mi_djgl;
		private System.Windows.Forms.MenuItem mi_xsdj;
		private System.Windows.Forms.MenuItem mi_cgdj;
		private System.Windows.Forms.MenuItem mi_cwgl;
		private System.Windows.Forms.MenuItem mi_sptj;
		private System.Windows.Forms.MenuItem mi_mlcx;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Fm_main()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mi_djgl = new System.Windows.Forms.MenuItem();
			this.mi_xsdj = new System.Windows.Forms.MenuItem();
			this.mi_cgdj = new System.Windows.Forms.MenuItem();
			this.mi_cwgl = new System.Windows.Forms.MenuItem();
			this.mi_sptj = new System.Windows.Forms.MenuItem();
			this.mi_mlcx = new System.Windows.Forms.MenuItem();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mi_djgl,
																					  this.mi_cwgl});
			// 
			// mi_djgl
			// 
			this.mi_djgl.Index = 0;
			this.mi_djgl.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mi_xsdj,
																					this.mi_cgdj});
			this.mi_djgl.Text = "单据管理";
			// 
			// mi_xsdj
			// 
			this.mi_xsdj.Index = 0;
			this.mi_xsdj.Text = "销售单据";
			this.mi_xsdj.Click += new System.EventHandler(this.mi_xsdj_Click);
			// 
			// mi_cgdj
			// 
			this.mi_cgdj.Index = 1;
			this.mi_cgdj.Text = "采购单据";
			this.mi_cgdj.Click += new System.EventHandler(this.mi_cgdj_Click);
			// 
			// mi_cwgl
			// 
			this.mi_cwgl.Index = 1;
			this.mi_cwgl.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mi_sptj,
																					this.mi_mlcx});
			this.mi_cwgl.Text = "财务管理";
			// 
			// mi_sptj
			// 
			this.mi_sptj.Index = 0;
			this.mi_sptj.Text = "商品调价";
			this.mi_sptj.Click += new System.EventHandler(this.mi_sptj_Click);
			// 
			// mi_mlcx
			// 
			this.mi_mlcx.Index = 1;
			this.mi_mlcx.Text = "毛利查询";
			this.mi_mlcx.Click += new System.EventHandler(this.mi_mlcx_Click);
			// 
			// Fm_main
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(1024, 700);
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu1;
			this.Name = "Fm_main";
			this.Text = "前台管理";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

		}
		#endregion

		[STAThread]
		static void Main() 
		{
			Application.Run(new Fm_main());
		}

		private void showchild(Form fm)
		{
			fm.MdiParent=this;
			fm.Show();
		}

		private void mi_xsdj_Click(object sender, System.EventArgs e)
		{
			showchild(new BillListForm("SellMaster",0));
		}

		private void mi_cgdj_Click(object sender, System.EventArgs e)
		{
			showchild(new BillListForm("PurchaseMaster",0));
		}

		private void mi_sptj_Click(object sender, System.EventArgs e)
		{
			showchild(new PriceAdjustForm());
		}

		private void mi_mlcx_Click(object sender, System.EventArgs e)
		{
			showchild(new ProfitQueryForm());
		}
	}
}
