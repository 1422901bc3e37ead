/*
 * Shows traffic incidents one at a time in a modal form, picked from a shared incident list
 * through a list of indices. messageIndex is a position in indices, not in messages. The Prev and
 * Next items step it, and each step redraws the text, the "n of m" label and the enabled state of
 * both items.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TrafficComms.Incident;
using TrafficComms;

namespace TrafficApplication
{
	/// <summary>
	/// displays traffic incident messages one at a time
	/// </summary>
	public class MessageListForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemPrev;
		private System.Windows.Forms.MenuItem menuItemNext;
		private System.Windows.Forms.TextBox messageBox;
		/// <summary>
		/// Position within indices; it starts at 0, the first selected incident.
		/// </summary>
		private int messageIndex=0;
		private ArrayList messages = null;
		private System.Windows.Forms.Label numberOfMessages;
		private ControlsEx.DialogTitle messageTitle;
		private ArrayList indices;

		/// <summary>
		/// static method to display the form 
		/// </summary>
		/// <param name="messages">the list of messages to display</param>
		/// <param name="indices">indexes of the messages to show</param>
		public static void Show( ArrayList messages, ArrayList indices )
		{
			using ( Form form = new MessageListForm( messages, indices ) )
				form.ShowDialog();
		}

		/// <summary>
		/// the only constructor
		/// </summary>
		/// <param name="messages">a list of the messages to display</param>
		/// <param name="indices">indexes of the messages to show</param>
		public MessageListForm( ArrayList messages, ArrayList indices ) : base()
		{
			this.messages = messages;
			this.indices = indices;
			this.InitializeComponent();
		}


		/// <summary>
		/// standard destructor
		/// </summary>
		/// <param name="disposing">
		/// non zero to dispose of resources
		/// </param>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.messageBox = new System.Windows.Forms.TextBox();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemPrev = new System.Windows.Forms.MenuItem();
			this.menuItemNext = new System.Windows.Forms.MenuItem();
			this.numberOfMessages = new System.Windows.Forms.Label();
			this.messageTitle = new ControlsEx.DialogTitle();
			// 
			// messageBox
			// 
			this.messageBox.Location = new System.Drawing.Point(3, 29);
			this.messageBox.Multiline = true;
			this.messageBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.messageBox.Size = new System.Drawing.Size(234, 126);

			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemPrev);
			this.mainMenu.MenuItems.Add(this.menuItemNext);
			// 
			// menuItemPrev
			// 
			this.menuItemPrev.Text = "Prev";
			this.menuItemPrev.Click += new System.EventHandler(this.PrevClick);
			// 
			// menuItemNext
			// 
			this.menuItemNext.Text = "Next";
			this.menuItemNext.Click += new System.EventHandler(this.NextClick);
			// 
			// numberOfMessages
			// 
			this.numberOfMessages.Font = new System.Drawing.Font("Tahoma", (float)11, System.Drawing.FontStyle.Bold);
			this.numberOfMessages.Location = new System.Drawing.Point(68, 158);
			this.numberOfMessages.Size = new System.Drawing.Size(100, 20);
			this.numberOfMessages.Text = "1 of 3";
			this.numberOfMessages.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// messageTitle
			// 
			this.messageTitle.Font = new System.Drawing.Font("Tahoma", (float)9, System.Drawing.FontStyle.Bold);
			this.messageTitle.Location = new System.Drawing.Point(0, 0);
			this.messageTitle.Size = new System.Drawing.Size(240, 23);
			this.messageTitle.Text = "Traffic Alert";
			// 
			// MessageListForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 188);
			this.Controls.Add(this.messageTitle);
			this.Controls.Add(this.numberOfMessages);
			this.Controls.Add(this.messageBox);
			this.Menu = this.mainMenu;
			this.MinimizeBox = false;
			this.Text = "Traffic";

			this.Load += new System.EventHandler( this.MessageListFormLoad );
		}

		private void MessageListFormLoad( object sender, System.EventArgs e )
		{
			// With no messages or an empty index list nothing is shown, and the label keeps its
			// initial text.
			if ( this.messages == null )
				return;

			if ( this.indices.Count > 0 )
			{
				this.displayMessageAtCurrentIndex();
			}
		}

		private void displayMessageAtCurrentIndex()
		{
			this.adustButtons();
			
			this.adjustMessageCount();

			// Each entry of indices is unboxed to an int and used as an index into messages. Type
			// 2 is shown as MCInfoIncident and type 1 as MCSensorIncident; any other type leaves
			// the previous text in the box.
			Incident incident = messages[(int)indices[messageIndex]] as Incident;
			if ( incident.Type == 2 )
			{
				this.displayMessage( incident as MCInfoIncident );
			}
			else if ( incident.Type == 1 )
			{
				this.displayMessage( incident as MCSensorIncident );
			}
		}

		private void adjustMessageCount()
		{
			if ( this.indices.Count > 1 )
			{
				this.numberOfMessages.Visible = true;
				// Shown 1-based: messageIndex 0 with 3 indices reads "1 of 3".
				this.numberOfMessages.Text = Convert.ToString( this.messageIndex+1 ) + " of " + Convert.ToString( this.indices.Count );
			}
			else
			{
				this.numberOfMessages.Visible = false;
			}
		}

		private void adustButtons()
		{
			// With 3 indices, position 0 enables only Next, 1 enables both and 2 enables only
			// Prev; a single index disables both.
			this.menuItemNext.Enabled = this.messageIndex < this.indices.Count-1 && this.indices.Count > 1;
			this.menuItemPrev.Enabled = this.messageIndex > 0 && this.indices.Count > 1;
		}

		private void displayMessage( MCSensorIncident message )
		{
			string detailedMessage = "Miles per Hour:" + message.Speed.ToString();
			if ( message.HasDescription )
				detailedMessage += "\r\n\r\n" + message.Description;
			this.messageBox.Text = detailedMessage;


		}

		private void displayMessage( MCInfoIncident message )
		{
			// Shows the road, then the interstate when present, then a blank line and the
			// description.
			string detailedMessage = message.Road + "\r\n";
			if ( message.HasInterstate )
				detailedMessage += message.Interstate + "\r\n";
			detailedMessage += "\r\n" + message.Description;
			this.messageBox.Text = detailedMessage;
		}

		private void PrevClick(object sender, System.EventArgs e)
		{
			// Repeats the range check from adustButtons, so a click can never move past either
			// end.
			if ( this.messageIndex > 0 )
			{
				--this.messageIndex;
				displayMessageAtCurrentIndex();
			}
		}

		private void NextClick(object sender, System.EventArgs e)
		{
			if ( this.messageIndex < this.indices.Count - 1 ) 
			{
				++messageIndex;
				displayMessageAtCurrentIndex();
			}
		}
	}
}
