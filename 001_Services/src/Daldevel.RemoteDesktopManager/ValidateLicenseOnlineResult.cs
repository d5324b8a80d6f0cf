namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of the online licence validation.
	/// </summary>
	public enum ValidateLicenseOnlineResult
	{
		/// <summary>Success.</summary>
		Success = 0,

		/// <summary>The licence was already validated for this machine.</summary>
		SuccessAlready = 1,

		/// <summary>The licence is already registered elsewhere.</summary>
		ExistsAlready = 2,

		/// <summary>The server failed.</summary>
		InternalError = 3
	}
}
