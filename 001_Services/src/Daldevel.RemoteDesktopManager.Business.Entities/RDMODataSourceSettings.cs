namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Settings of a data source of the online service, as the service sends them, with its entries when asked.
	/// </summary>
	[Serializable]
	public class RDMODataSourceSettings
	{
		/// <summary>Gets or sets the setting "allow attachments".</summary>
		public bool AllowAttachments { get; set; }

		/// <summary>Gets or sets the setting "allow clipboard password".</summary>
		public bool AllowClipboardPassword { get; set; }

		/// <summary>Gets or sets the setting "allow connection logs".</summary>
		public bool AllowConnectionLogs { get; set; }

		/// <summary>Gets or sets the setting "allow connection states".</summary>
		public bool AllowConnectionStates { get; set; }

		/// <summary>Gets or sets the setting "allow credential repository in private vault".</summary>
		public bool AllowCredentialRepositoryInPrivateVault { get; set; }

		/// <summary>Gets or sets the setting "allow datasource domain variable".</summary>
		public bool AllowDatasourceDomainVariable { get; set; }

		/// <summary>Gets or sets the setting "allow datasource password variable".</summary>
		public bool AllowDatasourcePasswordVariable { get; set; }

		/// <summary>Gets or sets the setting "allow datasource username variable".</summary>
		public bool AllowDatasourceUsernameVariable { get; set; }

		/// <summary>Gets or sets the setting "allow local specific settings".</summary>
		public bool AllowLocalSpecificSettings { get; set; }

		/// <summary>Gets or sets the setting "allow log comments editing".</summary>
		public bool AllowLogCommentsEditing { get; set; }

		/// <summary>Gets or sets the setting "allow offline caching".</summary>
		public bool AllowOfflineCaching { get; set; }

		/// <summary>Gets or sets the setting "allow offline edit".</summary>
		public bool AllowOfflineEdit { get; set; }

		/// <summary>Gets or sets the setting "allow offline mode".</summary>
		public bool AllowOfflineMode { get; set; }

		/// <summary>Gets or sets the setting "allow reveal password".</summary>
		public bool AllowRevealPassword { get; set; }

		/// <summary>Gets or sets the setting "allow rights propagation by role".</summary>
		public bool AllowRightsPropagationByRole { get; set; }

		/// <summary>Gets or sets the setting "allow send key password".</summary>
		public bool AllowSendKeyPassword { get; set; }

		/// <summary>Gets or sets the setting "allow user specific settings".</summary>
		public bool AllowUserSpecificSettings { get; set; }

		/// <summary>Gets or sets the setting "auto lock on idle".</summary>
		public DefaultBoolean AutoLockOnIdle { get; set; }

		/// <summary>Gets or sets the setting "auto lock on minimize".</summary>
		public DefaultBoolean AutoLockOnMinimize { get; set; }

		/// <summary>Gets or sets the setting "auto lock time out".</summary>
		public int AutoLockTimeOut { get; set; }

		/// <summary>Gets or sets the setting "check minimal version".</summary>
		public bool CheckMinimalVersion { get; set; }

		/// <summary>Gets or sets the setting "connection unsafe password".</summary>
		public bool ConnectionUnsafePassword { get; set; }

		/// <summary>Gets or sets the setting "disable auto update".</summary>
		public bool DisableAutoUpdate { get; set; }

		/// <summary>Gets or sets the setting "disable data source password".</summary>
		public bool DisableDataSourcePassword { get; set; }

		/// <summary>Gets or sets the setting "disable drag and drop".</summary>
		public bool DisableDragAndDrop { get; set; }

		/// <summary>Gets or sets the setting "disable local password".</summary>
		public bool DisableLocalPassword { get; set; }

		/// <summary>Gets or sets the setting "disable password variable".</summary>
		public bool DisablePasswordVariable { get; set; }

		/// <summary>Gets or sets the setting "disable private vault".</summary>
		public bool DisablePrivateVault { get; set; }

		/// <summary>Gets or sets the setting "disable rdm agent and jump".</summary>
		public bool DisableRdmAgentAndJump { get; set; }

		/// <summary>Gets or sets the setting "disable shared favorites".</summary>
		public bool DisableSharedFavorites { get; set; }

		/// <summary>Gets or sets the setting "disable shared password".</summary>
		public bool DisableSharedPassword { get; set; }

		/// <summary>Gets or sets the setting "disable tool password".</summary>
		public bool DisableToolPassword { get; set; }

		/// <summary>Gets or sets the setting "disable user specific settings password".</summary>
		public bool DisableUserSpecificSettingsPassword { get; set; }

		/// <summary>Gets or sets the setting "enable connection after expiration".</summary>
		public bool EnableConnectionAfterExpiration { get; set; }

		/// <summary>Gets or sets the setting "enable synchronization by non administrators".</summary>
		public bool EnableSynchronizationByNonAdministrators { get; set; }

		/// <summary>Gets or sets the setting "excluded types".</summary>
		public string[] ExcludedTypes { get; set; }

		/// <summary>Gets or sets the setting "force application password windows".</summary>
		public bool ForceApplicationPasswordWindows { get; set; }

		/// <summary>Gets or sets the setting "hide registration".</summary>
		public bool HideRegistration { get; set; }

		/// <summary>Gets or sets the setting "jump serial".</summary>
		public string JumpSerial { get; set; }

		/// <summary>Gets or sets the setting "offline mode expiration".</summary>
		public int OfflineModeExpiration { get; set; }

		/// <summary>Gets or sets the setting "password clipboard".</summary>
		public int PasswordClipboard { get; set; }

		/// <summary>Gets or sets the setting "password history".</summary>
		public int PasswordHistory { get; set; }

		/// <summary>Gets or sets the setting "pvminstaller path".</summary>
		public string PVMInstallerPath { get; set; }

		/// <summary>Gets or sets the setting "pvmminimal version".</summary>
		public string PVMMinimalVersion { get; set; }

		/// <summary>Gets or sets the setting "rdminstaller path".</summary>
		public string RDMInstallerPath { get; set; }

		/// <summary>Gets or sets the setting "rdmminimal version".</summary>
		public string RDMMinimalVersion { get; set; }

		/// <summary>Gets or sets the setting "resolve credentials in overview".</summary>
		public bool ResolveCredentialsInOverview { get; set; }

		/// <summary>Gets or sets the setting "security provider name".</summary>
		public string SecurityProviderName { get; set; }

		/// <summary>Gets or sets the setting "security provider settings".</summary>
		public string SecurityProviderSettings { get; set; }

		/// <summary>Gets or sets the setting "serial".</summary>
		public string Serial { get; set; }

		/// <summary>Gets or sets the setting "system message".</summary>
		public string SystemMessage { get; set; }

		/// <summary>Gets or sets the setting "use legacy security".</summary>
		public bool UseLegacySecurity { get; set; }

		/// <summary>Gets or sets the settings serialized as a whole (XML of the data source settings), when the service sends them so.</summary>
		public string Settings { get; set; }

		/// <summary>Gets or sets a value indicating whether the entries come with the settings.</summary>
		public bool IncludeConnections { get; set; }

		/// <summary>Gets or sets the entries sent with the settings.</summary>
		public RDMOConnectionInfo[] Connections { get; set; }

		/// <summary>Gets or sets the identifier of the entries cache.</summary>
		public string ConnectionCacheID { get; set; }

		/// <summary>Gets or sets the identifier of the intelligent cache.</summary>
		public string IntelligentCacheID { get; set; }

		/// <summary>Gets or sets the version of the entries sent.</summary>
		public byte[] Version { get; set; }
	}
}
