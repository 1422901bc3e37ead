/*
 * Picks the form for a message segment by its name: both subscribe names get a SubscribeDialog,
 * and every other name gets the generic DynamicDialog.
 */
using System.Windows.Forms;

namespace TrafficApplication.DynamicDialog
{
	/// <summary>
	/// Summary description for DialogChooser.
	/// </summary>
	public class DialogChooser
	{
		public static Form Create(TrafficComms.MessageSegment2 segment){
			if( segment.Name == "subscribe-change" ){
				return new SubscribeDialog( segment );
			} else if( segment.Name == "subscribe-new" ){
				return new SubscribeDialog( segment );
			} else {
				return new DynamicDialog( segment );
			}
		}

	}
}
