using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A connection log entry about one entry (session opened, closed, value viewed ...).
	/// </summary>
	[Serializable]
	public class ConnectionEntry : ExtendedLogEntry
	{
		/// <summary>Gets or sets the entry the log is about.</summary>
		public Connection Connection { get; set; }
	}
}
