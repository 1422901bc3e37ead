/*
 * Draws a dialog title: a one-pixel line in the fore colour along the bottom edge, the text in the
 * system menu-text colour, and an optional bitmap at the right, centred vertically. Text and size
 * changes repaint the whole control.
 */
namespace ControlsEx
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	public class DialogTitle : System.Windows.Forms.Control
	{
		private Bitmap icon;
		private int iconMargin = 5;


		public DialogTitle()
		{

		}
		
		public Bitmap Icon
		{
			get{ return this.icon; }
			set{ this.icon = value; }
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
			Pen drawPen = new Pen(this.ForeColor);
			SolidBrush textBrush = new SolidBrush(System.Drawing.SystemColors.MenuText);

			e.Graphics.DrawLine(drawPen, 0, this.Height-1, this.Width-1, this.Height-1);

			Rectangle textArea = this.ClientRectangle;
			// Shrinking by 3 on each side and then shifting 3 right and down starts the text 6
			// pixels from the left and 3 from the top.
			textArea.Inflate(-3, 0);
			textArea.Offset(3, 3);
			e.Graphics.DrawString(this.Text, this.Font, textBrush, textArea);
			drawPen.Dispose();
			textBrush.Dispose();

			if (this.icon != null)
			{
				// For example, a 16-pixel icon in a 200-by-24 title is drawn at left 179 and top
				// 4.
				int top = (this.Height - (this.icon.Height))/2;
				int left = this.Width - this.icon.Width - this.iconMargin; //dialog border
				e.Graphics.DrawImage(this.icon, left, top);
			}

			base.OnPaint (e);
		}
	}
}
