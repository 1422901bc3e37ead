/*
 * A tab control whose Up and Down keys move focus to the previous or next control through a focus
 * provider. Other keys, Left and Right included, go to the base tab control untouched.
 */
namespace ControlsEx
{
	using System.Windows.Forms;
	

	public class TabControlEx : System.Windows.Forms.TabControl
	{
		FocusProvider focusProvider;

		public TabControlEx()
		{
		}

		public FocusProvider FocusProvider
		{
			get{ return this.focusProvider; }
			set{ this.focusProvider = value; }
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, false);
				}
			}
			else if ( e.KeyCode == Keys.Down )
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, true);
				}
			}

			base.OnKeyDown (e);
		}
	}
}
