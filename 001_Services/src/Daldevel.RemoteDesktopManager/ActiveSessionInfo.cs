namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// A session currently opened and attached.
	/// </summary>
	[Serializable]
	public class ActiveSessionInfo : SessionInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ActiveSessionInfo"/> class.
		/// </summary>
		/// <param name="connectionId">The entry.</param>
		/// <param name="connectionType">The kind of entry.</param>
		/// <param name="connectionSubType">The sub-kind of entry.</param>
		/// <param name="sessionId">The session.</param>
		/// <param name="openedMode">How the session was opened.</param>
		/// <param name="dataSourceId">The data source of the entry.</param>
		public ActiveSessionInfo(Guid connectionId, ConnectionType connectionType, string connectionSubType, Guid sessionId, OpenedMode openedMode, Guid dataSourceId)
		{
			this.ConnectionID = connectionId;
			this.ConnectionType = connectionType;
			this.ConnectionSubType = connectionSubType;
			this.SessionID = sessionId;
			this.OpenedMode = openedMode;
			this.DataSourceID = dataSourceId;
		}
	}
}
