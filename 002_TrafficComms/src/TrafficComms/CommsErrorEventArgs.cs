/*
 * Event data for a failed request: the error text and the silent-fail flag of the queued request,
 * both fixed at construction.
 */
using System;

namespace TrafficComms
{
	/// <summary>
	/// Summary description for CommsErrorEventArgs.
	/// </summary>
	public class CommsErrorEventArgs : EventArgs
	{
		private bool			silentFail;
		private String			message;
				
		public CommsErrorEventArgs(String message, bool silentFail)
		{
			this.message = message;
			this.silentFail = silentFail;
		}

		public String Message
		{
			get { return message; }
		}

		public bool SilentFail
		{
			get { return silentFail; }
		}
	}
}
