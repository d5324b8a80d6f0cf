namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where a macro, script or session tool takes the credentials it runs with.
	/// </summary>
	public enum ToolCredentialSource
	{
		/// <summary>The tool's own setting.</summary>
		Default = 0,

		/// <summary>The credentials of the entry the tool runs on: a user name is needed.</summary>
		Connection = 1,

		/// <summary>No credentials.</summary>
		None = 2
	}
}
