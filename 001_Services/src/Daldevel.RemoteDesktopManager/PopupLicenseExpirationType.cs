namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Who is warned of the licence expiration.
	/// </summary>
	public enum PopupLicenseExpirationType
	{
		/// <summary>Never.</summary>
		Never = 0,

		/// <summary>Administrator only.</summary>
		AdministratorOnly = 1
	}
}
