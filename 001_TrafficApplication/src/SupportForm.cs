/*
 * Shows support contacts and two link labels. Tapping a link starts the browser executable with
 * that link's address through Utility.CreateProcess. Both links join focus group 1 in the
 * constructor.
 */
using System;
using System.Windows.Forms;
using ControlsEx;
namespace TrafficApplication 
{
	public class SupportForm : FormEx
	{
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private ControlsEx.LinkLabel _linkHandango;
		private DialogTitle dialogTitle1;
		private ControlsEx.LinkLabel linkLabel1;

		public SupportForm()
		{
			InitializeComponent();
			AddFocusGroupItem(this._linkHandango, 1);
			AddFocusGroupItem(this.linkLabel1, 1);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose( disposing );
		}

#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this._linkHandango = new ControlsEx.LinkLabel();
			this.linkLabel1 = new ControlsEx.LinkLabel();
			this.dialogTitle1 = new ControlsEx.DialogTitle();
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(3, 62);
			this.label1.Size = new System.Drawing.Size(100, 20);
			this.label1.Text = "Billing Issues:";
			this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(3, 113);
			this.label2.Size = new System.Drawing.Size(136, 20);
			this.label2.Text = "Data Service Issues:";
			this.label3.Location = new System.Drawing.Point(3, 133);
			this.label3.Size = new System.Drawing.Size(100, 20);
			this.label3.Text = "Call your carrier";
			this.label4.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(3, 165);
			this.label4.Size = new System.Drawing.Size(196, 20);
			this.label4.Text = "Technical / Application issues:";
			this.label5.Location = new System.Drawing.Point(3, 26);
			this.label5.Size = new System.Drawing.Size(233, 36);
			this.label5.Text = "Please use the following for any questions with the Traffic application:";
			this._linkHandango.FocusProvider = this;
			this._linkHandango.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Underline);
			this._linkHandango.Location = new System.Drawing.Point(3, 82);
			this._linkHandango.Size = new System.Drawing.Size(120, 21);
			this._linkHandango.Text = "www.handango.com";
			this._linkHandango.Click += new System.EventHandler(this._linkHandango_Click);
			this.linkLabel1.FocusProvider = this;
			this.linkLabel1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Underline);
			this.linkLabel1.Location = new System.Drawing.Point(3, 184);
			this.linkLabel1.Size = new System.Drawing.Size(173, 21);
			this.linkLabel1.Text = "www.traffic-help.example/trafficsupport";
			this.linkLabel1.Click += new System.EventHandler(this.LinkLink);
			this.dialogTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.dialogTitle1.Location = new System.Drawing.Point(0, 0);
			this.dialogTitle1.Size = new System.Drawing.Size(240, 23);
			this.dialogTitle1.Text = "Support";
			this.ClientSize = new System.Drawing.Size(240, 214);
			this.Controls.Add(this.dialogTitle1);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this._linkHandango);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.MinimizeBox = false;
			this.Text = "Traffic";
		}
#endregion
	
		/// <summary>
		/// No ProcessInfo is passed, so CreateProcess closes the new process handles itself; the
		/// launch result is not checked.
		/// </summary>
		private void _linkHandango_Click(object sender, EventArgs e)
		{
			Utility.CreateProcess("iexplore.exe", "http://www.handango.com", null);
		}

		private void LinkLink(object sender, EventArgs e)
		{
			Utility.CreateProcess("iexplore.exe", "http://www.traffic-help.example/trafficsupport", null);
		}
	}
}
