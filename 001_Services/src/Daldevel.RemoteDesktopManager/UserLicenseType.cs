namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Licence type assigned to a user.
	/// </summary>
	public enum UserLicenseType
	{
		/// <summary>The licence type given by the data source.</summary>
		Default = 0,

		/// <summary>The free edition.</summary>
		Free = 1,

		/// <summary>A paid (standard) licence.</summary>
		Standard = 2
	}
}
