using ControlsEx;
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for DefineBookmark.
	/// </summary>
	public class DefineBookmark : ControlsEx.FormEx
	{
		private System.Windows.Forms.Panel menuPanel;
		private System.Windows.Forms.CheckBox homeCheckBox;
		private System.Windows.Forms.Label shortcutLabel;
		private ControlsEx.TextBoxEx nameTextBox;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.MainMenu mainMenu1;
		private ControlsEx.ComboBoxEx shortcutComboBox;
		private ControlsEx.DialogTitle dialogTitle1;

		private ArrayList availableKeys;
		/// <summary>
		/// Dialog for adding a bookmark. maxLength caps the name length. Each item in
		/// availableShortcutKeys must expose Name (shown in the list) and Value (the key number).
		/// </summary>
		public DefineBookmark(int maxLength, ArrayList availableShortcutKeys)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			nameTextBox.Text = "";
			nameTextBox.MaxLength = maxLength;

			// Set the focus to the name text field.
			nameTextBox.Focus();

			availableKeys = availableShortcutKeys;

			// The caller's list is bound as it is, not copied, so later changes to that list show
			// up in the combo box.
			shortcutComboBox.DataSource = this.availableKeys;
			shortcutComboBox.DisplayMember = "Name";
			shortcutComboBox.ValueMember = "Value";

			// if text/combo box is being edited, don't let the form lose the focus
			AddFocusGroupItem(nameTextBox, 1);
			// combo box must have these entries to gain the focus while being edited!
			AddFocusGroupItem(shortcutComboBox, 1);
			AddFocusGroupItem(homeCheckBox, 1);
			// wee need to take over the control of this from the form
			// ControlsEx will do this automatically but for customised ListBox and DropDown controls
			// we have to do it ourselves.
			shortcutComboBox.FocusProvider = this;
			nameTextBox.FocusProvider = this;

		}
		/// <summary>
		/// The chained constructor runs first, so this name replaces the empty text it set.
		/// </summary>
		public DefineBookmark(string name, int maxLength, ArrayList availableShortcutKeys)
			: this(maxLength, availableShortcutKeys)
		{
			nameTextBox.Text = name;
		}
		public string BookmarkName
		{
			get
			{
				// Trimmed, so stored names never begin or end with spaces; the result can still be
				// empty.
				return nameTextBox.Text.Trim();
			}
		}
		public bool MakeDefault
		{
			get
			{
				return homeCheckBox.Checked;
			}
		}
		public int ShortcutKey
		{
			get
			{
				// Read this only while an item is selected, because a null SelectedValue makes the
				// unboxing cast throw.
				return (int)shortcutComboBox.SelectedValue;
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
			this.menuPanel = new System.Windows.Forms.Panel();
			this.shortcutComboBox = new ControlsEx.ComboBoxEx();
			this.homeCheckBox = new System.Windows.Forms.CheckBox();
			this.shortcutLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new ControlsEx.TextBoxEx();
			this.nameLabel = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.dialogTitle1 = new ControlsEx.DialogTitle();
			this.menuPanel.Controls.Add(this.shortcutComboBox);
			this.menuPanel.Controls.Add(this.homeCheckBox);
			this.menuPanel.Controls.Add(this.shortcutLabel);
			this.menuPanel.Controls.Add(this.nameTextBox);
			this.menuPanel.Controls.Add(this.nameLabel);
			this.menuPanel.Location = new System.Drawing.Point(3, 30);
			this.menuPanel.Size = new System.Drawing.Size(234, 149);
			// 
			// shortcutComboBox
			// 
			this.shortcutComboBox.FocusProvider = null;
			this.shortcutComboBox.Location = new System.Drawing.Point(65, 63);
			this.shortcutComboBox.Size = new System.Drawing.Size(70, 22);
			// 
			// homeCheckBox
			// 
			this.homeCheckBox.Location = new System.Drawing.Point(65, 108);
			this.homeCheckBox.Size = new System.Drawing.Size(107, 22);
			this.homeCheckBox.Text = "Make Default";
			// 
			// shortcutLabel
			// 
			this.shortcutLabel.Location = new System.Drawing.Point(3, 63);
			this.shortcutLabel.Size = new System.Drawing.Size(56, 31);
			this.shortcutLabel.Text = "Shortcut\r\nKey :";
			// 
			// nameTextBox
			// 
			this.nameTextBox.AllowPhoneChars = false;
			this.nameTextBox.FocusProvider = null;
			this.nameTextBox.Location = new System.Drawing.Point(65, 20);
			this.nameTextBox.MaxLength = 20;
			this.nameTextBox.Numeric = false;
			this.nameTextBox.Size = new System.Drawing.Size(166, 21);
			// 
			// nameLabel
			// 
			this.nameLabel.Location = new System.Drawing.Point(3, 20);
			this.nameLabel.Size = new System.Drawing.Size(45, 22);
			this.nameLabel.Text = "Name :";
			// 
			// dialogTitle1
			// 
			this.dialogTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.dialogTitle1.Location = new System.Drawing.Point(0, 0);
			this.dialogTitle1.Size = new System.Drawing.Size(240, 23);
			this.dialogTitle1.Text = "Add Bookmark";
			// 
			// DefineBookmark
			// 
			this.ClientSize = new System.Drawing.Size(240, 188);
			this.Controls.Add(this.dialogTitle1);
			this.Controls.Add(this.menuPanel);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Traffic";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.DefineBookmark_Closing);

		}
		#endregion

		/// <summary>
		/// Closing the dialog accepts it; an empty name is left for the caller to refuse.
		/// </summary>
		private void DefineBookmark_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}
	}
}
