/*
 * A text box that joins focus-provider navigation and can limit typing to numbers. Right at the
 * end of the text and Left at its start move focus out, and so do Up and Down at any position.
 * With Numeric set, TranslateKey turns certain letters into digits or parentheses and inserts them
 * itself. Other non-digit characters are dropped unless AllowPhoneChars lets through '.', '(', ')'
 * and space.
 */
namespace ControlsEx
{
	using System.Windows.Forms;
	
	public class TextBoxEx : System.Windows.Forms.TextBox
	{
		private FocusProvider focusProvider;
		private bool numeric;
		private bool allowPhoneChars;

		public TextBoxEx()
		{
		}

		public FocusProvider FocusProvider
		{
			get { return this.focusProvider; }
			set{ this.focusProvider = value; }
		}

		public bool Numeric
		{
			get{ return this.numeric; }
			set{ this.numeric = value; }
		}

		public bool AllowPhoneChars
		{
			get{ return this.allowPhoneChars; }
			set{ this.allowPhoneChars = value; }
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Right inside the text still moves the caret; for example, in "abc" the caret at 3
			// leaves the box, while at 2 it moves.
			if (e.KeyCode == Keys.Right && this.SelectionStart == this.TextLength)
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, true);
				}
			}
			else if (e.KeyCode == Keys.Left && this.SelectionStart == 0)
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, false);
				}
			}
			else if (e.KeyCode == Keys.Up)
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
	
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Control characters such as backspace always reach the base class, so editing still
			// works in numeric mode.
			if (this.numeric && !char.IsControl(e.KeyChar))
			{
				// A translated key is marked handled because TranslateKey has already put its
				// replacement into the text.
				if (this.TranslateKey(e.KeyChar))
					e.Handled = true;
				else if (!char.IsDigit(e.KeyChar))
				{
					if (this.allowPhoneChars)
					{
						if (e.KeyChar != '.' && e.KeyChar != '(' && e.KeyChar != ')' && e.KeyChar != ' ')
							e.Handled = true;
					}
					else
						e.Handled = true;
				}
			}
			base.OnKeyPress (e);
		}

		/// <summary>
		/// Maps e, r, t / d, f, g / x, c, v to 1 to 9 and y, u to '(' and ')', in either case. Any
		/// other character returns false and leaves the text alone. For example, 'f' typed into
		/// "12" with the caret at 2 gives "125" with the caret at 3.
		/// </summary>
		private bool TranslateKey(char input)
		{
			char output = input;
			switch (input)
			{
				case 'e': output = '1'; break;
				case 'E': output = '1'; break;
				case 'r': output = '2'; break;
				case 'R': output = '2'; break;
				case 'T': output = '3'; break;
				case 't': output = '3'; break;

				case 'd': output = '4'; break;
				case 'D': output = '4'; break;
				case 'f': output = '5'; break;
				case 'F': output = '5'; break;
				case 'g': output = '6'; break;
				case 'G': output = '6'; break;

				case  'x': output = '7'; break;
				case  'X': output = '7'; break;
				case  'c': output = '8'; break;
				case  'C': output = '8'; break;
				case  'v': output = '9'; break;
				case  'V': output = '9'; break;

				case 'y': output = '('; break;
				case 'Y': output = '('; break;
				case 'u': output = ')'; break;
				case 'U': output = ')'; break;
			}

			bool translated = (output != input);
			if (translated)
			{
				// The character replaces any selected text. Setting Text moves the caret, so it is set
				// again just after the new character.
				int pos = this.SelectionStart;
				this.Text = this.Text.Remove(pos, this.SelectionLength).Insert(pos, output.ToString());
				this.SelectionStart = pos + 1;
			}
			return translated;
		}
	}

}
