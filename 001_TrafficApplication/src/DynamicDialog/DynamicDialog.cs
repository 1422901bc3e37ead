/*
 * Builds a form at run time from a message segment and writes the user's input back into it. Init
 * lays out one control per supported item, top to bottom, and records each editable control in
 * hash_ under its item id. When the form closes, OnClosed copies each recorded control's state
 * into the matching segment item. Response then asks the segment for a reply keyed by the OK or
 * Cancel command id.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using ControlsEx;
using TrafficComms;

namespace TrafficApplication.DynamicDialog
{
	public class TrafficDialogBase : FormEx
	{
		protected MessageSegment2 segment_ = null;
		/// <summary>
		/// Maps an item id to the control that edits it, and only editable items are added; a
		/// duplicate id makes Hashtable.Add throw.
		/// </summary>
		protected Hashtable hash_ = new Hashtable(10);

		public TrafficDialogBase()
		{
			InitializeComponent();
		}
	
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
		}
		#endregion

		protected void UpdateUI(){
			foreach( int key in hash_.Keys ){
				UpdateUI( key,hash_[key] );
			}
		}

		/// <summary>
		/// A control that is not a combo box, text box or multi-select control throws
		/// ArgumentException, and that exception would surface from OnClosed.
		/// </summary>
		protected void UpdateUI( int key, object item ){
			if( item is ComboBox ){
				UpdateUI( key,item as ComboBox );
			} else if( item is TextBoxBase ){
				UpdateUI( key,item as TextBoxBase );
			} else if( item is MultiSelectControl ){
				UpdateUI( key, item as MultiSelectControl );
			} else {
			    throw new ArgumentException("Traffic Dialog : Unsupported type");
			}
		}

		protected void UpdateUI( int key, ComboBox box ){
			// Stores the selected index rather than the selected value; the index is -1 when
			// nothing is selected.
			SingleChoiceItem single = segment_.GetItem( key ) as SingleChoiceItem;
			single.SelectedItem = box.SelectedIndex;
		}

		protected void UpdateUI( int key, TextBoxBase box ){
			TextItem text = segment_.GetItem( key ) as TextItem;
			text.Text = box.Text;
		}

		protected void UpdateUI( int key, MultiSelectControl mc ){
			ChoiceItem choice = segment_.GetItem( key ) as ChoiceItem;
			for( int i=0; i < choice.Options.Count; i++ ){
				// The option is written back after the change, so the change is kept even when
				// Option is a value type and the cast yields a copy.
				Option option = (TrafficComms.Option) choice.Options[i];
				option.Selected = mc.Checked(i);
				choice.Options[i] = option;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Control state is copied into the segment before base.OnClosed raises Closed, so
			// handlers of that event already see the edited items.
			UpdateUI( );
			base.OnClosed (e);
		}
	}

	public class DynamicDialog : TrafficDialogBase, TrafficDialogInterface
	{
		private const int MARGIN = 5;
		private const int PADDING = 3;
		private const int ITEM_WIDTH = 220;
		
		private ControlsEx.DialogTitle titleEx;
		private MenuItem miOK;
		private MenuItem miCancel;
		private MainMenu menu;
		
		public DynamicDialog()
		{
			InitializeComponent();
		}

		public DynamicDialog( MessageSegment2 segment )
			: this(){
			segment_ = segment;
			Init();
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.menu = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.titleEx = new ControlsEx.DialogTitle();

			this.menu.MenuItems.Add( this.miOK );
			this.menu.MenuItems.Add( this.miCancel );

			this.miOK.Text = "";
			this.miCancel.Text = "";
			this.miCancel.Click += new System.EventHandler(this.Cancel_Click);

			this.titleEx.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.titleEx.Location = new System.Drawing.Point(0, 0);
			this.titleEx.Size = new System.Drawing.Size(240, 23);

			this.Menu = this.menu;
			this.ClientSize = new System.Drawing.Size(240, 188);
			this.ControlBox = false;
			this.Controls.Add(this.titleEx);
			this.MinimizeBox = false;
			this.Text = "Traffic";
		}
		#endregion

		private void Init( ){
			titleEx.Text = segment_.Title;
			foreach( TrafficComms.Item item in segment_.Items ){
				// Item types 3, 4 and 2 map to read-only text, an edit box and a combo box; any
				// other type is skipped and gets no control.
				if( (int)item.ItemType == 3 ){
					AddText( item );
				} else if( (int)item.ItemType == 4 ){
					AddEditItem( item );
				} else if( (int)item.ItemType == 2 ){
					AddComboBox( item );
				}
			} 

			// A command with an empty title leaves its menu item blank, and in that case OK gets
			// no click handler.
			if( segment_.OKCommand.Title != string.Empty ){
				this.miOK.Text = segment_.OKCommand.Title;
				this.miOK.Click += new System.EventHandler(this.OK_Click);
			}
			if( segment_.CancelCommand.Title != string.Empty ){
				this.miCancel.Text = segment_.CancelCommand.Title;
				this.miCancel.Click += new System.EventHandler(this.Cancel_Click);
			}
		}

		private void AddEditItem( TrafficComms.Item item ){
			// Each item starts PADDING below the bottom of the last control added, so the first
			// item, under the 23-pixel title, starts at 23 + 3 = 26. A title label, when present,
			// pushes the edit box down to the label's bottom with no padding.
			int y = GetLastLocation() + PADDING;
			EditItem dialogItem = (EditItem)item;
			if( dialogItem.Title != string.Empty ){
				Label label = new Label();
				label.Location = new Point( MARGIN, y );
				label.Width = ITEM_WIDTH;
				label.Font = new Font("Tahoma",9.0f,FontStyle.Bold);
				label.Text = dialogItem.Title;
				Controls.Add( label );
				y = GetLastLocation( );
			}

			TextBoxEx text = new TextBoxEx();
			text.Location = new Point( MARGIN, y );
			text.Width = ITEM_WIDTH;
			text.Text = dialogItem.Text;
			text.FocusProvider = this;
			Controls.Add( text );

			hash_.Add( item.ItemId,text );

			AddFocusGroupItem( text, 1 );
		}
		
		private void AddText( TrafficComms.Item item ){
			int y = GetLastLocation() + PADDING;
			TextItem dialogItem = (TextItem)item;
			if( dialogItem.Title != string.Empty ){
				Label label = new Label();
				label.Location = new Point( MARGIN, y );
				label.Width = ITEM_WIDTH;
				label.Font = new Font("Tahoma",9.0f,FontStyle.Bold);
				label.Text = dialogItem.Title;
				Controls.Add( label );
				y = GetLastLocation( );
			}

			// Text items are display-only and never enter hash_, so closing the form writes
			// nothing back for them.
			if( dialogItem.Text != string.Empty ){
				LabelEx text = new LabelEx();
				text.AutoSize = true;
				text.Location = new Point( MARGIN, y );
				text.Width = ITEM_WIDTH;
				text.Text = dialogItem.Text;
				Controls.Add( text );
			}
		}
		
		private void AddComboBox( TrafficComms.Item item ){
			int y = GetLastLocation() + PADDING;
			SingleChoiceItem dialogItem = (SingleChoiceItem)item;
			if( dialogItem.Title != string.Empty ){
				Label label = new Label();
				label.Location = new Point( MARGIN, y );
				label.Width = ITEM_WIDTH;
				label.Font = new Font("Tahoma",9.0f,FontStyle.Bold);
				label.Text = dialogItem.Title;
				Controls.Add( label );
				y = GetLastLocation( );
			}

			ComboBoxEx box = new ComboBoxEx( );
			box.Location = new Point( MARGIN, y );
			box.Width = ITEM_WIDTH/2;
			// The box shares the dialog's binding context from the start: without it Mono binds the
			// list only later, drops the selection set below and shows the first option.
			box.BindingContext = this.BindingContext;
			// The item itself is the list source; its options show their Title and are identified
			// by Id.
			box.DataSource = dialogItem;
			box.DisplayMember = "Title";
			box.ValueMember = "Id";
			box.FocusProvider = this;
			Controls.Add( box );

			hash_.Add( dialogItem.ItemId,box );

			// The selection is set after the box is added and bound, matching the item's
			// SelectedItem against Id.
			box.SelectedValue = dialogItem.SelectedItem;

			AddFocusGroupItem( box, 1 );
		}

		private int GetLastLocation( ){
			// Returns the bottom edge of the most recently added control. This relies on titleEx
			// always being present, so the collection is never empty.
			return Controls[Controls.Count - 1].Bottom;
		}

		public MessageResponseSegment2 Response{
			get{
				// Any result other than OK answers with the Cancel command's id.
				return segment_.GetResponse( DialogResult == DialogResult.OK ? segment_.OKCommand.Id : segment_.CancelCommand.Id );
			}
		}

		protected override void OnResize(EventArgs e) {
			titleEx.Width = this.ClientSize.Width;
			base.OnResize(e);
		}

		private void OK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK ; 
			Close();
		}

		private void Cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel ;
			Close();
		}
	}
}
