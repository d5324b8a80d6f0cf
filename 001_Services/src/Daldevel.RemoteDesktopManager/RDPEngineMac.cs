namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The engine that opens RDP sessions on macOS.
	/// </summary>
	public enum RDPEngineMac
	{
		/// <summary>The program's default engine.</summary>
		Default = 0,

		/// <summary>The FreeRDP engine.</summary>
		FreeRDP = 1,

		/// <summary>The Microsoft Remote Desktop application.</summary>
		MicrosoftRemoteDesktop = 2
	}
}
