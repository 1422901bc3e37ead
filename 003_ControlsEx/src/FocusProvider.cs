/*
 * Lets a control ask its container to move focus forward or back.
 */
namespace ControlsEx
{
	using System.Windows.Forms;
	
	public interface FocusProvider
	{
		bool SelectNextControl(Control control, bool forward);
	}
}
