namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Override of the inherited security on an entry.
	/// </summary>
	public enum SecurityRoleOverride
	{
		/// <summary>The security is inherited.</summary>
		Default = 0,

		/// <summary>Access to the entry is disabled.</summary>
		Disabled = 1,

		/// <summary>The entry is locked.</summary>
		Lock = 2
	}
}
