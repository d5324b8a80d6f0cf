namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the SQL Server data source logs on.
	/// </summary>
	public enum SqlServerLoginMode
	{
		/// <summary>SQL Server login and password.</summary>
		SqlServerAuthentication = 0,

		/// <summary>The Windows account (integrated security).</summary>
		IntegratedSecurity = 1,

		/// <summary>A given Windows account.</summary>
		Windows = 2,

		/// <summary>Integrated Windows authentication.</summary>
		IntegratedWindowsAuthentication = 3,

		/// <summary>Integrated security with database credentials.</summary>
		IntegratedDBCredentialsSecurity = 4,

		/// <summary>The application's own users.</summary>
		RDMAuthentication = 5,

		/// <summary>Azure AD login and password.</summary>
		ActiveDirectoryPassword = 6,

		/// <summary>Azure AD interactive login.</summary>
		ActiveDirectoryInteractive = 7,

		/// <summary>Azure AD integrated login.</summary>
		AzureActiveDirectoryIntegrated = 8
	}
}
