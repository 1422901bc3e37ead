/*
 * A drop-down list whose Left and Right keys move focus to the previous or next control through a
 * focus provider instead of changing the selection. OnKeyDown saves the current index and raises a
 * flag. OnSelectedIndexChanged then puts that index back and swallows the event.
 */
namespace ControlsEx
{
	using System;
	using System.Windows.Forms;
	
	public class ComboBoxEx : System.Windows.Forms.ComboBox
	{
		private FocusProvider focusProvider;

		/// <summary>
		/// Raised by Left or Right when a provider is set, and cleared by the first selection
		/// change that follows.
		/// </summary>
		private bool isEvent;
		private int selectedItem;

		public ComboBoxEx()
		{
			// A list only, as on the handheld: typing selects an item, it never edits the text.
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public FocusProvider FocusProvider
		{
			get { return this.focusProvider; }
			set{ this.focusProvider = value; }
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Right)
			{
				if (this.focusProvider != null)
				{
					this.isEvent = true;
					this.selectedItem = this.SelectedIndex;
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, true);
				}
			}
			else if (e.KeyCode == Keys.Left)
			{
				if (this.focusProvider != null)
				{
					this.isEvent = true;
					this.selectedItem = this.SelectedIndex;
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, false);
				}
			}
			base.OnKeyDown (e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// A selection change that follows the arrow key is undone, so listeners never see it.
			if (this.isEvent)
			{
				this.SelectedIndex = this.selectedItem;
				this.isEvent = false;
			}
			else
				base.OnSelectedIndexChanged (e);
		}
	}
}
