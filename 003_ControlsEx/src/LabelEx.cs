/*
 * A label that, when its AutoSize flag is set, wraps its own text by inserting line breaks and
 * sets its height to fit the result. OnTextChanged measures on a scratch bitmap and calls
 * ReformatString, which writes the wrapped text back to Text. internalChange marks that write so
 * the change it causes is not wrapped again.
 */
namespace ControlsEx
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	public class LabelEx : System.Windows.Forms.Label
	{
		public LabelEx()
		{
		}

		bool autoSize = false;
		bool internalChange = false;

		/// <summary>
		/// Grows a prefix one character at a time until it measures wider than width. It then cuts
		/// the line at a CRLF, else at the last ';' after the last space, else at the last space,
		/// else after the whole prefix, and carries on with the remainder. For example, if "one tw"
		/// overflows, "one" becomes a line and wrapping restarts at "two". The result is the
		/// measured size of the wrapped text.
		/// </summary>
		System.Drawing.SizeF ReformatString(System.Drawing.Graphics g, string textIn0, System.Drawing.Font textLabelFont, int width)
		{
			string textIn = textIn0;
			string temp = "";
			string workingString = "";
			int start = 1;
			int lastspace = 0;
			int bufferSpaces;
			int lastcolon;
			int lastEol;
			int lineAdjustment = 0;
			bool hardReturn = false;
			int testWidth = 0;

			if(g.MeasureString(textIn0, textLabelFont).Width > width)
			{
				while(textIn.Length > 0)
				{
					// Every prefix of the remainder fitted, so the remainder becomes the last
					// line.
					if(start > textIn.Length)
					{
						workingString += textIn;
						lineAdjustment++;
						break;
					}

					temp = textIn.Substring(0, start);
					testWidth = (int)g.MeasureString(temp, textLabelFont).Width;
					if (testWidth > width)
					{
						lastspace = temp.LastIndexOf(" ");
						lastcolon = temp.LastIndexOf(";");
						lastEol = temp.IndexOf("\r\n");

						if(lastEol > 0)
						{
							bufferSpaces = lastEol;
							hardReturn = false;
						}
						else if (lastcolon > 0 && lastcolon > lastspace)
						{
							bufferSpaces = lastcolon;
							hardReturn = true;
						}
						else if(lastspace > 0)
						{
							bufferSpaces = lastspace;
							hardReturn = true;
						}
						else
						{
							bufferSpaces = 0;
							hardReturn = true;
						}

						if(bufferSpaces > 0)
						{
							// The delimiter stays on the current line, and the remainder starts
							// after it. A CRLF cut adds no further break; every other cut trims
							// and ends the line with CRLF.
							workingString += textIn.Substring(0, bufferSpaces + 1);
							if (hardReturn)
								workingString = workingString.Trim() + "\r\n";
							textIn = textIn.Substring(bufferSpaces+1, textIn.Length - (bufferSpaces + 1));
							lineAdjustment++;
							// The increment below makes start 1, so the next line is measured
							// again from its first character.
							start = 0;
						}
						else
						{
							workingString += textIn.Substring(0, start);
							if (hardReturn)
								workingString = workingString.Trim() + "\r\n";
							textIn = textIn.Substring(start, textIn.Length - start);
							lineAdjustment++;
							start = 0;
						}
					}
					start++;
				}
			}
			else
				workingString = textIn0;

			System.Drawing.SizeF result = g.MeasureString(workingString ,textLabelFont);
			this.internalChange = true;
			this.Text = workingString;
			this.internalChange = false;
			return result;
		}

		private void Label_TextChanged(object sender, System.EventArgs e)
		{
			this.internalChange = false;
		}

		/// <summary>
		/// Wrapping only runs when AutoSize is on; the height is set from the wrapped text measured
		/// on a scratch bitmap as wide as the label. Listeners hear of every change.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			if (this.autoSize && !this.internalChange)
			{
				using (Bitmap bitmapPlaceHolder = new Bitmap(this.Width, 175))
				using (Graphics graphicsPlaceHolder = Graphics.FromImage(bitmapPlaceHolder))
				{
					System.Drawing.SizeF size = new SizeF();
					size = this.ReformatString(graphicsPlaceHolder, this.Text, this.Font, this.Width);
					// Only the height follows the wrapped text; the width stays as it was set.
					this.Height = (int)size.Height;
				}
			}
			base.OnTextChanged (e);
		}

		public bool AutoSize
		{
			get{ return this.autoSize; }
			set{ this.autoSize = value; }
		}
	}
}
