namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of an online save.
	/// </summary>
	public enum RDMOSaveResult
	{
		/// <summary>Error.</summary>
		Error = 0,

		/// <summary>Invalid data.</summary>
		InvalidData = 1,

		/// <summary>Already exists.</summary>
		AlreadyExists = 2,

		/// <summary>Not found.</summary>
		NotFound = 3,

		/// <summary>Permission denied.</summary>
		PermissionDenied = 4,

		/// <summary>License expired.</summary>
		LicenseExpired = 5,

		/// <summary>The session limit of the licence is reached.</summary>
		ReachLimitSession = 6
	}
}
