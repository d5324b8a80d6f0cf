namespace App
{
	/// <summary>
	/// The configuration of a server instance: its database, the ways its users log on, its e-mail settings
	/// and addresses.
	/// </summary>
	public interface IServerConfiguration
	{
		/// <summary>Gets the connection string of the server's database.</summary>
		string ConnectionString { get; }

		/// <summary>Gets a value indicating whether the database is on SQL Azure.</summary>
		bool IsSqlAzure { get; }

		/// <summary>Gets the physical path of the web application.</summary>
		string PhysicalPath { get; }

		/// <summary>Gets the folder of the configuration files (e-mail templates, by culture).</summary>
		string WebConfigDirectory { get; }

		/// <summary>Gets the address of the web application, put in the e-mails.</summary>
		string WebUrl { get; }

		/// <summary>Gets the address of the server, put in the invitations.</summary>
		string ServerUrl { get; }

		/// <summary>Gets the version of the server.</summary>
		string Version { get; }

		/// <summary>Gets a value indicating whether the licence of the server is active.</summary>
		bool IsLicenseActive { get; }

		/// <summary>Gets the number of users the licence allows, or a negative number for no limit.</summary>
		int MaxUserCount { get; }

		/// <summary>Gets a value indicating whether users may log on with their e-mail address.</summary>
		bool AllowLoginEmail { get; }

		/// <summary>Gets a value indicating whether users log on with domain accounts.</summary>
		bool AuthenticationWithDomain { get; }

		/// <summary>Gets a value indicating whether users log on with membership (database) accounts.</summary>
		bool AuthenticationWithMembership { get; }

		/// <summary>Gets a value indicating whether users log on with accounts of the server's machine.</summary>
		bool AuthenticationWithLocalMachine { get; }

		/// <summary>Gets a value indicating whether users log on with accounts kept only in the database.</summary>
		bool AuthenticationWithDatabase { get; }

		/// <summary>Gets a value indicating whether users log on with Azure AD accounts.</summary>
		bool AuthenticationWithAzureAD { get; }

		/// <summary>Gets the security provider the server is set up with, or null.</summary>
		ServerSecurityProviderConfiguration ServerSecurityProviderConfiguration { get; }

		/// <summary>Gets a value indicating whether the server sends e-mails.</summary>
		bool EmailEnabled { get; }

		/// <summary>Gets the SMTP host.</summary>
		string EmailHost { get; }

		/// <summary>Gets the SMTP port.</summary>
		int EmailPort { get; }

		/// <summary>Gets a value indicating whether SMTP uses SSL.</summary>
		bool EmailEnableSSL { get; }

		/// <summary>Gets the SMTP user name, or empty for none.</summary>
		string EmailUserName { get; }

		/// <summary>Gets the SMTP password.</summary>
		string EmailPassword { get; }

		/// <summary>Gets the address the e-mails are sent from.</summary>
		string EmailSendAs { get; }
	}
}
