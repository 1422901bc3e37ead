/*
 * A scrolling list of check boxes for choosing several options. Each AddItem stacks a CheckBoxEx
 * under the last one inside panel2, which sits in the clipping panel1, and the scroll bar value
 * moves panel2 up by that many pixels. The control is the focus provider for its own check boxes:
 * moving past the first or last item hands focus to this control's provider, while inner items get
 * false and no move. Choices are read with SelectedIndices or Checked and reset with
 * ClearSelection.
 */
namespace ControlsEx
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	
	public class MultiSelectControl : System.Windows.Forms.Control, FocusProvider
	{
		/// <summary>
		/// Item positions and scroll values are computed from this fixed height, so every item must
		/// keep it.
		/// </summary>
		private const int ITEM_HEIGHT = 20;

		private ArrayList itemList = new ArrayList();
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;

		public MultiSelectControl()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (this.components != null) { this.components.Dispose(); }
			}
			base.Dispose( disposing );
		}

		private FocusProvider focusProvider;

		public FocusProvider FocusProvider
		{
			get{ return this.focusProvider; }
			set{ this.focusProvider = value; }
		}

		public void AddItem(string item, bool selected)
		{
			int left = 2;
			int top = getNextTop();

			CheckBoxEx itemCheckBox = new CheckBoxEx();
			itemCheckBox.Text = item;
			itemCheckBox.Checked = selected;
			itemCheckBox.Left = left;
			itemCheckBox.Top = top;
			itemCheckBox.Width = this.Width;
			itemCheckBox.Height = MultiSelectControl.ITEM_HEIGHT;
			// This sends each item's Up and Down navigation back to SelectNextControl on this
			// control.
			itemCheckBox.FocusProvider = this;
			itemCheckBox.GotFocus += new EventHandler(OnItemGotFocus);
			itemCheckBox.LostFocus += new EventHandler(OnItemLostFocus);

			this.panel2.Controls.Add(itemCheckBox);
			// panel2 grows with each item, so its height is always the height of the whole list.
			this.panel2.Height += itemCheckBox.Height;

			// Scroll range is the part of panel2 that does not fit; e.g. 10 items (200px) in a
			// 120px control gives 80, Maximum 100 with LargeChange 20. Items that all fit leave the
			// range at 0 to 20, so the list is not scrolled away from its top.
			int maxScrollValue = this.panel2.Height - this.Height;
			this.vScrollBar1.Enabled = maxScrollValue > 0;
			this.vScrollBar1.Maximum = Math.Max(maxScrollValue, 0) + MultiSelectControl.ITEM_HEIGHT;

			this.itemList.Add(itemCheckBox);
		}

		public ArrayList SelectedIndices
		{
			get
			{
				ArrayList selectedIndices = new ArrayList();
				int i = 0;
				foreach(CheckBoxEx checkbox in this.itemList)
				{
					if (checkbox.Checked)
						selectedIndices.Add(i);
					i += 1;
				}
				return selectedIndices;
			}
		}

		private void OnItemLostFocus(object sender, EventArgs e)
		{
		}

		private void OnItemGotFocus(object sender, EventArgs e)
		{
			CheckBox sourceCheckBox = sender as CheckBox;
			// Keeps the newly focused item in view. An item below the visible area is scrolled
			// until its bottom meets panel1's bottom; for example, item 6 (bottom 140) in a
			// 118-pixel panel1 with panel2 at 0 gives the value 7*20-118 = 22.
			int bottomOffset = sourceCheckBox.Bottom + this.panel2.Top - this.panel1.Height;
			if (bottomOffset > 0)
			{
				int index = this.itemList.IndexOf(sender);
				this.vScrollBar1.Value = (index + 1) * MultiSelectControl.ITEM_HEIGHT - this.panel1.Height;
			}
			// An item above the visible area is scrolled to the top instead; for example, item 2
			// with panel2 at -60 has offset -20 and gets the value 40.
			int topOffset = sourceCheckBox.Top + this.panel2.Top;
			if (topOffset < 0)
			{
				int index = this.itemList.IndexOf(sender);
				this.vScrollBar1.Value = index * MultiSelectControl.ITEM_HEIGHT;
			}
		}

		/// <summary>
		/// The first item sits at 0 and each later one at the previous item's bottom, so items
		/// never overlap.
		/// </summary>
		private int getNextTop()
		{
			if (itemList.Count > 0)
			{
				CheckBoxEx lastCheckbox = itemList[itemList.Count-1] as CheckBoxEx;
				return lastCheckbox.Bottom;
			}
			else
				return 0;
		}

		/// <summary>
		/// panel1 at (1,1) keeps the one-pixel border drawn in OnPaint visible. panel2 starts empty
		/// with height 0. Each scroll step is half an item, each page one item.
		/// </summary>
		private void InitializeComponent()
		{
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.vScrollBar1.ValueChanged += new System.EventHandler(this.Control_Scroll);
			this.vScrollBar1.LargeChange = MultiSelectControl.ITEM_HEIGHT;
			this.vScrollBar1.SmallChange = MultiSelectControl.ITEM_HEIGHT/2;
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.Location = new System.Drawing.Point(1, 1);
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel2.Height = 0;
			this.panel1.Controls.Add(this.panel2);
			this.Controls.Add(this.vScrollBar1);
			this.Controls.Add(this.panel1);

			this.components = new System.ComponentModel.Container();

		}
		
		private void Control_Scroll(object sender, System.EventArgs e)
		{
			// A negative top shifts the list up, and panel1 clips whatever falls outside it.
			this.panel2.Top = -this.vScrollBar1.Value;
		}

		protected override void OnResize(EventArgs e)
		{
			// The scroll bar stays 13 pixels wide at the right edge, and the panels fill the rest
			// inside the border. For example, a 150x120 control gives a 135x118 panel1 and a
			// 137-wide panel2.
			this.vScrollBar1.Location = new System.Drawing.Point(this.Width - 13, 0);
			this.vScrollBar1.Size = new System.Drawing.Size(13, this.Height);
			this.panel1.Size = new System.Drawing.Size(this.Width - vScrollBar1.Width - 2, this.Height - 2);
			this.panel2.Width = this.Width - vScrollBar1.Width - 1;
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			using (Pen drawPen = new Pen(this.ForeColor))
				pe.Graphics.DrawRectangle(drawPen, 0, 0, this.Width-1, this.Height-1);
			base.OnPaint (pe);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			//Hack to handle when control put back in focus
			if (this.itemList.Count > 0 && this.itemList[0] != null)
				(this.itemList[0] as Control).Focus();
			base.OnGotFocus (e);
		}

		public bool Checked(int option)
		{
			// Indices follow the order in which items were added.
			if (option < 0 || option >= this.itemList.Count)
				throw new System.ArgumentOutOfRangeException("Multiselect : index out of range");
			return (this.itemList[option] as CheckBoxEx).Checked;
		}

		public bool SelectNextControl(Control control, bool forward)
		{
			// True means the list was left at its first or last item, even if no provider is set.
			// Items in between get false, and focus is not moved here.
			int index = this.itemList.IndexOf(control);
			if (index == 0 && !forward)
			{
				if (this.focusProvider != null)
					this.focusProvider.SelectNextControl(this, false);
				return true;
			}
			else if (index == this.itemList.Count-1 && forward != false)
			{
				if (this.focusProvider != null)
					this.focusProvider.SelectNextControl(this, true);
				return true;
		}
			else
		{
				return false;
			}
		}

		public void ClearSelection()
		{
			foreach(CheckBoxEx checkbox in this.itemList)
				checkbox.Checked = false;
		}

	}
}
