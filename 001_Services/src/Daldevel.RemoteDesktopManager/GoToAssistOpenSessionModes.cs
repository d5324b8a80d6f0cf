namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How a GoTo Assist session opens.
	/// </summary>
	public enum GoToAssistOpenSessionModes
	{
		/// <summary>Opens the support session with its password.</summary>
		OpenSession = 0,

		/// <summary>Opens the GoTo web site, signed in.</summary>
		OpenLoginWebSite = 1
	}
}
