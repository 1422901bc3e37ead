/*
 * A form that keeps its own ordered list of focusable controls, each tagged with a group number,
 * and acts as the focus provider for its children. Derived forms register controls with
 * AddFocusGroupItem in navigation order and may then call SetInitialFocus. SelectNextControl walks
 * the list in a circle from the calling control and focuses the first enabled control in the same
 * group. It remembers that control in focusedControl, so focus returns there when the form regains
 * focus.
 */
namespace ControlsEx
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	
	public class FormEx : System.Windows.Forms.Form, FocusProvider
	{
		private ArrayList focusList = new ArrayList();
		private FocusGroupItem focusedControl;

		public FormEx()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
		}

		protected void AddFocusGroupItem(Control control, int group)
		{
			focusList.Add(new FocusGroupItem(control, group));
		}

		protected void SetInitialFocus(int group)
		{
			// Walking backwards means the earliest-registered control of the group is focused and
			// remembered last. A group with no entries leaves focus as it was.
			for (int i = focusList.Count - 1; i >= 0; i--)
			{
				FocusGroupItem fciTemp = focusList[i] as FocusGroupItem;
				if (fciTemp.group == group)
				{
					fciTemp.control.Focus();
					this.focusedControl = fciTemp;
				}
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			if (this.focusedControl != null)
			{
				this.focusedControl.control.Focus();
			}
			else if (this.focusList.Count>0)
			{
				(this.focusList[0] as FocusGroupItem).control.Focus();
				this.focusedControl = this.focusList[0] as FocusGroupItem;;
			}
			base.OnGotFocus (e);
		}

		private int getNext(int index)
		{
			// Index 0 follows the last entry; for example, with 4 entries, 3 gives 0.
			int current = index = index + 1;
			if (current == this.focusList.Count)
				current = 0;
			return current;
		}

		private int getBack(int index)
		{
			int current = index = index - 1;
			if (current < 0)
				current = this.focusList.Count - 1;
			return current;
		}

		private int getIteration(int current, bool forward)
		{
			if (forward)
				current = this.getNext(current);
			else
				current = this.getBack(current);
			return current;
		}

		private bool chompLockZone(int start, int group)
		{
			FocusGroupItem fgiTemp = focusList[start] as FocusGroupItem;
			if (fgiTemp.group == group && fgiTemp.control.Enabled && fgiTemp.control.Focus())
			{
				this.focusedControl = fgiTemp;
				return true;
			}
			return false;
		}

		private int getStart(Control control)
		{
			//control.Parent is not needed as we work with top-level windows
			int i = 0;
			for (i = 0; i < this.focusList.Count; i++)
				if ((this.focusList[i] as FocusGroupItem).control == control)
					return i;
				// A control that was never registered with AddFocusGroupItem makes navigation
				// throw.
				throw new System.ArgumentOutOfRangeException("Failed to find focus control");
		}

		public bool SelectNextControl(Control control, bool forward)
		{
			//1. Get start
			int start = this.getStart(control);

			//2. Find our group
			int start_group = (this.focusList[start] as FocusGroupItem).group;
			
			//3. Our starting value
			int current = start;
			// This makes at most one full lap. If no other control in the group takes focus, the
			// loop ends back at start and the method returns false; for example, with 3 entries,
			// start 1 visits 2, 0 and 1.
			for(int i = 0; i < this.focusList.Count; i++)
			{
				current = this.getIteration(current, forward);
				if(this.chompLockZone(current, start_group))
					break;
			}
			if (start == current)
				return false;
			return true;
		}
	}
}
