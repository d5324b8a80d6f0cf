namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Whether the second factor is required.
	/// </summary>
	public enum TwoFactorUsageType
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>Optional.</summary>
		Optional = 1,

		/// <summary>Mandatory.</summary>
		Mandatory = 2
	}
}
