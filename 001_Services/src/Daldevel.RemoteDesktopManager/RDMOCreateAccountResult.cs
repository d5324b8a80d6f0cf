namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of the online account creation.
	/// </summary>
	public enum RDMOCreateAccountResult
	{
		/// <summary>The server failed.</summary>
		GeneralError = 0,

		/// <summary>The data sent is not valid.</summary>
		DataNotValid = 1
	}
}
