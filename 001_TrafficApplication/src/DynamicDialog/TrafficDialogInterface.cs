/*
 * Lets callers read the response segment held by an implementing dialog.
 */
using System.Windows.Forms;
using ControlsEx;

namespace TrafficApplication.DynamicDialog
{
	public interface TrafficDialogInterface
	{
		TrafficComms.MessageResponseSegment2 Response {get;}
	}

}
