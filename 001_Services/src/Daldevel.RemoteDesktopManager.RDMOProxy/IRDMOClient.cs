namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using App;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// Client of the online service (RDMO): account, data sources, entries, logs, backups and installers.
	/// </summary>
	public interface IRDMOClient
	{
		/// <summary>Gets or sets the user name of the last login.</summary>
		string LastUserName { get; set; }

		/// <summary>Gets or sets a value indicating whether the user canceled the login (the client stays offline).</summary>
		bool UserCanceled { get; set; }

		/// <summary>Calls the service: add custom installer.</summary>
		BaseResultEntity AddCustomInstaller(RDMOCustomInstaller customInstaller, byte[] data);

		/// <summary>Calls the service: add log entry.</summary>
		BaseResultEntity AddLogEntry(LogEntryEntity logEntry);

		/// <summary>Calls the service: apply license.</summary>
		RDMOApplyLicenseResult ApplyLicense(string serial);

		/// <summary>Calls the service: change password.</summary>
		BaseResultEntity ChangePassword(string oldPassword, string newPassword);

		/// <summary>Calls the service: change security provider.</summary>
		BaseResultEntity ChangeSecurityProvider(ConnectionInfoEntity[] connectionInfos, DataSourceSettingsEntity dataSourceSettings);

		/// <summary>Calls the service: create account.</summary>
		RDMOCreateAccountResult CreateAccount(RDMOCreateAccountInfo accountInfo);

		/// <summary>Calls the service: delete attachment.</summary>
		BaseResultEntity DeleteAttachment(AttachmentItem attachment);

		/// <summary>Calls the service: delete backup.</summary>
		BaseResultEntity DeleteBackup(string dataSourceName);

		/// <summary>Calls the service: delete backup history.</summary>
		BaseResultEntity DeleteBackupHistory(string dataSourceName, int historyId);

		/// <summary>Calls the service: delete connection.</summary>
		bool DeleteConnection(Connection connection);

		/// <summary>Calls the service: delete custom installer.</summary>
		BaseResultEntity DeleteCustomInstaller(string customInstallerID);

		/// <summary>Calls the service: delete group info.</summary>
		BaseResultEntity DeleteGroupInfo(Guid securityGroupId);

		/// <summary>Calls the service: delete history.</summary>
		void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date);

		/// <summary>Calls the service: delete user info.</summary>
		BaseResultEntity DeleteUserInfo(Guid id);

		/// <summary>Calls the service: delete user license.</summary>
		BaseResultEntity DeleteUserLicense(string userLicenseID);

		/// <summary>Calls the service: get account info.</summary>
		AccountInfoEntity GetAccountInfo();

		/// <summary>Calls the service: get attachment document.</summary>
		byte[] GetAttachmentDocument(string connectionID, string attachmentID);

		/// <summary>Calls the service: get attachments.</summary>
		AttachmentItem[] GetAttachments(string connectionID);

		/// <summary>Calls the service: get backup data sources.</summary>
		string[] GetBackupDataSources();

		/// <summary>Calls the service: get backup history.</summary>
		RDMOBackupHistory[] GetBackupHistory(string dataSourceName);

		/// <summary>Calls the service: get connection cache idand version.</summary>
		CacheValues GetConnectionCacheIDAndVersion();

		/// <summary>Calls the service: get connection overrides hash.</summary>
		string GetConnectionOverridesHash();

		/// <summary>Calls the service: get connections ex.</summary>
		ConnectionInfosEntity GetConnectionsEx(byte[] version);

		/// <summary>Calls the service: get custom installers.</summary>
		RDMOCustomInstaller[] GetCustomInstallers();

		/// <summary>Calls the service: get custom installers pvm.</summary>
		RDMOCustomInstaller[] GetCustomInstallersPvm();

		/// <summary>Calls the service: get custom installer templates.</summary>
		RDMOCustomInstallerTemplate[] GetCustomInstallerTemplates();

		/// <summary>Calls the service: get custom installer templates pvm.</summary>
		RDMOCustomInstallerTemplate[] GetCustomInstallerTemplatesPvm();

		/// <summary>Calls the service: get data source detail info.</summary>
		RDMODataSourceDetailInfo GetDataSourceDetailInfo();

		/// <summary>Calls the service: get data source info.</summary>
		DataSourceInfoEntity GetDataSourceInfo();

		/// <summary>Calls the service: get data sources.</summary>
		RDMODataSourceInfo[] GetDataSources(string loggedUserName, string loggedPassword);

		/// <summary>Calls the service: get data source settings and connections ex.</summary>
		RDMODataSourceSettings GetDataSourceSettingsAndConnectionsEx(byte[] version);

		/// <summary>Calls the service: get drive connections file url.</summary>
		string GetDriveConnectionsFileUrl(string fileName);

		/// <summary>Calls the service: get drive data sources.</summary>
		RDMODriveDataSourceInfo[] GetDriveDataSources();

		/// <summary>Calls the service: get embedded attachment.</summary>
		string GetEmbeddedAttachment(string connectionID, string privateSubType);

		/// <summary>Calls the service: get group infos.</summary>
		GroupInfoEntity[] GetGroupInfos();

		/// <summary>Calls the service: get group infos by user info id.</summary>
		GroupInfoEntity[] GetGroupInfosByUserInfoId(Guid userInfoId);

		/// <summary>Calls the service: get group names.</summary>
		string[] GetGroupNames();

		/// <summary>Calls the service: get history.</summary>
		ConnectionHistoryEntity[] GetHistory(Guid connectionID);

		/// <summary>Calls the service: get history data.</summary>
		string GetHistoryData(Guid connectionID, Int32 historyID);

		/// <summary>Calls the service: get history deleted.</summary>
		ConnectionHistoryEntity[] GetHistoryDeleted();

		/// <summary>Calls the service: get log entries.</summary>
		LogEntriesEntity GetLogEntries(LogFilterEntity logFilter);

		/// <summary>Calls the service: get machine names.</summary>
		string[] GetMachineNames();

		/// <summary>Calls the service: get max session version.</summary>
		byte[] GetMaxSessionVersion();

		/// <summary>Calls the service: get opened connection info.</summary>
		DataTable GetOpenedConnectionInfo(Guid connectionID);

		/// <summary>Calls the service: get opened connections.</summary>
		DataTable GetOpenedConnections();

		/// <summary>Calls the service: get private attachments.</summary>
		AttachmentItem[] GetPrivateAttachments(string connectionID, PrivateAttachmentType privateSubType);

		/// <summary>Calls the service: get user.</summary>
		UserEntity GetUser(Guid userId);

		/// <summary>Calls the service: get user group infos.</summary>
		Guid[] GetUserGroupInfos(Guid userInfoId);

		/// <summary>Calls the service: get user licenses.</summary>
		RDMOUserLicense[] GetUserLicenses();

		/// <summary>Calls the service: get user names.</summary>
		string[] GetUserNames();

		/// <summary>Calls the service: get users.</summary>
		UserEntity[] GetUsers();

		/// <summary>Calls the service: is maximum user reached.</summary>
		bool IsMaximumUserReached();

		/// <summary>Calls the service: keep alive.</summary>
		void KeepAlive();

		/// <summary>Calls the service: login.</summary>
		RDMOLoginEntity Login(string userName, string password, string datasourceID);

		/// <summary>Calls the service: persist header.</summary>
		void PersistHeader(RDMOLoginEntity rdmoLoginInfo);

		/// <summary>Calls the service: prepare login.</summary>
		void PrepareLogin();

		/// <summary>Calls the service: reset web client.</summary>
		void ResetWebClient();

		/// <summary>Calls the service: restore backup history.</summary>
		byte[] RestoreBackupHistory(string dataSourceName, int id);

		/// <summary>Calls the service: save account.</summary>
		BaseResultEntity SaveAccount(SaveAccountInfoEntity accountInfo);

		/// <summary>Calls the service: save attachment.</summary>
		BaseResultEntity SaveAttachment(AttachmentItem attachment);

		/// <summary>Calls the service: save attachment document.</summary>
		BaseResultEntity SaveAttachmentDocument(string connectionID, string attachmentID, byte[] data);

		/// <summary>Calls the service: save backup history.</summary>
		RDMOSaveBackupResult SaveBackupHistory(RDMOSaveBackupInfo parameter, byte[] data);

		/// <summary>Calls the service: save backup history note.</summary>
		RDMOSaveBackupResult SaveBackupHistoryNote(string dataSourceName, int historyId, string note);

		/// <summary>Calls the service: save connection.</summary>
		BaseResultEntity SaveConnection(ConnectionInfoEntity connection);

		/// <summary>Calls the service: save connection override.</summary>
		BaseResultEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connectionOverride);

		/// <summary>Calls the service: save connections.</summary>
		BaseResultEntity SaveConnections(ConnectionInfoEntity[] connectionInfos);

		/// <summary>Calls the service: save data source settings.</summary>
		BaseResultEntity SaveDataSourceSettings(DataSourceSettingsEntity dataSourceSettings);

		/// <summary>Calls the service: save group info.</summary>
		BaseResultEntity SaveGroupInfo(string originalName, GroupInfoEntity groupInfo);

		/// <summary>Calls the service: save user.</summary>
		BaseResultEntity SaveUser(UserEntity user);

		/// <summary>Calls the service: save user license.</summary>
		BaseResultEntity SaveUserLicense(RDMOUserLicense userLicense);

		/// <summary>Calls the service: save user settings.</summary>
		BaseResultEntity SaveUserSettings(string xml);

		/// <summary>Calls the service: send error message.</summary>
		void SendErrorMessage(string companyName, string email, string message, string errorMessage, string productInfo);

		/// <summary>Calls the service: send support message.</summary>
		void SendSupportMessage(string companyName, string email, string subject, string message, string messageDetail, string productInfo, List<RDMOEmailAttachment> attachments = null);

		/// <summary>Calls the service: star backup history.</summary>
		RDMOSaveBackupResult StarBackupHistory(string dataSourceName, int historyId, bool star);

		/// <summary>Calls the service: truncate history.</summary>
		void TruncateHistory(DateTime date);

		/// <summary>Calls the service: update log entry3.</summary>
		BaseResultEntity UpdateLogEntry3(LogEntryEntity logEntry);

		/// <summary>Calls the service: update log entry4.</summary>
		BaseResultEntity UpdateLogEntry4(Guid logEntryId, DateTime endDateTime, string closePrompt);
	}
}
