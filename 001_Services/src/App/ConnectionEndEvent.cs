namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Connection log entry of a session that ended on an error (its message is the error).
	/// </summary>
	[Serializable]
	public class ConnectionEndEvent : ConnectionEntry
	{
		/// <summary>
		/// Creates the entry of a session ending now.
		/// </summary>
		public ConnectionEndEvent()
		{
			this.StartDateTime = DateTime.Now;
			this.StartDateTimeUtc = DateTime.UtcNow;
		}
	}
}
