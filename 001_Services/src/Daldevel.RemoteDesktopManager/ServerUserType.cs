namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of account a user logs on the server with.
	/// </summary>
	public enum ServerUserType
	{
		/// <summary>Unknown.</summary>
		Unknown = -1,

		/// <summary>Database.</summary>
		Database = 0,

		/// <summary>Domain.</summary>
		Domain = 1,

		/// <summary>Active directory.</summary>
		ActiveDirectory = 2,

		/// <summary>Azure active directory.</summary>
		AzureActiveDirectory = 3,

		/// <summary>File.</summary>
		File = 4,

		/// <summary>Sql server user works.</summary>
		SqlServerUserWorks = 5,

		/// <summary>Custom user.</summary>
		CustomUser = 6,

		/// <summary>Daldevel user.</summary>
		DaldevelUser = 7,

		/// <summary>Daldevel auth user.</summary>
		DaldevelAuthUser = 8,

		/// <summary>Reader.</summary>
		Reader = 9,

		/// <summary>User.</summary>
		User = 10,

		/// <summary>Web pending device activation user.</summary>
		WebPendingDeviceActivationUser = 11,

		/// <summary>Account of the server's machine.</summary>
		Local = 12,

		/// <summary>Account kept only in the server's database.</summary>
		DatabaseOnly = 13,

		/// <summary>Azure AD account.</summary>
		AzureAD = 14
	}
}
