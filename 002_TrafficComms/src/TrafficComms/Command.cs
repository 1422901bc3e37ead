/*
 * Immutable pair of a command id and its title, with fixed ids for OK, cancel and a third choice.
 */
namespace TrafficComms
{
	/// <summary>
	/// Summary description for Command.
	/// </summary>
	public struct Command
	{
		public const int nOK				= 0;
		public const int nCANCEL			= 1;
		public const int nTHIRD				= 2;

		private string mTitle;
		private int mId;
		
		public Command(int nId, string strTitle)
		{
			mId = nId;
			mTitle = strTitle;
		}

		public string Title { get { return mTitle; } }
		public int Id { get { return mId; } }
	}
}
