namespace App
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Text;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Connections;
	using Daldevel.RemoteDesktopManager.Business.Entities;
	using Daldevel.Server.ApiWrapper;
	using Daldevel.Server.Models;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	/// <summary>
	/// Client of the server's web API (RDMS). Each call is an HTTP POST of its named arguments, as a JSON object,
	/// to "{base address}{call}", answered by the JSON of its result. The session key the login returns is sent
	/// with the following calls.
	/// </summary>
	public sealed class RDMSWebClient
	{
		#region Fields

		/// <summary>
		/// Header carrying the session key.
		/// </summary>
		private const string SessionHeader = "X-Session-Key";

		/// <summary>
		/// Header asking the server for its profiler lines.
		/// </summary>
		private const string ProfilerHeader = "X-Profiler";

		/// <summary>
		/// Settings of the JSON exchanged.
		/// </summary>
		private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			DateTimeZoneHandling = DateTimeZoneHandling.Utc,
			Converters = { new UserSummaryConverter() }
		};

		/// <summary>
		/// The base address of the API.
		/// </summary>
		private readonly string baseAddress;

		/// <summary>
		/// The key of the session opened by the login.
		/// </summary>
		private string sessionKey;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="RDMSWebClient"/> class.
		/// </summary>
		/// <param name="baseAddress">The base address of the API (ending with "/").</param>
		public RDMSWebClient(string baseAddress)
		{
			if (string.IsNullOrEmpty(baseAddress))
			{
				throw new ArgumentNullException("baseAddress");
			}

			this.baseAddress = baseAddress.EndsWith("/", StringComparison.Ordinal) ? baseAddress : baseAddress + "/";
		}

		#region Properties

		/// <summary>Gets or sets a value indicating whether the user canceled the login: no call is made then.</summary>
		public bool UserCanceled { get; set; }

		/// <summary>Gets or sets the bearer token sent with the calls.</summary>
		public string BearerToken { get; set; }

		/// <summary>Gets or sets a value indicating whether the Windows credentials of the user are sent.</summary>
		public bool UseWindowsAuthentication { get; set; }

		/// <summary>Gets or sets a value indicating whether the server is asked for its profiler lines.</summary>
		public bool ProfilerEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the server has the new data source settings calls.</summary>
		public bool SupportsNewDataSourceSettingsAPI { get; set; }

		#endregion

		#region Session

		/// <summary>
		/// Logs on the server; the session key of the answer is kept for the following calls.
		/// </summary>
		/// <param name="login">The login.</param>
		/// <param name="parameters">The parameters of the login.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<LoginEntity> LoginToServer(string login, LoginParameters parameters)
		{
			this.sessionKey = null;
			var result = this.Post<InfoDataEntity<LoginEntity>>("LoginToServer", new Dictionary<string, object> { { "login", login }, { "parameters", parameters } });
			if (result != null && result.Data != null)
			{
				this.sessionKey = result.Data.SessionKey;
			}

			return result;
		}

		/// <summary>
		/// Closes the session on the server.
		/// </summary>
		public void LogOut()
		{
			if (string.IsNullOrEmpty(this.sessionKey))
			{
				return;
			}

			try
			{
				this.Post<BaseResultEntity>("LogOut", null);
			}
			finally
			{
				this.sessionKey = null;
			}
		}

		/// <summary>
		/// Asks the server to make a backup now.
		/// </summary>
		public void BackupNow()
		{
			this.Post<BaseResultEntity>("BackupNow", null);
		}

		#endregion

		#region Calls

		/// <summary>
		/// Asks the server for the notification subscriptions of a user.
		/// </summary>
		/// <param name="userId">The userId.</param>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<SubscriptionEntity> GetSubscriptions(Guid userId)
		{
			return this.Post<InfoMultipleDataEntity<SubscriptionEntity>>("GetSubscriptions", new Dictionary<string, object> { { "userId", userId } });
		}

		/// <summary>
		/// Asks the server for the remote commands the server offers.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<RemoteCommandDefinition> GetRemoteCommands()
		{
			return this.Post<InfoMultipleDataEntity<RemoteCommandDefinition>>("GetRemoteCommands", null);
		}

		/// <summary>
		/// Asks the server for the to-do items matching a filter.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<TodoEntity> GetTodos(RDMSTodoFilter filter)
		{
			return this.Post<InfoMultipleDataEntity<TodoEntity>>("GetTodos", new Dictionary<string, object> { { "filter", filter } });
		}

		/// <summary>
		/// Asks the server for the limit configured on the server (length of the one-time codes).
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<int> GetConfiguredLimit()
		{
			return this.Post<InfoDataEntity<int>>("GetConfiguredLimit", null);
		}

		/// <summary>
		/// Asks the server for the two-factor settings of a user.
		/// </summary>
		/// <param name="userName">The userName.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<TwoFactorInfo> RequestTwoFactorInfo(string userName)
		{
			return this.Post<InfoDataEntity<TwoFactorInfo>>("RequestTwoFactorInfo", new Dictionary<string, object> { { "userName", userName } });
		}

		/// <summary>
		/// Asks the server for the kinds of second factor the server accepts.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<TwoFactorAuthenticationType> GetTwoFactorTypes()
		{
			return this.Post<InfoMultipleDataEntity<TwoFactorAuthenticationType>>("GetTwoFactorTypes", null);
		}

		/// <summary>
		/// Asks the server for a user.
		/// </summary>
		/// <param name="userId">The userId.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<UserEntity> GetUser(Guid userId)
		{
			return this.Post<InfoDataEntity<UserEntity>>("GetUser", new Dictionary<string, object> { { "userId", userId } });
		}

		/// <summary>
		/// Asks the server for the identifiers related to an item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<Guid> GetRelatedIds(Guid id)
		{
			return this.Post<InfoMultipleDataEntity<Guid>>("GetRelatedIds", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the history of a user.
		/// </summary>
		/// <param name="userId">The userId.</param>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<UserInfoHistoryEntity> GetUserInfoHistory(Guid userId)
		{
			return this.Post<InfoMultipleDataEntity<UserInfoHistoryEntity>>("GetUserInfoHistory", new Dictionary<string, object> { { "userId", userId } });
		}

		/// <summary>
		/// Asks the server for the name of an item by number.
		/// </summary>
		/// <param name="itemId">The itemId.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<string> GetItemName(int itemId)
		{
			return this.Post<InfoDataEntity<string>>("GetItemName", new Dictionary<string, object> { { "itemId", itemId } });
		}

		/// <summary>
		/// Asks the server for the names available.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<string> GetAvailableNames()
		{
			return this.Post<InfoMultipleDataEntity<string>>("GetAvailableNames", null);
		}

		/// <summary>
		/// Asks the server for a roaming setting of the user.
		/// </summary>
		/// <param name="settingType">The settingType.</param>
		/// <param name="name">The name.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<UserRoamingSettingModel> GetRoamingSetting(UserRoamingSettingType settingType, string name)
		{
			return this.Post<InfoDataEntity<UserRoamingSettingModel>>("GetRoamingSetting", new Dictionary<string, object> { { "settingType", settingType }, { "name", name } });
		}

		/// <summary>
		/// Asks the server for every user.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<UserEntity> GetAllUsers()
		{
			return this.Post<InfoMultipleDataEntity<UserEntity>>("GetAllUsers", null);
		}

		/// <summary>
		/// Asks the server for the summaries of the users.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<IUserSummary> GetAllEntries()
		{
			return this.Post<InfoMultipleDataEntity<IUserSummary>>("GetAllEntries", null);
		}

		/// <summary>
		/// Asks the server for the display names of the users.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<string> GetDisplayNames()
		{
			return this.Post<InfoMultipleDataEntity<string>>("GetDisplayNames", null);
		}

		/// <summary>
		/// Asks the server for the identifiers of the users.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<Guid> GetAllIds()
		{
			return this.Post<InfoMultipleDataEntity<Guid>>("GetAllIds", null);
		}

		/// <summary>
		/// Asks the server for the remote command of a name, if the server has it.
		/// </summary>
		/// <param name="commandName">The commandName.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<RemoteCommandDefinition> CommandExists(string commandName)
		{
			return this.Post<InfoDataEntity<RemoteCommandDefinition>>("CommandExists", new Dictionary<string, object> { { "commandName", commandName } });
		}

		/// <summary>
		/// Asks the server for whether the flag of an item is set.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<bool> IsFlagSet(Guid id)
		{
			return this.Post<InfoDataEntity<bool>>("IsFlagSet", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the application of the pending action mode.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<bool> ApplyActionMode()
		{
			return this.Post<InfoDataEntity<bool>>("ApplyActionMode", null);
		}

		/// <summary>
		/// Asks the server for the archiving of an item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity ArchiveInfo(Guid id)
		{
			return this.Post<SaveInfoEntity>("ArchiveInfo", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the restoring of an archived item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity RestoreInfo(Guid id)
		{
			return this.Post<SaveInfoEntity>("RestoreInfo", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the activation of an item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity ActivateInfo(Guid id)
		{
			return this.Post<SaveInfoEntity>("ActivateInfo", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the deactivation of an item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity DeactivateInfo(Guid id)
		{
			return this.Post<SaveInfoEntity>("DeactivateInfo", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the change of the password of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="newPassword">The newPassword.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity ChangePassword(UserEntity user, string newPassword)
		{
			return this.Post<SaveInfoEntity>("ChangePassword", new Dictionary<string, object> { { "user", user }, { "newPassword", newPassword } });
		}

		/// <summary>
		/// Asks the server for the invalidation of an element of the server's cache.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity InvalidateCacheElement(ServerCacheElement element)
		{
			return this.Post<SaveInfoEntity>("InvalidateCacheElement", new Dictionary<string, object> { { "element", element } });
		}

		/// <summary>
		/// Asks the server for the check of a user name and password.
		/// </summary>
		/// <param name="userName">The userName.</param>
		/// <param name="password">The password.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<bool> ValidateCredentials(string userName, string password)
		{
			return this.Post<InfoDataEntity<bool>>("ValidateCredentials", new Dictionary<string, object> { { "userName", userName }, { "password", password } });
		}

		/// <summary>
		/// Asks the server for the save of the account of the user.
		/// </summary>
		/// <param name="account">The account.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveAccountInfo(SaveAccountInfoEntity account)
		{
			return this.Post<SaveInfoEntity>("SaveAccountInfo", new Dictionary<string, object> { { "account", account } });
		}

		/// <summary>
		/// Asks the server for the save of the profile of the user.
		/// </summary>
		/// <param name="profile">The profile.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveAccountInfo(UserProfileModel profile)
		{
			return this.Post<SaveInfoEntity>("SaveAccountInfo", new Dictionary<string, object> { { "profile", profile } });
		}

		/// <summary>
		/// Asks the server for the upload of an attachment.
		/// </summary>
		/// <param name="attachment">The attachment.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity UploadAttachment(AttachmentItem attachment)
		{
			return this.Post<SaveInfoEntity>("UploadAttachment", new Dictionary<string, object> { { "attachment", attachment } });
		}

		/// <summary>
		/// Asks the server for a record of the connection log.
		/// </summary>
		/// <param name="log">The log.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveConnectionLogEvent(ConnectionLogEntity log)
		{
			return this.Post<SaveInfoEntity>("SaveConnectionLogEvent", new Dictionary<string, object> { { "log", log } });
		}

		/// <summary>
		/// Asks the server for the save of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="userName">The userName.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveUserInfos(UserEntity user, string userName)
		{
			return this.Post<BaseResultEntity>("SaveUserInfos", new Dictionary<string, object> { { "user", user }, { "userName", userName } });
		}

		/// <summary>
		/// Asks the server for the save of a data source setting by identifier.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="xmlPublicSetting">The xmlPublicSetting.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveDataSourceSetting(Guid id, string xmlPublicSetting)
		{
			return this.Post<SaveInfoEntity>(this.SupportsNewDataSourceSettingsAPI ? "SaveDataSourceSettingValue" : "SaveDataSourceSetting", new Dictionary<string, object> { { "id", id }, { "xmlPublicSetting", xmlPublicSetting } });
		}

		/// <summary>
		/// Asks the server for the save of a data source setting by key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="xmlPublicSetting">The xmlPublicSetting.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveDataSourceSetting(string key, string xmlPublicSetting)
		{
			return this.Post<SaveInfoEntity>(this.SupportsNewDataSourceSettingsAPI ? "SaveDataSourceSettingValue" : "SaveDataSourceSetting", new Dictionary<string, object> { { "key", key }, { "xmlPublicSetting", xmlPublicSetting } });
		}

		/// <summary>
		/// Asks the server for the e-mail of a password entry.
		/// </summary>
		/// <param name="language">The language.</param>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SendEmailPasswordEntry(string language, Guid id)
		{
			return this.Post<SaveInfoEntity>("SendEmailPasswordEntry", new Dictionary<string, object> { { "language", language }, { "id", id } });
		}

		/// <summary>
		/// Asks the server for the save of a password entry.
		/// </summary>
		/// <param name="packageId">The packageId.</param>
		/// <param name="xmlStream">The xmlStream.</param>
		/// <param name="lastInventory">The lastInventory.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SavePasswordEntry(Guid packageId, string xmlStream, DateTime? lastInventory)
		{
			return this.Post<SaveInfoEntity>("SavePasswordEntry", new Dictionary<string, object> { { "packageId", packageId }, { "xmlStream", xmlStream }, { "lastInventory", lastInventory } });
		}

		/// <summary>
		/// Asks the server for a handbook page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<ConnectionHandbookPage> GetHandbook(ConnectionHandbookPage page)
		{
			return this.Post<InfoDataEntity<ConnectionHandbookPage>>("GetHandbook", new Dictionary<string, object> { { "page", page } });
		}

		/// <summary>
		/// Asks the server for the delete of an attachment.
		/// </summary>
		/// <param name="attachment">The attachment.</param>
		/// <returns>The answer of the server.</returns>
		public DeleteInfoEntity DeleteAttachment(AttachmentItem attachment)
		{
			return this.Post<DeleteInfoEntity>("DeleteAttachment", new Dictionary<string, object> { { "attachment", attachment } });
		}

		/// <summary>
		/// Asks the server for the delete of a password entry.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public DeleteInfoEntity DeletePasswordEntry(string id)
		{
			return this.Post<DeleteInfoEntity>("DeletePasswordEntry", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the delete of a password folder.
		/// </summary>
		/// <param name="folderName">The folderName.</param>
		/// <returns>The answer of the server.</returns>
		public DeleteInfoEntity DeletePasswordFolder(string folderName)
		{
			return this.Post<DeleteInfoEntity>("DeletePasswordFolder", new Dictionary<string, object> { { "folderName", folderName } });
		}

		/// <summary>
		/// Asks the server for the delete of a quick connect group.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public DeleteInfoEntity DeleteQuickConnectGroup(Guid id)
		{
			return this.Post<DeleteInfoEntity>("DeleteQuickConnectGroup", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the delete of connection log records.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<bool> DeleteConnectionLogs(DeleteConnectionLogFilter filter)
		{
			return this.Post<InfoDataEntity<bool>>("DeleteConnectionLogs", new Dictionary<string, object> { { "filter", filter } });
		}

		/// <summary>
		/// Asks the server for the delete of a user.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public DeleteInfoEntity DeleteUser(int id)
		{
			return this.Post<DeleteInfoEntity>("DeleteUser", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the delete of a user group.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity DeleteUserGroup(Guid id)
		{
			return this.Post<BaseResultEntity>("DeleteUserGroup", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the delete of a user role.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity DeleteUserRole(int id)
		{
			return this.Post<BaseResultEntity>("DeleteUserRole", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the save of a password folder.
		/// </summary>
		/// <param name="packageId">The packageId.</param>
		/// <param name="id">The id.</param>
		/// <param name="lastInventory">The lastInventory.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SavePasswordFolder(Guid? packageId, int? id, DateTime? lastInventory)
		{
			return this.Post<SaveInfoEntity>("SavePasswordFolder", new Dictionary<string, object> { { "packageId", packageId }, { "id", id }, { "lastInventory", lastInventory } });
		}

		/// <summary>
		/// Asks the server for the save of a quick connect group.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="parentId">The parentId.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveQuickConnectGroup(Guid id, Guid? parentId)
		{
			return this.Post<BaseResultEntity>("SaveQuickConnectGroup", new Dictionary<string, object> { { "id", id }, { "parentId", parentId } });
		}

		/// <summary>
		/// Asks the server for the cancel of the second factor of a user.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity CancelUserTwoFactorAuthenticationMethod(Guid id)
		{
			return this.Post<BaseResultEntity>("CancelUserTwoFactorAuthenticationMethod", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the activation of the second factor of a user.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity ActivateUserTwoFactorAuthenticationMethod(Guid id)
		{
			return this.Post<BaseResultEntity>("ActivateUserTwoFactorAuthenticationMethod", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the disabling of the second factor of a user.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity DisableUserTwoFactorAuthenticationMethod(int id)
		{
			return this.Post<BaseResultEntity>("DisableUserTwoFactorAuthenticationMethod", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the delete of a device of a user.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity DeleteUserDevice(Guid id)
		{
			return this.Post<BaseResultEntity>("DeleteUserDevice", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for the content of an attachment.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<byte[]> GetAttachmentData(Guid id)
		{
			return this.Post<InfoDataEntity<byte[]>>("GetAttachmentData", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>
		/// Asks the server for new backup codes for the second factor.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<string[]> GenerateAlternateBackupCodes()
		{
			return this.Post<InfoDataEntity<string[]>>("GenerateAlternateBackupCodes", null);
		}

		/// <summary>
		/// Asks the server for a value the server keeps for an item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="section">The section.</param>
		/// <param name="key">The key.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<ServerInfoEntity> GetInfo(Guid id, string section, string key)
		{
			return this.Post<InfoDataEntity<ServerInfoEntity>>("GetInfo", new Dictionary<string, object> { { "id", id }, { "section", section }, { "key", key } });
		}

		/// <summary>
		/// Asks the server for the setting of the flag of an item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="state">The state.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SetFlag(string id, bool state)
		{
			return this.Post<BaseResultEntity>("SetFlag", new Dictionary<string, object> { { "id", id }, { "state", state } });
		}

		/// <summary>
		/// Asks the server for the check of backup codes.
		/// </summary>
		/// <param name="codes">The codes.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity ValidateBackupCodes(string[] codes)
		{
			return this.Post<BaseResultEntity>("ValidateBackupCodes", new Dictionary<string, object> { { "codes", codes } });
		}

		/// <summary>
		/// Asks the server for the save of handbook summaries.
		/// </summary>
		/// <param name="summaries">The summaries.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveHandbookSummaries(ConnectionHandbookPageSummary[] summaries)
		{
			return this.Post<BaseResultEntity>("SaveHandbookSummaries", new Dictionary<string, object> { { "summaries", summaries } });
		}

		/// <summary>
		/// Asks the server for an audit event.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <param name="date">The date of the event.</param>
		/// <param name="message">The message of the event.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveAuditEvent(AuditAction action, DateTime date, string message)
		{
			return this.Post<SaveInfoEntity>("SaveAuditEvent", new Dictionary<string, object> { { "action", action }, { "date", date }, { "message", message } });
		}

		/// <summary>
		/// Asks the server for the time of the last synchronization.
		/// </summary>
		/// <param name="lastSync">The lastSync.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity UpdateLastSync(DateTime lastSync)
		{
			return this.Post<SaveInfoEntity>("UpdateLastSync", new Dictionary<string, object> { { "lastSync", lastSync } });
		}

		#region Data source calls

		/// <summary>
		/// Asks the server to run a backup job now.
		/// </summary>
		/// <param name="job">The job.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity RunBackupJob(BackupJobEntity job)
		{
			return this.Post<SaveInfoEntity>("RunBackupJob", new Dictionary<string, object> { { "job", job } });
		}

		/// <summary>
		/// Saves an entry.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveConnection(ConnectionInfoEntity connection)
		{
			return this.Post<SaveInfoEntity>("SaveConnection", new Dictionary<string, object> { { "connection", connection } });
		}

		/// <summary>
		/// Saves the overrides of the entries of the user.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connection)
		{
			return this.Post<SaveInfoEntity>("SaveConnectionOverride", new Dictionary<string, object> { { "connection", connection } });
		}

		/// <summary>
		/// Saves entries.
		/// </summary>
		/// <param name="connections">The connections.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveConnections(ConnectionInfoEntity[] connections)
		{
			return this.Post<SaveInfoEntity>("SaveConnections", new Dictionary<string, object> { { "connections", connections } });
		}

		/// <summary>
		/// Saves the settings of the data source.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveDataSourceSettings(DataSourceSettingsEntity settings)
		{
			return this.Post<SaveInfoEntity>("SaveDataSourceSettings", new Dictionary<string, object> { { "settings", settings } });
		}

		/// <summary>
		/// Saves a folder (user group).
		/// </summary>
		/// <param name="folder">The folder.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveFolder(GroupInfoEntity folder)
		{
			return this.Post<BaseResultEntity>("SaveFolder", new Dictionary<string, object> { { "folder", folder } });
		}

		/// <summary>
		/// Saves the jump host of an entry.
		/// </summary>
		/// <param name="jumpId">The jumpId.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveJumpConnection(string jumpId)
		{
			return this.Post<SaveInfoEntity>("SaveJumpConnection", new Dictionary<string, object> { { "jumpId", jumpId } });
		}

		/// <summary>
		/// Saves a repository.
		/// </summary>
		/// <param name="repository">The repository.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveRepository(RepositoryEntity repository)
		{
			return this.Post<BaseResultEntity>("SaveRepository", new Dictionary<string, object> { { "repository", repository } });
		}

		/// <summary>
		/// Adds the users and roles given access to a repository.
		/// </summary>
		/// <param name="idRepository">The idRepository.</param>
		/// <param name="assignments">The assignments.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<SaveResult> SaveRepositoriesAssignments(Guid idRepository, RepositoryAssignmentEntity[] assignments)
		{
			return this.Post<InfoDataEntity<SaveResult>>("SaveRepositoriesAssignments", new Dictionary<string, object> { { "idRepository", idRepository }, { "assignments", assignments } });
		}

		/// <summary>
		/// Replaces the users and roles given access to a repository.
		/// </summary>
		/// <param name="idRepository">The idRepository.</param>
		/// <param name="assignments">The assignments.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<SaveResult> ReplaceRepositoryAssignments(Guid idRepository, RepositoryAssignmentEntity[] assignments)
		{
			return this.Post<InfoDataEntity<SaveResult>>("ReplaceRepositoryAssignments", new Dictionary<string, object> { { "idRepository", idRepository }, { "assignments", assignments } });
		}

		/// <summary>
		/// Saves a role, or the part of it given by <paramref name="action"/>.
		/// </summary>
		/// <param name="role">The role.</param>
		/// <param name="action">The action.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveRole(RoleEntity role, SaveRoleElement action)
		{
			return this.Post<BaseResultEntity>("SaveRole", new Dictionary<string, object> { { "role", role }, { "action", action } });
		}

		/// <summary>
		/// Saves the members of a role.
		/// </summary>
		/// <param name="idRole">The idRole.</param>
		/// <param name="assignments">The assignments.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveRoleAssignment(Guid idRole, RoleAssignment[] assignments)
		{
			return this.Post<BaseResultEntity>("SaveRoleAssignment", new Dictionary<string, object> { { "idRole", idRole }, { "assignments", assignments } });
		}

		/// <summary>
		/// Saves the members of a security group.
		/// </summary>
		/// <param name="idSecurityGroup">The idSecurityGroup.</param>
		/// <param name="assignments">The assignments.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveSecurityGroupAssignments(Guid idSecurityGroup, SecurityGroupAssignment[] assignments)
		{
			return this.Post<BaseResultEntity>("SaveSecurityGroupAssignments", new Dictionary<string, object> { { "idSecurityGroup", idSecurityGroup }, { "assignments", assignments } });
		}

		/// <summary>
		/// Saves notification subscriptions.
		/// </summary>
		/// <param name="subscriptions">The subscriptions.</param>
		/// <returns>The answer of the server.</returns>
		public InfoMultipleDataEntity<SaveInfoItem> SaveSubscriptions(SubscriptionEntity[] subscriptions)
		{
			return this.Post<InfoMultipleDataEntity<SaveInfoItem>>("SaveSubscriptions", new Dictionary<string, object> { { "subscriptions", subscriptions } });
		}

		/// <summary>
		/// Saves a to-do item.
		/// </summary>
		/// <param name="todo">The todo.</param>
		/// <returns>The answer of the server.</returns>
		public SaveInfoEntity SaveTodo(TodoEntity todo)
		{
			return this.Post<SaveInfoEntity>("SaveTodo", new Dictionary<string, object> { { "todo", todo } });
		}

		/// <summary>
		/// Saves the two-factor settings of the logged user.
		/// </summary>
		/// <param name="twoFactorInfo">The twoFactorInfo.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveTwoFactorInfo(TwoFactorInfo twoFactorInfo)
		{
			return this.Post<BaseResultEntity>("SaveTwoFactorInfo", new Dictionary<string, object> { { "twoFactorInfo", twoFactorInfo } });
		}

		/// <summary>
		/// Saves the two-factor settings of a user.
		/// </summary>
		/// <param name="userId">The userId.</param>
		/// <param name="twoFactorInfo">The twoFactorInfo.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveTwoFactorInfo(string userId, TwoFactorInfo twoFactorInfo)
		{
			return this.Post<BaseResultEntity>("SaveTwoFactorInfo", new Dictionary<string, object> { { "userId", userId }, { "twoFactorInfo", twoFactorInfo } });
		}

		/// <summary>
		/// Saves a user, or the part of it given by <paramref name="action"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="action">The action.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveUser(UserEntity user, SaveUserElement action)
		{
			return this.Post<BaseResultEntity>("SaveUser", new Dictionary<string, object> { { "user", user }, { "action", action } });
		}

		/// <summary>
		/// Saves a roaming setting of the logged user.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity SaveUserRoaming(UserRoamingSettingModel model)
		{
			return this.Post<BaseResultEntity>("SaveUserRoaming", new Dictionary<string, object> { { "model", model } });
		}

		/// <summary>
		/// Deletes the item stored under a key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity DeleteByKey(string key)
		{
			return this.Post<BaseResultEntity>("DeleteByKey", new Dictionary<string, object> { { "key", key } });
		}

		/// <summary>
		/// Sends the second factor code to the logged user (e-mail or text message).
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity Synchronize()
		{
			return this.Post<BaseResultEntity>("Synchronize", null);
		}

		/// <summary>
		/// Sends the second factor code to a user.
		/// </summary>
		/// <param name="userName">The userName.</param>
		/// <param name="password">The password.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity Synchronize(string userName, string password)
		{
			return this.Post<BaseResultEntity>("Synchronize", new Dictionary<string, object> { { "userName", userName }, { "password", password } });
		}

		/// <summary>
		/// Sends the second factor code to a user of a data source.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="userName">The userName.</param>
		/// <param name="password">The password.</param>
		/// <returns>The answer of the server.</returns>
		public BaseResultEntity Synchronize(Guid id, string userName, string password)
		{
			return this.Post<BaseResultEntity>("Synchronize", new Dictionary<string, object> { { "id", id }, { "userName", userName }, { "password", password } });
		}

		/// <summary>
		/// Asks the server for its description.
		/// </summary>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<ServerInfoEntity> QueryInfo()
		{
			return this.Post<InfoDataEntity<ServerInfoEntity>>("QueryInfo", null);
		}

		/// <summary>
		/// Asks the server for its description, as seen by a user.
		/// </summary>
		/// <param name="userName">The userName.</param>
		/// <param name="password">The password.</param>
		/// <returns>The answer of the server.</returns>
		public InfoDataEntity<ServerInfoEntity> QueryInfo(string userName, string password)
		{
			return this.Post<InfoDataEntity<ServerInfoEntity>>("QueryInfo", new Dictionary<string, object> { { "userName", userName }, { "password", password } });
		}

		#endregion
		#endregion

		#region Transport

		/// <summary>
		/// Posts a call and reads its answer.
		/// </summary>
		/// <typeparam name="T">The type of the answer.</typeparam>
		/// <param name="call">The call.</param>
		/// <param name="arguments">The named arguments, or null.</param>
		/// <returns>The answer, or the default value when the user canceled the login.</returns>
		private T Post<T>(string call, IDictionary<string, object> arguments)
		{
			return this.Send<T>(call, arguments ?? new Dictionary<string, object>());
		}

		/// <summary>
		/// Posts a call whose arguments are given in order (a JSON array) and reads its answer.
		/// </summary>
		/// <typeparam name="T">The type of the answer.</typeparam>
		/// <param name="call">The call.</param>
		/// <param name="arguments">The arguments, in order.</param>
		/// <returns>The answer, or the default value when the user canceled the login.</returns>
		public T Invoke<T>(string call, object[] arguments)
		{
			return this.Send<T>(call, arguments ?? new object[0]);
		}

		/// <summary>
		/// Posts a call with the session of the client and reads its answer.
		/// </summary>
		private T Send<T>(string call, object content)
		{
			if (this.UserCanceled)
			{
				return default(T);
			}

			var request = (HttpWebRequest)WebRequest.Create(this.baseAddress + call);
			request.Method = "POST";
			request.ContentType = "application/json; charset=utf-8";
			request.Accept = "application/json";
			request.UseDefaultCredentials = this.UseWindowsAuthentication;
			if (!string.IsNullOrEmpty(this.sessionKey))
			{
				request.Headers[SessionHeader] = this.sessionKey;
			}

			if (!string.IsNullOrEmpty(this.BearerToken))
			{
				request.Headers[HttpRequestHeader.Authorization] = "Bearer " + this.BearerToken;
			}

			if (this.ProfilerEnabled)
			{
				request.Headers[ProfilerHeader] = "1";
			}

			byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(content, JsonSettings));
			request.ContentLength = body.Length;
			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(body, 0, body.Length);
			}

			using (var response = (HttpWebResponse)request.GetResponse())
			using (Stream stream = response.GetResponseStream())
			{
				if (stream == null)
				{
					return default(T);
				}

				using (var reader = new StreamReader(stream, Encoding.UTF8))
				{
					string text = reader.ReadToEnd();
					return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text, JsonSettings);
				}
			}
		}

		#endregion

		#region User summaries

		/// <summary>
		/// Reads the user summaries sent by the server.
		/// </summary>
		private sealed class UserSummaryConverter : JsonConverter
		{
			/// <inheritdoc />
			public override bool CanWrite
			{
				get
				{
					return false;
				}
			}

			/// <inheritdoc />
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(IUserSummary);
			}

			/// <inheritdoc />
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}

				var summary = new UserSummary();
				serializer.Populate(JObject.Load(reader).CreateReader(), summary);
				return summary;
			}

			/// <inheritdoc />
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException("User summaries are only read.");
			}
		}

		/// <summary>
		/// A user summary sent by the server.
		/// </summary>
		private sealed class UserSummary : IUserSummary
		{
			/// <inheritdoc />
			[JsonProperty]
			public Guid ID { get; private set; }

			/// <inheritdoc />
			[JsonProperty]
			public string Name { get; private set; }

			/// <inheritdoc />
			[JsonProperty]
			public string FullName { get; private set; }

			/// <inheritdoc />
			[JsonProperty]
			public string Email { get; private set; }

			/// <inheritdoc />
			[JsonProperty]
			public bool IsAdministrator { get; private set; }

			/// <inheritdoc />
			[JsonProperty]
			public bool IsEnabled { get; private set; }
		}

		#endregion
	}
}
