namespace App
{
	using System;
	using System.Xml.Serialization;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// What the server says of itself (read as XML from its information page): version, features and policies.
	/// </summary>
	[Serializable]
	public class WebServerInfo
	{
		/// <summary>Gets or sets a value indicating whether the information could not be read.</summary>
		[XmlIgnore]
		public bool Failed { get; set; }

		/// <summary>Gets or sets the error that prevented reading it.</summary>
		[XmlIgnore]
		public Exception Exception { get; set; }

		/// <summary>Gets or sets the version of the database.</summary>
		public int DatabaseVersion { get; set; }

		/// <summary>Gets or sets the domain of the users.</summary>
		public string DomainName { get; set; }

		/// <summary>Gets or sets a value indicating whether users log on with their domain account.</summary>
		public bool AuthenticationWithDomain { get; set; }

		/// <summary>Gets or sets a value indicating whether users log on with Azure AD.</summary>
		public bool AuthenticationWithAzureAD { get; set; }

		/// <summary>Gets or sets a value indicating whether Azure AD logins are supported.</summary>
		public bool SupportsAzureADAuthentication { get; set; }

		/// <summary>Gets or sets a value indicating whether Windows authentication is enabled.</summary>
		public bool WindowsAuthenticationEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether users may log on with their e-mail.</summary>
		public bool LoginEmailEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the server makes backups.</summary>
		public bool BackupEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the server acts as a proxy.</summary>
		public bool ProxyEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the second factor by SMS is activated.</summary>
		public bool Is2FATwilioActivated { get; set; }

		/// <summary>Gets or sets the second factor used by default.</summary>
		public TwoFactorAuthenticationType TwoFactorDefault { get; set; }

		/// <summary>Gets or sets whether the second factor is required.</summary>
		public TwoFactorUsageType TwoFactorUsageType { get; set; }

		/// <summary>Gets or sets a value indicating whether running sessions may be marked as closed.</summary>
		public bool SupportsMarkAsClosedRunnings { get; set; }

		/// <summary>Gets or sets a value indicating whether roles may be assigned.</summary>
		public bool SupportsRoleAssignment { get; set; }

		/// <summary>Gets or sets a value indicating whether security groups may be assigned.</summary>
		public bool SupportsSecurityGroupAssignment { get; set; }

		/// <summary>Gets or sets a value indicating whether the server logs the administration actions itself.</summary>
		public bool SupportsServerAdminActionsLogging { get; set; }

		/// <summary>Gets or sets a value indicating whether the server gives diagnostics.</summary>
		public bool SupportsServerDiagnostics { get; set; }

		/// <summary>Gets or sets a value indicating whether licences are assigned to users.</summary>
		public bool SupportsUserLicenceTypeMode { get; set; }

		/// <summary>Gets or sets a value indicating whether users are listed as summaries.</summary>
		public bool SupportsUserListItem { get; set; }

		/// <summary>Gets or sets a value indicating whether the new data source settings calls are supported.</summary>
		public bool SupportsNewDataSourceSettingsAPI { get; set; }

		/// <summary>Gets or sets the version of the server.</summary>
		public string Version { get; set; }
	}
}
