/*
 * A check box that, once given a focus provider, moves focus to the previous control on Up and the
 * next on Down through that provider. Its other overrides only pass events on to the base class.
 */
namespace ControlsEx
{
	using System;
	using System.Windows.Forms;
	
	public class CheckBoxEx : System.Windows.Forms.CheckBox
	{
		private FocusProvider focusProvider;

		public CheckBoxEx()
		{

		}

		public FocusProvider FocusProvider
		{
			get { return this.focusProvider; }
			set{ this.focusProvider = value; }
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress (e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// This reacts on key release, not key press. With no provider set, the key is left
			// unhandled.
			if (e.KeyCode == Keys.Up)
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, false);
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, true);
				}
			}
			base.OnKeyUp (e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
		}
	}
}
