/*
 * Pairs a control with the focus group number used by FormEx navigation.
 */
namespace ControlsEx
{
	using System.Windows.Forms;
	
	public class FocusGroupItem
	{
		public Control control;
		public int group;

		public FocusGroupItem(Control control, int group)
		{
			this.control = control;
			this.group = group;
		}
	}
}
