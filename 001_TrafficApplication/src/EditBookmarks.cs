/*
 * Shows the current map's bookmarks from a BookmarkManager and lets the user rename, delete, mark
 * the default (home) and pick a shortcut key, changing the manager's bookmark objects at once. The
 * list box is filled from the manager's enumeration, so list index i is the same bookmark as
 * getBookmark(i); every handler relies on that, and LoadListBox must run after any change to names
 * or membership. Closing the form saves the manager.
 */
using System;
using System.Drawing;
using System.Collections;

using System.Windows.Forms;
using TrafficApplication;
using ControlsEx;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for EditBookmark.
	/// </summary>
	public class EditBookmarks : ControlsEx.FormEx
	{
		private System.Windows.Forms.CheckBox homeCheckBox;
		private System.Windows.Forms.Label shortcutTextBox;
		private ControlsEx.ComboBoxEx shortcutComboBox;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private ControlsEx.ListBoxEx list;
		private BookmarkManager m;
		private BookmarkManager l;

		private ArrayList keyArray;
		private int currentIndex;
		private bool result;

		private System.Windows.Forms.MenuItem myMainMenuTitle;
		private System.Windows.Forms.MenuItem myMenuMenu;
		private System.Windows.Forms.MenuItem myMenuMenuRename;
		private System.Windows.Forms.MenuItem myMenuMenuRemove;
		private ControlsEx.DialogTitle dialogTitle1;
		private System.Windows.Forms.MainMenu mainMenu1;

		public EditBookmarks(BookmarkManager bm)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		
			m = bm;
			l = bm;
			// This list replaces the designer's items; GetShortcutKey looks keys up in this same
			// list so SelectedItem can be set to one of its objects.
			shortcutComboBox.DataSource = m.GetAvailableShortcuts();
			shortcutComboBox.DisplayMember = "Name";
			shortcutComboBox.ValueMember = "Value";

			// if text/combo box is being edited, don't let the form lose the focus
			AddFocusGroupItem(list, 1);
			// combo box must have these entries to gain the focus while being edited!
			AddFocusGroupItem(shortcutComboBox, 1);
			AddFocusGroupItem(homeCheckBox, 1);
			// wee need to take over the control of this from the form
			// ControlsEx will do this automatically but for customised ListBox and DropDown controls
			// we have to do it ourselves.
			shortcutComboBox.FocusProvider = this;
			list.FocusProvider = this;

            LoadListBox();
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
            this.myMainMenuTitle = new System.Windows.Forms.MenuItem();
            this.myMenuMenu = new System.Windows.Forms.MenuItem();
            this.myMenuMenuRename = new System.Windows.Forms.MenuItem();
            this.myMenuMenuRemove = new System.Windows.Forms.MenuItem();
            this.homeCheckBox = new System.Windows.Forms.CheckBox();
            this.shortcutTextBox = new System.Windows.Forms.Label();
            this.shortcutComboBox = new ControlsEx.ComboBoxEx();
            this.list = new ControlsEx.ListBoxEx();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.dialogTitle1 = new ControlsEx.DialogTitle();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.myMainMenuTitle);
            this.mainMenu1.MenuItems.Add(this.myMenuMenu);
            // 
            // myMainMenuTitle
            // 
            this.myMainMenuTitle.Text = "Edit Bookmarks";
            // 
            // myMenuMenu
            // 
            this.myMenuMenu.MenuItems.Add(this.myMenuMenuRename);
            this.myMenuMenu.MenuItems.Add(this.myMenuMenuRemove);
            this.myMenuMenu.Text = "Menu";
            // 
            // myMenuMenuRename
            // 
            this.myMenuMenuRename.Text = "Rename...";
            this.myMenuMenuRename.Click += new System.EventHandler(this.myMenuMenuRename_Clicked);
            // 
            // myMenuMenuRemove
            // 
            this.myMenuMenuRemove.Text = "Delete";
            this.myMenuMenuRemove.Click += new System.EventHandler(this.myMenuMenuRemove_Clicked);
            // 
            // homeCheckBox
            // 
            this.homeCheckBox.Location = new System.Drawing.Point(98, 158);
            this.homeCheckBox.Size = new System.Drawing.Size(107, 22);
            this.homeCheckBox.Text = "Make Default";
            this.homeCheckBox.Click += new System.EventHandler(this.makeDefaultChanged);
            // 
            // shortcutTextBox
            // 
            this.shortcutTextBox.Location = new System.Drawing.Point(36, 127);
            this.shortcutTextBox.Size = new System.Drawing.Size(56, 31);
            this.shortcutTextBox.Text = "Shortcut\r\nKey :";
            // 
            // shortcutComboBox
            // 
            this.shortcutComboBox.FocusProvider = null;
            this.shortcutComboBox.Items.Add("None");
            this.shortcutComboBox.Items.Add("0");
            this.shortcutComboBox.Items.Add("1");
            this.shortcutComboBox.Items.Add("2");
            this.shortcutComboBox.Items.Add("3");
            this.shortcutComboBox.Items.Add("4");
            this.shortcutComboBox.Items.Add("5");
            this.shortcutComboBox.Items.Add("6");
            this.shortcutComboBox.Items.Add("7");
            this.shortcutComboBox.Items.Add("8");
            this.shortcutComboBox.Items.Add("9");
            this.shortcutComboBox.Location = new System.Drawing.Point(98, 130);
            this.shortcutComboBox.Size = new System.Drawing.Size(76, 22);
            this.shortcutComboBox.SelectedIndexChanged += new System.EventHandler(shortcutComboBox_SelectedIndexChanged);
            // 
            // list
            // 
            this.list.ContextMenu = this.contextMenu1;
            this.list.FocusProvider = null;
            this.list.Location = new System.Drawing.Point(16, 31);
            this.list.Size = new System.Drawing.Size(208, 86);
            this.list.SelectedIndexChanged += new System.EventHandler(this.listBoxSelectedIndexChanged);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.menuItem4);
            this.contextMenu1.MenuItems.Add(this.menuItem5);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Rename...";
            this.menuItem4.Click += new System.EventHandler(this.myMenuMenuRename_Clicked);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "Delete";
            this.menuItem5.Click += new System.EventHandler(this.myMenuMenuRemove_Clicked);
            // 
            // dialogTitle1
            // 
            this.dialogTitle1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.dialogTitle1.Location = new System.Drawing.Point(0, 0);
            this.dialogTitle1.Size = new System.Drawing.Size(240, 23);
            this.dialogTitle1.Text = "Edit Bookmarks";
            // 
            // EditBookmark
            // 
            this.ClientSize = new System.Drawing.Size(240, 188);
            this.Controls.Add(this.dialogTitle1);
            this.Controls.Add(this.list);
            this.Controls.Add(this.shortcutTextBox);
            this.Controls.Add(this.shortcutComboBox);
            this.Controls.Add(this.homeCheckBox);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Text = "Traffic";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EditBookmark_Closing);

		}
		#endregion

		private void LoadListBox()
		{
			list.Items.Clear();
			
			System.Collections.IEnumerator enumerator = m.GetEnumerator();
			while (enumerator.MoveNext())
			{
				Bookmark b = (Bookmark)enumerator.Current;
				list.Items.Add(b.getName());
			}

			bool set = (list.Items.Count > 0) ? true : false;
			// Selecting the first row raises listBoxSelectedIndexChanged, which loads the checkbox
			// and shortcut for it.
			list.SelectedIndex = (set == true ? 0 : -1);
			shortcutComboBox.Enabled = set;
			homeCheckBox.Enabled = set;
			foreach (MenuItem mitem in contextMenu1.MenuItems)
			{
				mitem.Enabled = set;
			}
			
			myMenuMenuRename.Enabled = (list.SelectedIndex == -1 ? false : true);
			myMenuMenuRemove.Enabled = (list.SelectedIndex == -1 ? false : true);
		}

		private void myMenuMenuRename_Clicked(object sender, System.EventArgs e)
		{

			RenameBookmark f = new RenameBookmark();	
			// Rename and Delete are disabled when nothing is selected, since getBookmark(-1) would
			// throw.
			Bookmark bookmark = m.getBookmark(list.SelectedIndex);
			f.Name = bookmark.getName();
			
			System.Windows.Forms.DialogResult dr = f.ShowDialog();
			if (dr == DialogResult.OK)
			{
				// Names stay unique within the map, as add keeps them, since delete, default and
				// shortcut find a bookmark by its name.
				Bookmark other = m.find(f.Name);
				if (other != null && other != bookmark)
				{
					MessageBox.Show("A bookmark named " + f.Name + " already exists for this map.");
					return;
				}
				// Only the in-memory name changes; it is stored when the form closes.
				bookmark.setName(f.Name);
				LoadListBox();
			}
		}
		
		private void myMenuMenuRemove_Clicked(object sender, System.EventArgs e)
		{
			MapBookmark b = m.getBookmark(list.SelectedIndex) as MapBookmark;
			if (b != null)
			{
				// Deleting by name removes the selected bookmark, since names are unique within
				// the map.
				m.delete(b.getName());
				LoadListBox();
			}
		}

		private void listBoxSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clearing the list drops the index to -1, which must not reach getBookmark.
			if (list.SelectedIndex < 0)
				return;
			MapBookmark b = m.getBookmark(list.SelectedIndex) as MapBookmark;
			// N.B. Could be off the end of the list
			if (b != null)
			{
				homeCheckBox.Checked = m.isHome(b.getName());
				// A key with no matching entry gives null and clears the selection; setting it
				// fires shortcutComboBox_SelectedIndexChanged, which writes the same key back.
				shortcutComboBox.SelectedItem = GetShortcutKey(b.ShortcutKey);
			}
		}

		private ShortcutKey GetShortcutKey(int key)			
		{
			foreach (ShortcutKey sk in shortcutComboBox.DataSource as ArrayList)
			{
				if (sk.Value == key)
					return sk;
			}
			return null;
		}

		private void shortcutComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int i = list.SelectedIndex;
			if (i >= 0)
			{
				MapBookmark b = m.getBookmark(i) as MapBookmark;
				ShortcutKey key = shortcutComboBox.SelectedItem as ShortcutKey;
				if (key != null)
				{
					// The list text is the bookmark name, so setShortcut finds the selected
					// bookmark by it.
					m.setShortcut(list.SelectedItem as String, key.Value);
				}
			}
		}

		private void makeDefaultChanged(object sender, System.EventArgs e)
		{
			int i = list.SelectedIndex;
			if (i >= 0)
			{
				Bookmark b = m.getBookmark(i);
				object key = shortcutComboBox.SelectedItem;
				if (homeCheckBox.Checked == true)
				{
					m.setHome(list.SelectedItem as String);
				}
				else
				{
					// Unchecking clears home on every bookmark of the map, not only the selected
					// one.
					m.ClearHome();
				}
			}
		}

		private void EditBookmark_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // Saves all maps' bookmarks on every close, whatever changes were made.
            m.save();
            this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
