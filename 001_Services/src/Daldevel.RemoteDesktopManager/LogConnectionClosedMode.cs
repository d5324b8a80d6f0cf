namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Connection logs shown by their closing state.
	/// </summary>
	public enum LogConnectionClosedMode
	{
		/// <summary>All logs.</summary>
		None = 0,

		/// <summary>Only the logs of sessions still open.</summary>
		Active = 1
	}
}
