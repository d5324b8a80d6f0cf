namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Whether the closing of a session is written to the connection log.
	/// </summary>
	public enum ConnectionLogCloseMode
	{
		/// <summary>The close is not logged.</summary>
		None = 0,

		/// <summary>The close is logged (when the tab closes or the client program exits).</summary>
		Enable = 1
	}
}
