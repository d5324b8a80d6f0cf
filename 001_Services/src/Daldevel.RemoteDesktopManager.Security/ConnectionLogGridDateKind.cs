namespace Daldevel.RemoteDesktopManager.Security
{
	/// <summary>
	/// The time a connection log's dates are shown in.
	/// </summary>
	public enum ConnectionLogGridDateKind
	{
		/// <summary>The local time.</summary>
		Local,

		/// <summary>The universal time.</summary>
		Utc
	}
}
