/*
 * A hyperlink-style control that paints its text in blue over its back colour and draws a
 * fore-colour border while it has focus. Down and Up move focus forward or back through a focus
 * provider, and Enter raises Click, so the control can be used from the keyboard alone.
 */
namespace ControlsEx
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	public class LinkLabel : System.Windows.Forms.Control
	{
		private FocusProvider focusProvider;
		private Font linkFont = new Font("Tahoma", 9, System.Drawing.FontStyle.Underline);
		private Color standardColor = System.Drawing.Color.Blue;

		public LinkLabel()
		{

		}

		public FocusProvider FocusProvider
		{
			get { return this.focusProvider; }
			set{ this.focusProvider = value; }
		}
		
		protected override void OnTextChanged(EventArgs e)
		{
			this.Invalidate();
			base.OnTextChanged (e);
		}

		protected override void OnResize(EventArgs e)
		{
			this.Invalidate();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			SolidBrush backgroundBrush = new SolidBrush(this.BackColor);
			Pen drawPen = new Pen(this.ForeColor);
			SolidBrush textBrush = new SolidBrush(System.Drawing.Color.Blue);

			e.Graphics.FillRectangle(backgroundBrush, 0, 0, this.Width, this.Height);
			// Focus changes invalidate the control, which makes this border appear and disappear.
			if (this.Focused)
				e.Graphics.DrawRectangle(drawPen, 0, 0, this.Width - 1, this.Height - 1);

			e.Graphics.DrawString(this.Text, this.Font, textBrush, this.ClientRectangle);
			backgroundBrush.Dispose();
			drawPen.Dispose();
			textBrush.Dispose();

			base.OnPaint (e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			this.Invalidate();
			base.OnGotFocus (e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			this.Invalidate();
			base.OnLostFocus (e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				if (this.focusProvider != null)
				{
					e.Handled = true;
					this.focusProvider.SelectNextControl(this, true);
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
			else if (e.KeyCode == Keys.Enter)
				base.OnClick (e);
			base.OnKeyDown (e);
		}
	}
}
