using System;
using System.Drawing;
using System.Windows.Forms;
using ControlsEx;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for RenameBookmark.
	/// </summary>
	public class RenameBookmark : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Label textLabel;
		private DialogTitle dialogTitle1;
		private System.Windows.Forms.MainMenu mainMenu1;

		public RenameBookmark()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}
		
		/// <summary>
		/// Hides the form's own Name property. It returns the text box contents untrimmed.
		/// </summary>
		public string Name
		{
			get
			{
				return nameTextBox.Text;
			}
			set
			{
				nameTextBox.Text = value;
			}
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
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.textLabel = new System.Windows.Forms.Label();
			this.dialogTitle1 = new ControlsEx.DialogTitle();
			// 
			// nameTextBox
			// 
			this.nameTextBox.Location = new System.Drawing.Point(64, 83);
			this.nameTextBox.MaxLength = 20;
			this.nameTextBox.Size = new System.Drawing.Size(163, 21);
			// 
			// textLabel
			// 
			this.textLabel.Location = new System.Drawing.Point(13, 83);
			this.textLabel.Size = new System.Drawing.Size(45, 22);
			this.textLabel.Text = "Name :";
			// 
			// dialogTitle1
			// 
			this.dialogTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.dialogTitle1.Location = new System.Drawing.Point(0, 0);
			this.dialogTitle1.Size = new System.Drawing.Size(240, 23);
			this.dialogTitle1.Text = "Rename Bookmark";

			// 
			// RenameBookmark
			// 
			this.ClientSize = new System.Drawing.Size(240, 188);
			this.Controls.Add(this.dialogTitle1);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.textLabel);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Traffic";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RenameBookmark_Closing);

		}
		#endregion

		/// <summary>
		/// Blocks every close while the text is empty or only spaces, so the dialog cannot be
		/// dismissed without a name; closing it with a name accepts it.
		/// </summary>
		private void RenameBookmark_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (nameTextBox.Text.Trim() == String.Empty)
			{
                MessageBox.Show("You must enter a bookmark name.");
				e.Cancel = true;
			}
			else
				this.DialogResult = DialogResult.OK;
		}
	}
}
