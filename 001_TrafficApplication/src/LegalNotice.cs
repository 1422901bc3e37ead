/*
 * Shows the disclaimer text from the application's resources in a read-only scrolling box and
 * reports the user's answer through DialogResult. Accept sets OK, Decline sets Cancel, and either
 * one closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for LegalNotice.
	/// </summary>
	public class LegalNotice : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbText;
		private System.Windows.Forms.MainMenu mmMenu;
		private System.Windows.Forms.MenuItem miAccept;
		private System.Windows.Forms.MenuItem miDecline;
		private ControlsEx.DialogTitle titleEx;
	

		public LegalNotice()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The text is loaded after InitializeComponent because tbText does not exist before
			// it.
			tbText.Text = TrafficApplication.Properties.Resources.Disclaimer;
			tbText.Focus();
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
			this.tbText = new System.Windows.Forms.TextBox();
			this.titleEx = new ControlsEx.DialogTitle();
			this.mmMenu = new System.Windows.Forms.MainMenu();
			this.miAccept = new System.Windows.Forms.MenuItem();
			this.miDecline = new System.Windows.Forms.MenuItem();
			// 
			// tbText
			// 
			this.tbText.Location = new System.Drawing.Point(4, 29);
			this.tbText.Multiline = true;
			this.tbText.ReadOnly = true;
			this.tbText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbText.Size = new System.Drawing.Size(233, 156);
			// 
			// titleEx
			// 
			this.titleEx.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.titleEx.Location = new System.Drawing.Point(0, 0);
			this.titleEx.Size = new System.Drawing.Size(240, 23);
			this.titleEx.Text = "Legal Notice";
			// 
			// mmMenu
			// 
			this.mmMenu.MenuItems.Add(this.miAccept);
			this.mmMenu.MenuItems.Add(this.miDecline);
			// 
			// miAccept
			// 
			this.miAccept.Text = "Accept";
			this.miAccept.Click += new System.EventHandler(this.Accept_Click);
			// 
			// miDecline
			// 
			this.miDecline.Text = "Decline";
			this.miDecline.Click += new System.EventHandler(this.Decline_Click);
			// 
			// LegalNotice
			// 
			this.Menu = this.mmMenu;
			this.ClientSize = new System.Drawing.Size(240, 188);
			this.ControlBox = false;
			this.Controls.Add(this.titleEx);
			this.Controls.Add(this.tbText);
			this.MinimizeBox = false;
			this.Text = "Traffic";

		}
		#endregion

		/// <summary>
		/// With ControlBox turned off, these two menu items are what close the form and set its
		/// result.
		/// </summary>
		private void Accept_Click( object sender, System.EventArgs e ){
			DialogResult = DialogResult.OK;
			Close();
		}

		private void Decline_Click( object sender, System.EventArgs e ){
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
