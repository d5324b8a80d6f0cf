namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of an online backup.
	/// </summary>
	public enum RDMOSaveBackupResult
	{
		/// <summary>Nothing was saved.</summary>
		NoAction = 0,

		/// <summary>The data sent is not valid.</summary>
		DataNotValid = 1,

		/// <summary>The user may not back up.</summary>
		Unauthorized = 2
	}
}
