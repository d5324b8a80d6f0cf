namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of an online account update.
	/// </summary>
	public enum RDMOSaveAccountResult
	{
		/// <summary>Success.</summary>
		Success = 0,

		/// <summary>The data sent is not valid.</summary>
		DataNotValid = 1
	}
}
