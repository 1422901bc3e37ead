/*
 * A list box that passes focus to a provider on Left and Right. It does the same on Up or Down
 * only when the selection is already at the first or last item, so those arrows move through the
 * list until they run off an end.
 */
namespace ControlsEx
{
	using System.Windows.Forms;
	
	public class ListBoxEx : System.Windows.Forms.ListBox
	{
		private FocusProvider focusProvider;

		public ListBoxEx()
		{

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
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, true);
				}
			}
			else if (e.KeyCode == Keys.Left)
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, false);
				}
			}
			else if (e.KeyCode == Keys.Up)
			{
				if (this.focusProvider != null && this.SelectedIndex == 0)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, false);
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				// For example, with 5 items, Down leaves only from index 4. For an empty list,
				// Count-1 is -1, which matches no selection, so Down leaves at once.
				if (this.focusProvider != null && this.SelectedIndex == this.Items.Count - 1)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, true);
				}
			}
			base.OnKeyDown (e);
		}
	}
}
