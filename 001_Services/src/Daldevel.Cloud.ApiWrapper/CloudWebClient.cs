using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Newtonsoft.Json;

namespace Daldevel.Cloud.ApiWrapper
{
	/// <summary>
	/// Client of the online service's web API: each call is an HTTP POST of its named arguments as a JSON object to
	/// "{base address}{action}", answered by the JSON of its result. The session cookie the login sets is kept for
	/// the following calls.
	/// </summary>
	public class CloudWebClient
	{
		private readonly string baseAddress;
		private readonly CookieContainer cookies = new CookieContainer();
		private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			DateTimeZoneHandling = DateTimeZoneHandling.Utc
		};

		/// <summary>
		/// Creates a client of the API at <paramref name="baseAddress"/> (such as "https://server/api/").
		/// </summary>
		public CloudWebClient(string baseAddress)
		{
			if (string.IsNullOrEmpty(baseAddress))
			{
				throw new ArgumentNullException("baseAddress");
			}
			this.baseAddress = baseAddress.EndsWith("/", StringComparison.Ordinal) ? baseAddress : baseAddress + "/";
			this.Timeout = 100000;
		}

		/// <summary>
		/// True once the user cancelled a login prompt; the calls then stop being made.
		/// </summary>
		public bool UserCanceled { get; set; }

		/// <summary>
		/// Time a call may take, in milliseconds.
		/// </summary>
		private int Timeout { get; set; }

		private T Post<T>(string action, Dictionary<string, object> arguments) where T : class
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.baseAddress + action);
			request.Method = "POST";
			request.ContentType = "application/json; charset=utf-8";
			request.Accept = "application/json";
			request.CookieContainer = this.cookies;
			request.Timeout = this.Timeout;
			byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(arguments ?? new Dictionary<string, object>(), JsonSettings));
			request.ContentLength = body.Length;
			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(body, 0, body.Length);
			}
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				string text = reader.ReadToEnd();
				if (typeof(T) == typeof(object) || string.IsNullOrWhiteSpace(text))
				{
					return null;
				}
				return JsonConvert.DeserializeObject<T>(text, JsonSettings);
			}
		}

		/// <summary>Calls the server action "AddCustomInstaller".</summary>
		public BaseResultEntity AddCustomInstaller(RDMOCustomInstaller customInstaller, byte[] data)
		{
			return this.Post<BaseResultEntity>("AddCustomInstaller", new Dictionary<string, object> { { "customInstaller", customInstaller }, { "data", data } });
		}

		/// <summary>Calls the server action "AddLogEntry".</summary>
		public BaseResultEntity AddLogEntry(LogEntryEntity logEntry)
		{
			return this.Post<BaseResultEntity>("AddLogEntry", new Dictionary<string, object> { { "logEntry", logEntry } });
		}

		/// <summary>Calls the server action "ApplyLicense".</summary>
		public InfoDataEntity<RDMOApplyLicenseResult> ApplyLicense(string serial)
		{
			return this.Post<InfoDataEntity<RDMOApplyLicenseResult>>("ApplyLicense", new Dictionary<string, object> { { "serial", serial } });
		}

		/// <summary>Calls the server action "ChangePassword".</summary>
		public BaseResultEntity ChangePassword(string oldPassword, string newPassword)
		{
			return this.Post<BaseResultEntity>("ChangePassword", new Dictionary<string, object> { { "oldPassword", oldPassword }, { "newPassword", newPassword } });
		}

		/// <summary>Calls the server action "ChangeSecurityProvider".</summary>
		public BaseResultEntity ChangeSecurityProvider(ConnectionInfoEntity[] connectionInfos, DataSourceSettingsEntity dataSourceSettings)
		{
			return this.Post<BaseResultEntity>("ChangeSecurityProvider", new Dictionary<string, object> { { "connectionInfos", connectionInfos }, { "dataSourceSettings", dataSourceSettings } });
		}

		/// <summary>Calls the server action "CreateAccount".</summary>
		public InfoDataEntity<RDMOCreateAccountResult> CreateAccount(RDMOCreateAccountInfo accountInfo)
		{
			return this.Post<InfoDataEntity<RDMOCreateAccountResult>>("CreateAccount", new Dictionary<string, object> { { "accountInfo", accountInfo } });
		}

		/// <summary>Calls the server action "DeleteAttachment".</summary>
		public BaseResultEntity DeleteAttachment(AttachmentItem attachment)
		{
			return this.Post<BaseResultEntity>("DeleteAttachment", new Dictionary<string, object> { { "attachment", attachment } });
		}

		/// <summary>Calls the server action "DeleteBackup".</summary>
		public BaseResultEntity DeleteBackup(string dataSourceName)
		{
			return this.Post<BaseResultEntity>("DeleteBackup", new Dictionary<string, object> { { "dataSourceName", dataSourceName } });
		}

		/// <summary>Calls the server action "DeleteBackupHistory".</summary>
		public BaseResultEntity DeleteBackupHistory(string dataSourceName, int historyId)
		{
			return this.Post<BaseResultEntity>("DeleteBackupHistory", new Dictionary<string, object> { { "dataSourceName", dataSourceName }, { "historyId", historyId } });
		}

		/// <summary>Calls the server action "DeleteConnection".</summary>
		public BaseResultEntity DeleteConnection(string connectionId)
		{
			return this.Post<BaseResultEntity>("DeleteConnection", new Dictionary<string, object> { { "connectionId", connectionId } });
		}

		/// <summary>Calls the server action "DeleteCustomInstaller".</summary>
		public BaseResultEntity DeleteCustomInstaller(string customInstallerID)
		{
			return this.Post<BaseResultEntity>("DeleteCustomInstaller", new Dictionary<string, object> { { "customInstallerID", customInstallerID } });
		}

		/// <summary>Calls the server action "DeleteGroupInfo".</summary>
		public BaseResultEntity DeleteGroupInfo(Guid securityGroupId)
		{
			return this.Post<BaseResultEntity>("DeleteGroupInfo", new Dictionary<string, object> { { "securityGroupId", securityGroupId } });
		}

		/// <summary>Calls the server action "DeleteHistory".</summary>
		public BaseResultEntity DeleteHistory(Guid? connectionID, int? historyID, DateTime? date)
		{
			return this.Post<BaseResultEntity>("DeleteHistory", new Dictionary<string, object> { { "connectionID", connectionID }, { "historyID", historyID }, { "date", date } });
		}

		/// <summary>Calls the server action "DeleteUserInfo".</summary>
		public BaseResultEntity DeleteUserInfo(Guid id)
		{
			return this.Post<BaseResultEntity>("DeleteUserInfo", new Dictionary<string, object> { { "id", id } });
		}

		/// <summary>Calls the server action "DeleteUserLicense".</summary>
		public BaseResultEntity DeleteUserLicense(string userLicenseID)
		{
			return this.Post<BaseResultEntity>("DeleteUserLicense", new Dictionary<string, object> { { "userLicenseID", userLicenseID } });
		}

		/// <summary>Calls the server action "GetAccountInfo".</summary>
		public InfoDataEntity<AccountInfoEntity> GetAccountInfo()
		{
			return this.Post<InfoDataEntity<AccountInfoEntity>>("GetAccountInfo", null);
		}

		/// <summary>Calls the server action "GetAttachmentDocument".</summary>
		public InfoDataEntity<byte[]> GetAttachmentDocument(string connectionID, string attachmentID)
		{
			return this.Post<InfoDataEntity<byte[]>>("GetAttachmentDocument", new Dictionary<string, object> { { "connectionID", connectionID }, { "attachmentID", attachmentID } });
		}

		/// <summary>Calls the server action "GetAttachments".</summary>
		public InfoDataEntity<AttachmentItem[]> GetAttachments(string connectionID)
		{
			return this.Post<InfoDataEntity<AttachmentItem[]>>("GetAttachments", new Dictionary<string, object> { { "connectionID", connectionID } });
		}

		/// <summary>Calls the server action "GetBackupDataSources".</summary>
		public InfoDataEntity<string[]> GetBackupDataSources()
		{
			return this.Post<InfoDataEntity<string[]>>("GetBackupDataSources", null);
		}

		/// <summary>Calls the server action "GetBackupHistory".</summary>
		public InfoDataEntity<RDMOBackupHistory[]> GetBackupHistory(string dataSourceName)
		{
			return this.Post<InfoDataEntity<RDMOBackupHistory[]>>("GetBackupHistory", new Dictionary<string, object> { { "dataSourceName", dataSourceName } });
		}

		/// <summary>Calls the server action "GetConnectionCacheIDAndVersion".</summary>
		public InfoDataEntity<CacheValues> GetConnectionCacheIDAndVersion(string dataSourceId)
		{
			return this.Post<InfoDataEntity<CacheValues>>("GetConnectionCacheIDAndVersion", new Dictionary<string, object> { { "dataSourceId", dataSourceId } });
		}

		/// <summary>Calls the server action "GetConnectionOverridesHash".</summary>
		public InfoDataEntity<string> GetConnectionOverridesHash()
		{
			return this.Post<InfoDataEntity<string>>("GetConnectionOverridesHash", null);
		}

		/// <summary>Calls the server action "GetConnectionsEx".</summary>
		public InfoDataEntity<ConnectionInfosEntity> GetConnectionsEx(byte[] version)
		{
			return this.Post<InfoDataEntity<ConnectionInfosEntity>>("GetConnectionsEx", new Dictionary<string, object> { { "version", version } });
		}

		/// <summary>Calls the server action "GetCustomInstallerExeFileUrl".</summary>
		public InfoDataEntity<string> GetCustomInstallerExeFileUrl(string customInstallerID)
		{
			return this.Post<InfoDataEntity<string>>("GetCustomInstallerExeFileUrl", new Dictionary<string, object> { { "customInstallerID", customInstallerID } });
		}

		/// <summary>Calls the server action "GetCustomInstallerMsiFileUrl".</summary>
		public InfoDataEntity<string> GetCustomInstallerMsiFileUrl(string customInstallerID)
		{
			return this.Post<InfoDataEntity<string>>("GetCustomInstallerMsiFileUrl", new Dictionary<string, object> { { "customInstallerID", customInstallerID } });
		}

		/// <summary>Calls the server action "GetCustomInstallerTemplates".</summary>
		public InfoDataEntity<RDMOCustomInstallerTemplate[]> GetCustomInstallerTemplates()
		{
			return this.Post<InfoDataEntity<RDMOCustomInstallerTemplate[]>>("GetCustomInstallerTemplates", null);
		}

		/// <summary>Calls the server action "GetCustomInstallerTemplatesPvm".</summary>
		public InfoDataEntity<RDMOCustomInstallerTemplate[]> GetCustomInstallerTemplatesPvm()
		{
			return this.Post<InfoDataEntity<RDMOCustomInstallerTemplate[]>>("GetCustomInstallerTemplatesPvm", null);
		}

		/// <summary>Calls the server action "GetCustomInstallers".</summary>
		public InfoDataEntity<RDMOCustomInstaller[]> GetCustomInstallers()
		{
			return this.Post<InfoDataEntity<RDMOCustomInstaller[]>>("GetCustomInstallers", null);
		}

		/// <summary>Calls the server action "GetCustomInstallersPvm".</summary>
		public InfoDataEntity<RDMOCustomInstaller[]> GetCustomInstallersPvm()
		{
			return this.Post<InfoDataEntity<RDMOCustomInstaller[]>>("GetCustomInstallersPvm", null);
		}

		/// <summary>Calls the server action "GetDataSourceDetailInfo".</summary>
		public InfoDataEntity<RDMODataSourceDetailInfo> GetDataSourceDetailInfo()
		{
			return this.Post<InfoDataEntity<RDMODataSourceDetailInfo>>("GetDataSourceDetailInfo", null);
		}

		/// <summary>Calls the server action "GetDataSourceInfo".</summary>
		public InfoDataEntity<DataSourceInfoEntity> GetDataSourceInfo()
		{
			return this.Post<InfoDataEntity<DataSourceInfoEntity>>("GetDataSourceInfo", null);
		}

		/// <summary>Calls the server action "GetDataSourceSettingsAndConnectionsEx".</summary>
		public InfoDataEntity<RDMODataSourceSettings> GetDataSourceSettingsAndConnectionsEx(byte[] version)
		{
			return this.Post<InfoDataEntity<RDMODataSourceSettings>>("GetDataSourceSettingsAndConnectionsEx", new Dictionary<string, object> { { "version", version } });
		}

		/// <summary>Calls the server action "GetDataSources".</summary>
		public InfoDataEntity<RDMODataSourceInfo[]> GetDataSources(string loggedUserName, string loggedPassword)
		{
			return this.Post<InfoDataEntity<RDMODataSourceInfo[]>>("GetDataSources", new Dictionary<string, object> { { "loggedUserName", loggedUserName }, { "loggedPassword", loggedPassword } });
		}

		/// <summary>Calls the server action "GetDriveConnectionsFileUrl".</summary>
		public InfoDataEntity<string> GetDriveConnectionsFileUrl(string fileName)
		{
			return this.Post<InfoDataEntity<string>>("GetDriveConnectionsFileUrl", new Dictionary<string, object> { { "fileName", fileName } });
		}

		/// <summary>Calls the server action "GetDriveDataSources".</summary>
		public InfoDataEntity<RDMODriveDataSourceInfo[]> GetDriveDataSources()
		{
			return this.Post<InfoDataEntity<RDMODriveDataSourceInfo[]>>("GetDriveDataSources", null);
		}

		/// <summary>Calls the server action "GetEmbeddedAttachment".</summary>
		public InfoDataEntity<string> GetEmbeddedAttachment(string connectionID, string privateSubType)
		{
			return this.Post<InfoDataEntity<string>>("GetEmbeddedAttachment", new Dictionary<string, object> { { "connectionID", connectionID }, { "privateSubType", privateSubType } });
		}

		/// <summary>Calls the server action "GetGroupInfos".</summary>
		public InfoDataEntity<GroupInfoEntity[]> GetGroupInfos()
		{
			return this.Post<InfoDataEntity<GroupInfoEntity[]>>("GetGroupInfos", null);
		}

		/// <summary>Calls the server action "GetGroupInfosByUserInfoId".</summary>
		public InfoDataEntity<GroupInfoEntity[]> GetGroupInfosByUserInfoId(Guid userInfoId)
		{
			return this.Post<InfoDataEntity<GroupInfoEntity[]>>("GetGroupInfosByUserInfoId", new Dictionary<string, object> { { "userInfoId", userInfoId } });
		}

		/// <summary>Calls the server action "GetGroupNames".</summary>
		public InfoDataEntity<string[]> GetGroupNames()
		{
			return this.Post<InfoDataEntity<string[]>>("GetGroupNames", null);
		}

		/// <summary>Calls the server action "GetHistory".</summary>
		public InfoDataEntity<ConnectionHistoryEntity[]> GetHistory(Guid connectionID)
		{
			return this.Post<InfoDataEntity<ConnectionHistoryEntity[]>>("GetHistory", new Dictionary<string, object> { { "connectionID", connectionID } });
		}

		/// <summary>Calls the server action "GetHistoryData".</summary>
		public InfoDataEntity<string> GetHistoryData(Guid connectionID, Int32 historyID)
		{
			return this.Post<InfoDataEntity<string>>("GetHistoryData", new Dictionary<string, object> { { "connectionID", connectionID }, { "historyID", historyID } });
		}

		/// <summary>Calls the server action "GetHistoryDeleted".</summary>
		public InfoDataEntity<ConnectionHistoryEntity[]> GetHistoryDeleted()
		{
			return this.Post<InfoDataEntity<ConnectionHistoryEntity[]>>("GetHistoryDeleted", null);
		}

		/// <summary>Calls the server action "GetLogEntries".</summary>
		public InfoDataEntity<LogEntriesEntity> GetLogEntries(LogFilterEntity logFilter)
		{
			return this.Post<InfoDataEntity<LogEntriesEntity>>("GetLogEntries", new Dictionary<string, object> { { "logFilter", logFilter } });
		}

		/// <summary>Calls the server action "GetMachineNames".</summary>
		public InfoDataEntity<string[]> GetMachineNames()
		{
			return this.Post<InfoDataEntity<string[]>>("GetMachineNames", null);
		}

		/// <summary>Calls the server action "GetMaxSessionVersion".</summary>
		public InfoDataEntity<byte[]> GetMaxSessionVersion(string dataSourceId)
		{
			return this.Post<InfoDataEntity<byte[]>>("GetMaxSessionVersion", new Dictionary<string, object> { { "dataSourceId", dataSourceId } });
		}

		/// <summary>Calls the server action "GetOpenedConnectionInfo".</summary>
		public InfoDataEntity<ConnectionLogEntity[]> GetOpenedConnectionInfo(Guid connectionID)
		{
			return this.Post<InfoDataEntity<ConnectionLogEntity[]>>("GetOpenedConnectionInfo", new Dictionary<string, object> { { "connectionID", connectionID } });
		}

		/// <summary>Calls the server action "GetOpenedConnections".</summary>
		public InfoDataEntity<ConnectionLogEntity[]> GetOpenedConnections()
		{
			return this.Post<InfoDataEntity<ConnectionLogEntity[]>>("GetOpenedConnections", null);
		}

		/// <summary>Calls the server action "GetPrivateAttachments".</summary>
		public InfoDataEntity<AttachmentItem[]> GetPrivateAttachments(string connectionID, PrivateAttachmentType privateSubType)
		{
			return this.Post<InfoDataEntity<AttachmentItem[]>>("GetPrivateAttachments", new Dictionary<string, object> { { "connectionID", connectionID }, { "privateSubType", privateSubType } });
		}

		/// <summary>Calls the server action "GetUser".</summary>
		public InfoDataEntity<UserEntity> GetUser(Guid userId)
		{
			return this.Post<InfoDataEntity<UserEntity>>("GetUser", new Dictionary<string, object> { { "userId", userId } });
		}

		/// <summary>Calls the server action "GetUserGroupInfos".</summary>
		public InfoDataEntity<Guid[]> GetUserGroupInfos(Guid userInfoId)
		{
			return this.Post<InfoDataEntity<Guid[]>>("GetUserGroupInfos", new Dictionary<string, object> { { "userInfoId", userInfoId } });
		}

		/// <summary>Calls the server action "GetUserLicenses".</summary>
		public InfoDataEntity<RDMOUserLicense[]> GetUserLicenses()
		{
			return this.Post<InfoDataEntity<RDMOUserLicense[]>>("GetUserLicenses", null);
		}

		/// <summary>Calls the server action "GetUserNames".</summary>
		public InfoDataEntity<string[]> GetUserNames()
		{
			return this.Post<InfoDataEntity<string[]>>("GetUserNames", null);
		}

		/// <summary>Calls the server action "GetUsers".</summary>
		public InfoDataEntity<UserEntity[]> GetUsers()
		{
			return this.Post<InfoDataEntity<UserEntity[]>>("GetUsers", null);
		}

		/// <summary>Calls the server action "IsMaximumUserReached".</summary>
		public InfoDataEntity<bool> IsMaximumUserReached()
		{
			return this.Post<InfoDataEntity<bool>>("IsMaximumUserReached", null);
		}

		/// <summary>Calls the server action "KeepAlive".</summary>
		public void KeepAlive()
		{
			this.Post<object>("KeepAlive", null);
		}

		/// <summary>Calls the server action "Login".</summary>
		public InfoDataEntity<RDMOLoginEntity> Login(string userName, RDMOLoginParameters parameters)
		{
			return this.Post<InfoDataEntity<RDMOLoginEntity>>("Login", new Dictionary<string, object> { { "userName", userName }, { "parameters", parameters } });
		}

		/// <summary>Calls the server action "RestoreBackupHistory".</summary>
		public InfoDataEntity<byte[]> RestoreBackupHistory(string dataSourceName, int id)
		{
			return this.Post<InfoDataEntity<byte[]>>("RestoreBackupHistory", new Dictionary<string, object> { { "dataSourceName", dataSourceName }, { "id", id } });
		}

		/// <summary>Calls the server action "SaveAccount".</summary>
		public BaseResultEntity SaveAccount(SaveAccountInfoEntity accountInfo)
		{
			return this.Post<BaseResultEntity>("SaveAccount", new Dictionary<string, object> { { "accountInfo", accountInfo } });
		}

		/// <summary>Calls the server action "SaveAttachment".</summary>
		public BaseResultEntity SaveAttachment(AttachmentItem attachment)
		{
			return this.Post<BaseResultEntity>("SaveAttachment", new Dictionary<string, object> { { "attachment", attachment } });
		}

		/// <summary>Calls the server action "SaveAttachmentDocument".</summary>
		public BaseResultEntity SaveAttachmentDocument(string connectionID, string attachmentID, byte[] data)
		{
			return this.Post<BaseResultEntity>("SaveAttachmentDocument", new Dictionary<string, object> { { "connectionID", connectionID }, { "attachmentID", attachmentID }, { "data", data } });
		}

		/// <summary>Calls the server action "SaveBackupHistory".</summary>
		public InfoDataEntity<RDMOSaveBackupResult> SaveBackupHistory(RDMOSaveBackupInfo parameter, byte[] data)
		{
			return this.Post<InfoDataEntity<RDMOSaveBackupResult>>("SaveBackupHistory", new Dictionary<string, object> { { "parameter", parameter }, { "data", data } });
		}

		/// <summary>Calls the server action "SaveBackupHistoryNote".</summary>
		public InfoDataEntity<RDMOSaveBackupResult> SaveBackupHistoryNote(string dataSourceName, int historyId, string note)
		{
			return this.Post<InfoDataEntity<RDMOSaveBackupResult>>("SaveBackupHistoryNote", new Dictionary<string, object> { { "dataSourceName", dataSourceName }, { "historyId", historyId }, { "note", note } });
		}

		/// <summary>Calls the server action "SaveConnection".</summary>
		public BaseResultEntity SaveConnection(ConnectionInfoEntity connection)
		{
			return this.Post<BaseResultEntity>("SaveConnection", new Dictionary<string, object> { { "connection", connection } });
		}

		/// <summary>Calls the server action "SaveConnectionOverride".</summary>
		public BaseResultEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connectionOverride)
		{
			return this.Post<BaseResultEntity>("SaveConnectionOverride", new Dictionary<string, object> { { "connectionOverride", connectionOverride } });
		}

		/// <summary>Calls the server action "SaveConnections".</summary>
		public BaseResultEntity SaveConnections(ConnectionInfoEntity[] connectionInfos)
		{
			return this.Post<BaseResultEntity>("SaveConnections", new Dictionary<string, object> { { "connectionInfos", connectionInfos } });
		}

		/// <summary>Calls the server action "SaveDataSourceSettings".</summary>
		public BaseResultEntity SaveDataSourceSettings(DataSourceSettingsEntity dataSourceSettings)
		{
			return this.Post<BaseResultEntity>("SaveDataSourceSettings", new Dictionary<string, object> { { "dataSourceSettings", dataSourceSettings } });
		}

		/// <summary>Calls the server action "SaveGroupInfo".</summary>
		public BaseResultEntity SaveGroupInfo(string originalName, GroupInfoEntity groupInfo)
		{
			return this.Post<BaseResultEntity>("SaveGroupInfo", new Dictionary<string, object> { { "originalName", originalName }, { "groupInfo", groupInfo } });
		}

		/// <summary>Calls the server action "SaveUser".</summary>
		public BaseResultEntity SaveUser(UserEntity user)
		{
			return this.Post<BaseResultEntity>("SaveUser", new Dictionary<string, object> { { "user", user } });
		}

		/// <summary>Calls the server action "SaveUserLicense".</summary>
		public BaseResultEntity SaveUserLicense(RDMOUserLicense userLicense)
		{
			return this.Post<BaseResultEntity>("SaveUserLicense", new Dictionary<string, object> { { "userLicense", userLicense } });
		}

		/// <summary>Calls the server action "SaveUserSettings".</summary>
		public BaseResultEntity SaveUserSettings(string xml)
		{
			return this.Post<BaseResultEntity>("SaveUserSettings", new Dictionary<string, object> { { "xml", xml } });
		}

		/// <summary>Calls the server action "SendErrorMessage".</summary>
		public void SendErrorMessage(string companyName, string email, string message, string errorMessage, string productInfo)
		{
			this.Post<object>("SendErrorMessage", new Dictionary<string, object> { { "companyName", companyName }, { "email", email }, { "message", message }, { "errorMessage", errorMessage }, { "productInfo", productInfo } });
		}

		/// <summary>Calls the server action "SendSupportMessageWithAttachement".</summary>
		public void SendSupportMessageWithAttachement(string key, string companyName, string email, string subject, string message, string messageDetail, string productInfo, RDMOEmailAttachment[] attachments)
		{
			this.Post<object>("SendSupportMessageWithAttachement", new Dictionary<string, object> { { "key", key }, { "companyName", companyName }, { "email", email }, { "subject", subject }, { "message", message }, { "messageDetail", messageDetail }, { "productInfo", productInfo }, { "attachments", attachments } });
		}

		/// <summary>Calls the server action "StarBackupHistory".</summary>
		public InfoDataEntity<RDMOSaveBackupResult> StarBackupHistory(string dataSourceName, int historyId, bool star)
		{
			return this.Post<InfoDataEntity<RDMOSaveBackupResult>>("StarBackupHistory", new Dictionary<string, object> { { "dataSourceName", dataSourceName }, { "historyId", historyId }, { "star", star } });
		}

		/// <summary>Calls the server action "TruncateHistory".</summary>
		public BaseResultEntity TruncateHistory(DateTime date)
		{
			return this.Post<BaseResultEntity>("TruncateHistory", new Dictionary<string, object> { { "date", date } });
		}

		/// <summary>Calls the server action "UpdateLogEntry3".</summary>
		public BaseResultEntity UpdateLogEntry3(LogEntryEntity logEntry)
		{
			return this.Post<BaseResultEntity>("UpdateLogEntry3", new Dictionary<string, object> { { "logEntry", logEntry } });
		}

		/// <summary>Calls the server action "UpdateLogEntry4".</summary>
		public BaseResultEntity UpdateLogEntry4(Guid logEntryId, DateTime endDateTime, string closePrompt)
		{
			return this.Post<BaseResultEntity>("UpdateLogEntry4", new Dictionary<string, object> { { "logEntryId", logEntryId }, { "endDateTime", endDateTime }, { "closePrompt", closePrompt } });
		}
	}
}
