namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Code of a message sent by the online service.
	/// </summary>
	public enum RDMOMessageCode
	{
		/// <summary>Location changed.</summary>
		LocationChanged = 0,

		/// <summary>License updated.</summary>
		LicenseUpdated = 1,

		/// <summary>Account data updated.</summary>
		AccountDataUpdated = 2
	}
}
