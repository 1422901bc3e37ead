using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using ControlsEx;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for AboutForm.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPoweredBy;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.TextBox txtEULA;
		private System.Windows.Forms.Label lblLastRefresh;
		private ControlsEx.DialogTitle dialogTitle1;
		private System.Windows.Forms.PictureBox pictureBox1;
	
		/// <summary>
		/// lastRefreshTime is shown on the dialog; a zero tick count means no refresh has happened
		/// yet.
		/// </summary>
		public AboutForm(DateTime lastRefreshTime)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// We set these programmatically instead of through the form designer because
			// it often goes wrong (strips carriage-returns, name changes etc.)
			lblVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			
			// The licence text comes from the resource file, so it keeps its line breaks.
			txtEULA.Text = Properties.Resources.AboutEULA;
			// set the focus on the textbox to scroll through the text incase too small
			txtEULA.Focus();
            
			// Zero ticks is default(DateTime), so it is shown as "(not refreshed)" rather than as
			// a date in year one.
			if (lastRefreshTime.Ticks != 0)
				lblLastRefresh.Text = "Last Refresh: " + lastRefreshTime.ToShortDateString() + " " + lastRefreshTime.ToShortTimeString();
			else
				lblLastRefresh.Text = "Last Refresh: (not refreshed)";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
        
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.lblPoweredBy = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.txtEULA = new System.Windows.Forms.TextBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblLastRefresh = new System.Windows.Forms.Label();
			this.dialogTitle1 = new ControlsEx.DialogTitle();
			// 
			// lblPoweredBy
			// 
			this.lblPoweredBy.Location = new System.Drawing.Point(63, 91);
			this.lblPoweredBy.Size = new System.Drawing.Size(115, 21);
			this.lblPoweredBy.Text = "Powered by elsaDex";
			this.lblPoweredBy.ParentChanged += new System.EventHandler(this.lblPoweredBy_ParentChanged);
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(63, 110);
			this.lblVersion.Size = new System.Drawing.Size(115, 20);
			this.lblVersion.Text = "v 1.?.?.?";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtEULA
			// 
			this.txtEULA.Location = new System.Drawing.Point(4, 146);
			this.txtEULA.Multiline = true;
			this.txtEULA.ReadOnly = true;
			this.txtEULA.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtEULA.Size = new System.Drawing.Size(233, 65);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(90, 27);
			this.pictureBox1.Size = new System.Drawing.Size(60, 60);
			// 
			// lblLastRefresh
			// 
			this.lblLastRefresh.Location = new System.Drawing.Point(4, 127);
			this.lblLastRefresh.Size = new System.Drawing.Size(233, 16);
			this.lblLastRefresh.Text = "Last Refresh: ??";
			this.lblLastRefresh.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// dialogTitle1
			// 
			this.dialogTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.dialogTitle1.Location = new System.Drawing.Point(0, 0);
			this.dialogTitle1.Size = new System.Drawing.Size(240, 23);
			this.dialogTitle1.Text = "About";
			// 
			// AboutForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 214);
			this.Controls.Add(this.dialogTitle1);
			this.Controls.Add(this.lblLastRefresh);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.txtEULA);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblPoweredBy);
			this.MinimizeBox = false;
			this.Text = "Traffic";

		}
		#endregion

		private void lblPoweredBy_ParentChanged(object sender, EventArgs e)
		{
		}
	}
}
