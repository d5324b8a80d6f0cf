namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// A session opened on an entry.
	/// </summary>
	[Serializable]
	public class SessionInfo
	{
		/// <summary>Gets or sets the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>Gets or sets the kind of entry.</summary>
		public ConnectionType ConnectionType { get; set; }

		/// <summary>Gets or sets the sub-kind of entry.</summary>
		public string ConnectionSubType { get; set; }

		/// <summary>Gets or sets the session.</summary>
		public Guid SessionID { get; set; }

		/// <summary>Gets or sets how the session was opened.</summary>
		public OpenedMode OpenedMode { get; set; }

		/// <summary>Gets or sets the data source of the entry.</summary>
		public Guid DataSourceID { get; set; }
	}
}
