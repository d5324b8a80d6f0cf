using System;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Settings stored with a data source (shared by all its users): security, lock, offline mode,
	/// allowed entry types and the application versions the data source accepts. Serialized as xml.
	/// </summary>
	[Serializable]
	public class DataSourceSettings
	{
		#region Settings

		/// <summary>
		/// Setting "allow access mac pvm".
		/// </summary>
		public bool AllowAccessMacPVM { get; set; } = true;

		/// <summary>
		/// Setting "allow access mac rdm".
		/// </summary>
		public bool AllowAccessMacRDM { get; set; } = true;

		/// <summary>
		/// Setting "allow attachments".
		/// </summary>
		public bool AllowAttachments { get; set; } = true;

		/// <summary>
		/// Setting "allow clipboard password".
		/// </summary>
		public bool AllowClipboardPassword { get; set; } = true;

		/// <summary>
		/// Setting "allow connection logs".
		/// </summary>
		public bool AllowConnectionLogs { get; set; } = true;

		/// <summary>
		/// Setting "allow connection states".
		/// </summary>
		public bool AllowConnectionStates { get; set; } = true;

		/// <summary>
		/// Setting "allow credential repository in private vault".
		/// </summary>
		public bool AllowCredentialRepositoryInPrivateVault { get; set; }

		/// <summary>
		/// Setting "allow datasource domain variable".
		/// </summary>
		public bool AllowDatasourceDomainVariable { get; set; }

		/// <summary>
		/// Setting "allow datasource password variable".
		/// </summary>
		public bool AllowDatasourcePasswordVariable { get; set; }

		/// <summary>
		/// Setting "allow datasource username variable".
		/// </summary>
		public bool AllowDatasourceUsernameVariable { get; set; }

		/// <summary>
		/// Setting "allow local password templates".
		/// </summary>
		public bool AllowLocalPasswordTemplates { get; set; } = true;

		/// <summary>
		/// Setting "allow local specific settings".
		/// </summary>
		public bool AllowLocalSpecificSettings { get; set; } = true;

		/// <summary>
		/// Setting "allow local templates".
		/// </summary>
		public bool AllowLocalTemplates { get; set; } = true;

		/// <summary>
		/// Setting "allow log comments editing".
		/// </summary>
		public bool AllowLogCommentsEditing { get; set; } = true;

		/// <summary>
		/// Setting "allow offline caching".
		/// </summary>
		public bool AllowOfflineCaching { get; set; } = true;

		/// <summary>
		/// Setting "allow offline edit".
		/// </summary>
		public bool AllowOfflineEdit { get; set; } = true;

		/// <summary>
		/// Setting "allow offline mode".
		/// </summary>
		public bool AllowOfflineMode { get; set; } = true;

		/// <summary>
		/// Setting "allow reveal password".
		/// </summary>
		public bool AllowRevealPassword { get; set; } = true;

		/// <summary>
		/// Setting "allow rights propagation by role".
		/// </summary>
		public bool AllowRightsPropagationByRole { get; set; }

		/// <summary>
		/// Setting "allow send key password".
		/// </summary>
		public bool AllowSendKeyPassword { get; set; } = true;

		/// <summary>
		/// Setting "allow sub connection".
		/// </summary>
		public DefaultBoolean AllowSubConnection { get; set; }

		/// <summary>
		/// Setting "allow user specific settings".
		/// </summary>
		public bool AllowUserSpecificSettings { get; set; } = true;

		/// <summary>
		/// Setting "allow virtual groups".
		/// </summary>
		public bool AllowVirtualGroups { get; set; } = true;

		/// <summary>
		/// Setting "auto lock on idle".
		/// </summary>
		public DefaultBoolean AutoLockOnIdle { get; set; }

		/// <summary>
		/// Setting "auto lock on minimize".
		/// </summary>
		public DefaultBoolean AutoLockOnMinimize { get; set; }

		/// <summary>
		/// Setting "auto lock on standby".
		/// </summary>
		public DefaultBoolean AutoLockOnStandby { get; set; }

		/// <summary>
		/// Setting "auto lock on windows lock".
		/// </summary>
		public DefaultBoolean AutoLockOnWindowsLock { get; set; }

		/// <summary>
		/// Minutes of inactivity before the application locks (0: never).
		/// </summary>
		public int AutoLockTimeOut { get; set; }

		/// <summary>
		/// Setting "check maximal version mac".
		/// </summary>
		public bool CheckMaximalVersionMac { get; set; }

		/// <summary>
		/// Setting "check minimal version".
		/// </summary>
		public bool CheckMinimalVersion { get; set; }

		/// <summary>
		/// Setting "check minimal version mac".
		/// </summary>
		public bool CheckMinimalVersionMac { get; set; }

		/// <summary>
		/// Setting "connection cache id".
		/// </summary>
		public string ConnectionCacheID { get; set; }

		/// <summary>
		/// Setting "connection unsafe password".
		/// </summary>
		public bool ConnectionUnsafePassword { get; set; }

		/// <summary>
		/// Setting "dbid".
		/// </summary>
		public string DBID { get; set; }

		/// <summary>
		/// Setting "default template path".
		/// </summary>
		public string DefaultTemplatePath { get; set; }

		/// <summary>
		/// Setting "disable auto update".
		/// </summary>
		public bool DisableAutoUpdate { get; set; }

		/// <summary>
		/// Setting "disable data source password".
		/// </summary>
		public bool DisableDataSourcePassword { get; set; }

		/// <summary>
		/// Setting "disable drag and drop".
		/// </summary>
		public bool DisableDragAndDrop { get; set; }

		/// <summary>
		/// Setting "disable local favorites".
		/// </summary>
		public bool DisableLocalFavorites { get; set; }

		/// <summary>
		/// Setting "disable local password".
		/// </summary>
		public bool DisableLocalPassword { get; set; }

		/// <summary>
		/// Setting "disable password variable".
		/// </summary>
		public bool DisablePasswordVariable { get; set; }

		/// <summary>
		/// Setting "disable private vault".
		/// </summary>
		public bool DisablePrivateVault { get; set; }

		/// <summary>
		/// Setting "disable rdm agent and jump".
		/// </summary>
		public bool DisableRdmAgentAndJump { get; set; }

		/// <summary>
		/// Setting "disable shared favorites".
		/// </summary>
		public bool DisableSharedFavorites { get; set; }

		/// <summary>
		/// Setting "disable shared password".
		/// </summary>
		public bool DisableSharedPassword { get; set; }

		/// <summary>
		/// Setting "disable stack trace".
		/// </summary>
		public bool DisableStackTrace { get; set; }

		/// <summary>
		/// Setting "disable tool password".
		/// </summary>
		public bool DisableToolPassword { get; set; }

		/// <summary>
		/// Setting "disable user specific settings password".
		/// </summary>
		public bool DisableUserSpecificSettingsPassword { get; set; }

		/// <summary>
		/// Setting "enable connection after expiration".
		/// </summary>
		public bool EnableConnectionAfterExpiration { get; set; }

		/// <summary>
		/// Setting "enable synchronization by non administrators".
		/// </summary>
		public bool EnableSynchronizationByNonAdministrators { get; set; }

		/// <summary>
		/// Ids of the entry types that may not be used.
		/// </summary>
		public string[] ExcludedTypes { get; set; }

		/// <summary>
		/// Setting "force application google authentification".
		/// </summary>
		public bool ForceApplicationGoogleAuthentification { get; set; }

		/// <summary>
		/// Setting "force application password windows".
		/// </summary>
		public bool ForceApplicationPasswordWindows { get; set; }

		/// <summary>
		/// Setting "default two factor authentication": the second factor of users who chose none.
		/// </summary>
		public TwoFactorAuthenticationType DefaultTwoFactorAuthentication { get; set; }

		/// <summary>
		/// Setting "force data source two factor".
		/// </summary>
		public bool ForceDataSourceTwoFactor { get; set; }

		/// <summary>
		/// Setting "hide registration".
		/// </summary>
		public bool HideRegistration { get; set; }

		/// <summary>
		/// Setting "intelligent cache id".
		/// </summary>
		public string IntelligentCacheID { get; set; }

		/// <summary>
		/// Setting "is locked down by default".
		/// </summary>
		public bool IsLockedDownByDefault { get; set; }

		/// <summary>
		/// Setting "jump serial".
		/// </summary>
		public string JumpSerial { get; set; }

		/// <summary>
		/// Setting "load credentials in sessions".
		/// </summary>
		public bool LoadCredentialsInSessions { get; set; } = true;

		/// <summary>
		/// Setting "load session tool in sessions".
		/// </summary>
		public bool LoadSessionToolInSessions { get; set; } = true;

		/// <summary>
		/// Setting "maximal mac version message".
		/// </summary>
		public string MaximalMacVersionMessage { get; set; }

		/// <summary>
		/// Setting "offline mode".
		/// </summary>
		public OfflineMode OfflineMode { get; set; } = OfflineMode.ReadWrite;

		/// <summary>
		/// Days the offline cache stays usable (0: no limit).
		/// </summary>
		public int OfflineModeExpiration { get; set; }

		/// <summary>
		/// Setting "pvm installer path".
		/// </summary>
		public string PVMInstallerPath { get; set; }

		/// <summary>
		/// Setting "pvm installer path mac".
		/// </summary>
		public string PVMInstallerPathMac { get; set; }

		/// <summary>
		/// Setting "pvm maximal version mac".
		/// </summary>
		public string PVMMaximalVersionMac { get; set; }

		/// <summary>
		/// Setting "pvm minimal version".
		/// </summary>
		public string PVMMinimalVersion { get; set; }

		/// <summary>
		/// Setting "pvm minimal version mac".
		/// </summary>
		public string PVMMinimalVersionMac { get; set; }

		/// <summary>
		/// Seconds a copied password stays in the clipboard (0: until replaced).
		/// </summary>
		public int PasswordClipboard { get; set; }

		/// <summary>
		/// Number of old passwords kept per entry.
		/// </summary>
		public int PasswordHistory { get; set; }

		/// <summary>
		/// Setting "password pwned usage".
		/// </summary>
		public PasswordPwnedUsage PasswordPwnedUsage { get; set; }

		/// <summary>
		/// Setting "prompt for offline password".
		/// </summary>
		public PromptForOfflinePassword PromptForOfflinePassword { get; set; }

		/// <summary>
		/// Setting "rdm installer path".
		/// </summary>
		public string RDMInstallerPath { get; set; }

		/// <summary>
		/// Setting "rdm installer path mac".
		/// </summary>
		public string RDMInstallerPathMac { get; set; }

		/// <summary>
		/// Setting "rdm maximal version mac".
		/// </summary>
		public string RDMMaximalVersionMac { get; set; }

		/// <summary>
		/// Setting "rdm minimal version".
		/// </summary>
		public string RDMMinimalVersion { get; set; }

		/// <summary>
		/// Setting "rdm minimal version mac".
		/// </summary>
		public string RDMMinimalVersionMac { get; set; }

		/// <summary>
		/// Setting "resolve credentials in overview".
		/// </summary>
		public bool ResolveCredentialsInOverview { get; set; }

		/// <summary>
		/// Setting "security provider name".
		/// </summary>
		public string SecurityProviderName { get; set; }

		/// <summary>
		/// Setting "security provider settings".
		/// </summary>
		public string SecurityProviderSettings { get; set; }

		/// <summary>
		/// Setting "serial".
		/// </summary>
		public string Serial { get; set; }

		/// <summary>
		/// Setting "system message".
		/// </summary>
		public string SystemMessage { get; set; }

		/// <summary>
		/// Setting "use legacy security".
		/// </summary>
		public bool UseLegacySecurity { get; set; }
		/// <summary>
		/// Days and hours the data source may be used, empty when unrestricted.
		/// </summary>
		public string AllowDate { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Days and hours the data source may be used.
		/// </summary>
		public string GetAllowDate()
		{
			return AllowDate;
		}

		/// <summary>
		/// Whether the entry type <paramref name="typeId"/> may be used.
		/// </summary>
		public bool IsTypeEnabled(string typeId)
		{
			return string.IsNullOrEmpty(typeId) || ExcludedTypes == null || !ExcludedTypes.Contains(typeId, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Whether the entry type <paramref name="typeId"/> is excluded by these settings.
		/// </summary>
		public bool IsRestricted(string typeId)
		{
			return !IsTypeEnabled(typeId);
		}

		#endregion
	}
}
