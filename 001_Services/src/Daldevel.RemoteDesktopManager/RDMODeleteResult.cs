namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of an online delete.
	/// </summary>
	public enum RDMODeleteResult
	{
		/// <summary>The user may not delete.</summary>
		Unauthorized = 0
	}
}
