using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Server.ApiWrapper;

namespace App
{
	/// <summary>
	/// Base of the clients of the data source server: the calls the data source, its log, security,
	/// handbook and state stores make on the server. A call is sent, in the session of the client's web
	/// client, as a JSON POST of its arguments to
	/// <c>{server}/api/{call}</c> and the JSON answer read back. The calls the client class implements
	/// itself (with its own retries) are handed to it.
	/// </summary>
	public abstract class DataSourceBase2
	{
		private readonly List<ServerCacheElement> cachedElements = new List<ServerCacheElement>();

		#region Transport

		/// <summary>
		/// Sends the call <paramref name="method"/> with its arguments to the server, in the session of the
		/// client, and reads the answer (the default value when the client is offline).
		/// </summary>
		protected internal T Invoke<T>(string method, object[] args)
		{
			var webClient = this.Implementation.SessionWebClient;
			if (webClient == null)
			{
				return default(T);
			}

			return webClient.Invoke<T>(method, args);
		}

		/// <summary>
		/// Asks the server about the session as it stands (without logging on first).
		/// </summary>
		protected internal T Probe<T>(string method)
		{
			var webClient = this.Implementation.CurrentWebClient;
			return webClient == null ? default(T) : webClient.Invoke<T>(method, new object[0]);
		}

		private BaseResultEntity CallResult(string method, object[] args)
		{
			var result = Invoke<BaseResultEntity>(method, args);
			if (result == null)
			{
				result = new BaseResultEntity();
				result.Result = SaveResult.ConnectionLost;
			}
			return result;
		}

		private T CallData<T>(string method, object[] args)
		{
			var result = Invoke<InfoDataEntity<T>>(method, args);
			return result == null ? default(T) : result.Data;
		}

		private T[] CallArray<T>(string method, object[] args)
		{
			var result = Invoke<InfoMultipleDataEntity<T>>(method, args);
			return result == null || result.Data == null ? new T[0] : result.Data;
		}

		/// <summary>
		/// The client class, which implements the calls it runs with its own retries.
		/// </summary>
		private RdmsServerClient Implementation
		{
			get { return (RdmsServerClient)this; }
		}

		/// <summary>
		/// Asks the server whether the session is alive.
		/// </summary>
		protected InfoDataEntity<bool> CheckConnectionAlive()
		{
			return Probe<InfoDataEntity<bool>>("IsConnectionAlive");
		}

		/// <summary>
		/// Asks the server the kinds of users it accepts.
		/// </summary>
		protected InfoMultipleDataEntity<ServerUserType> FetchServerUsers()
		{
			return Invoke<InfoMultipleDataEntity<ServerUserType>>("GetServerUsers", new object[0]);
		}

		/// <summary>
		/// Login information made from the login answer of the server.
		/// </summary>
		protected RDMSLoginInfo CreateLoginInfo(LoginEntity login)
		{
			return RdmsServerClient.ToRDMSLoginInfo(login) ?? new RDMSLoginInfo();
		}

		#endregion

		#region State

		/// <summary>
		/// The client works offline (the server can't be reached).
		/// </summary>
		public bool IsOffline
		{
			get { return this.Implementation.IsOffline; }
			set { this.Implementation.IsOffline = value; }
		}

		/// <summary>
		/// Keeps an element sent by the server for the session.
		/// </summary>
		public void CacheServerElement(ServerCacheElement element)
		{
			if (element != null)
			{
				lock (cachedElements)
				{
					cachedElements.Add(element);
				}
			}
		}

		/// <summary>
		/// Forgets the elements kept for the session.
		/// </summary>
		public void ClearClientCache()
		{
			lock (cachedElements)
			{
				cachedElements.Clear();
			}
		}

		/// <summary>
		/// Users of the data source, for lists.
		/// </summary>
		public IEnumerable<IUserSummary> GetUserListItems()
		{
			return CallArray<UserSummary>("GetUserListItems", new object[0]).Cast<IUserSummary>().ToArray();
		}

		private sealed class UserSummary : IUserSummary
		{
			public Guid ID { get; set; }
			public string Name { get; set; }
			public string FullName { get; set; }
			public string Email { get; set; }
			public bool IsAdministrator { get; set; }
			public bool IsEnabled { get; set; }
		}

		#endregion

		#region Calls implemented by the client

		/// <summary>
		/// Server call <c>ApplyTwoFactor</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity ApplyTwoFactor(TwoFactorInfo twoFactorInfo)
		{
			return this.Implementation.ApplyTwoFactor(twoFactorInfo);
		}

		/// <summary>
		/// Server call <c>ApplyTwoFactor</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity ApplyTwoFactor(string userId, TwoFactorInfo twoFactorInfo)
		{
			return this.Implementation.ApplyTwoFactor(userId, twoFactorInfo);
		}

		/// <summary>
		/// Server call <c>CloseSession</c>, run by the client implementation.
		/// </summary>
		public void CloseSession()
		{
			this.Implementation.CloseSession();
		}

		/// <summary>
		/// Server call <c>DeleteAttachment</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity DeleteAttachment(AttachmentItem attachmentItem)
		{
			return this.Implementation.DeleteAttachment(attachmentItem);
		}

		/// <summary>
		/// Server call <c>ExecuteCommand</c>, run by the client implementation.
		/// </summary>
		public RemoteCommandResult ExecuteCommand(string machineName, RemoteCommandInput input)
		{
			return this.Implementation.ExecuteCommand(machineName, input);
		}

		/// <summary>
		/// Server call <c>ExecuteCommandBatch</c>, run by the client implementation.
		/// </summary>
		public RemoteCommandBatchResult ExecuteCommandBatch(RemoteCommandBatchInput input)
		{
			return this.Implementation.ExecuteCommandBatch(input);
		}

		/// <summary>
		/// Server call <c>GetAllUsers</c>, run by the client implementation.
		/// </summary>
		public UserEntity[] GetAllUsers()
		{
			return this.Implementation.GetAllUsers();
		}

		/// <summary>
		/// Server call <c>GetAttachmentData</c>, run by the client implementation.
		/// </summary>
		public byte[] GetAttachmentData(Guid id)
		{
			return this.Implementation.GetAttachmentData(id);
		}

		/// <summary>
		/// Server call <c>GetAttachments</c>, run by the client implementation.
		/// </summary>
		public AttachmentItem[] GetAttachments(string connectionId)
		{
			return this.Implementation.GetAttachments(connectionId);
		}

		/// <summary>
		/// Server call <c>GetBackupJob</c>, run by the client implementation.
		/// </summary>
		public BackupJobEntity GetBackupJob()
		{
			return this.Implementation.GetBackupJob();
		}

		/// <summary>
		/// Server call <c>GetBackupLogs</c>, run by the client implementation.
		/// </summary>
		public BackupLogEntity[] GetBackupLogs(string order)
		{
			return this.Implementation.GetBackupLogs(order);
		}

		/// <summary>
		/// Server call <c>GetCacheValues</c>, run by the client implementation.
		/// </summary>
		public CacheValues GetCacheValues(Guid cacheConnectionId)
		{
			return this.Implementation.GetCacheValues(cacheConnectionId);
		}

		/// <summary>
		/// Server call <c>GetConfiguredLimit</c>, run by the client implementation.
		/// </summary>
		public int GetConfiguredLimit()
		{
			return this.Implementation.GetConfiguredLimit();
		}

		/// <summary>
		/// Server call <c>GetConnectionStateDetail</c>, run by the client implementation.
		/// </summary>
		public ConnectionStateInformationDetail GetConnectionStateDetail(Guid connectionId)
		{
			return this.Implementation.GetConnectionStateDetail(connectionId);
		}

		/// <summary>
		/// Server call <c>GetConnectionStates</c>, run by the client implementation.
		/// </summary>
		public ConnectionStateInformation[] GetConnectionStates()
		{
			return this.Implementation.GetConnectionStates();
		}

		/// <summary>
		/// Server call <c>GetDataItem</c>, run by the client implementation.
		/// </summary>
		public DataItem GetDataItem(Guid repositoryId)
		{
			return this.Implementation.GetDataItem(repositoryId);
		}

		/// <summary>
		/// Server call <c>GetDataSourceInfo</c>, run by the client implementation.
		/// </summary>
		public DataSourceInfoEntity GetDataSourceInfo()
		{
			return this.Implementation.GetDataSourceInfo();
		}

		/// <summary>
		/// Server call <c>GetDataSourceSettingHistory</c>, run by the client implementation.
		/// </summary>
		public DataSourceSettingHistoryEntity[] GetDataSourceSettingHistory()
		{
			return this.Implementation.GetDataSourceSettingHistory();
		}

		/// <summary>
		/// Server call <c>GetDataSourceSettings</c>, run by the client implementation.
		/// </summary>
		public DataSourceSettingsEntity GetDataSourceSettings(string connectionCacheId, byte[] version, string repositoryId)
		{
			return this.Implementation.GetDataSourceSettings(connectionCacheId, version, repositoryId);
		}

		/// <summary>
		/// Server call <c>GetDuoSettings</c>, run by the client implementation.
		/// </summary>
		public DuoSettingsEntity GetDuoSettings()
		{
			return this.Implementation.GetDuoSettings();
		}

		/// <summary>
		/// Server call <c>GetHandbookPages</c>, run by the client implementation.
		/// </summary>
		public ConnectionHandbookPage[] GetHandbookPages(Guid connectionId)
		{
			return this.Implementation.GetHandbookPages(connectionId);
		}

		/// <summary>
		/// Server call <c>GetNameById</c>, run by the client implementation.
		/// </summary>
		public string GetNameById(int id)
		{
			return this.Implementation.GetNameById(id);
		}

		/// <summary>
		/// Server call <c>GetRoamingSetting</c>, run by the client implementation.
		/// </summary>
		public Daldevel.Server.Models.UserRoamingSettingModel GetRoamingSetting(UserRoamingSettingType settingType, string name)
		{
			return this.Implementation.GetRoamingSetting(settingType, name);
		}

		/// <summary>
		/// Server call <c>GetSerializedObject</c>, run by the client implementation.
		/// </summary>
		public BinaryPayload GetSerializedObject(Guid repositoryId)
		{
			return this.Implementation.GetSerializedObject(repositoryId);
		}

		/// <summary>
		/// Server call <c>GetSubscriptions</c>, run by the client implementation.
		/// </summary>
		public SubscriptionEntity[] GetSubscriptions(Guid userId)
		{
			return this.Implementation.GetSubscriptions(userId);
		}

		/// <summary>
		/// Server call <c>InitializeWebClient</c>, run by the client implementation.
		/// </summary>
		public void InitializeWebClient()
		{
			this.Implementation.InitializeWebClient();
		}

		/// <summary>
		/// Server call <c>IsConnectionAlive</c>, run by the client implementation.
		/// </summary>
		public bool IsConnectionAlive()
		{
			return this.Implementation.IsConnectionAlive();
		}

		/// <summary>
		/// Server call <c>IsWebClientReady</c>, run by the client implementation.
		/// </summary>
		public bool IsWebClientReady()
		{
			return this.Implementation.IsWebClientReady();
		}

		/// <summary>
		/// Server call <c>LoginToServer</c>, run by the client implementation.
		/// </summary>
		public RDMSLoginInfo LoginToServer(string login, LoginParameters parameters)
		{
			return this.Implementation.LoginToServer(login, parameters);
		}

		/// <summary>
		/// Server call <c>LoginUser</c>, run by the client implementation.
		/// </summary>
		public UserEntity LoginUser(string password)
		{
			return this.Implementation.LoginUser(password);
		}

		/// <summary>
		/// Server call <c>QueryInfo</c>, run by the client implementation.
		/// </summary>
		public ServerInfoEntity QueryInfo()
		{
			return this.Implementation.QueryInfo();
		}

		/// <summary>
		/// Server call <c>QueryInfo</c>, run by the client implementation.
		/// </summary>
		public ServerInfoEntity QueryInfo(string userName, string password)
		{
			return this.Implementation.QueryInfo(userName, password);
		}

		/// <summary>
		/// Server call <c>ResetWebClient</c>, run by the client implementation.
		/// </summary>
		public void ResetWebClient()
		{
			this.Implementation.ResetWebClient();
		}

		/// <summary>
		/// Server call <c>SaveBackupJob</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveBackupJob(BackupJobEntity job)
		{
			return this.Implementation.SaveBackupJob(job);
		}

		/// <summary>
		/// Server call <c>SaveConnection</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveConnection(ConnectionInfoEntity connection)
		{
			return this.Implementation.SaveConnection(connection);
		}

		/// <summary>
		/// Server call <c>SaveConnectionOverride</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connection)
		{
			return this.Implementation.SaveConnectionOverride(connection);
		}

		/// <summary>
		/// Server call <c>SaveConnections</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveConnections(ConnectionInfoEntity[] connections)
		{
			return this.Implementation.SaveConnections(connections);
		}

		/// <summary>
		/// Server call <c>SaveDataSourceSettings</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveDataSourceSettings(DataSourceSettingsEntity newDataSourceSettings)
		{
			return this.Implementation.SaveDataSourceSettings(newDataSourceSettings);
		}

		/// <summary>
		/// Server call <c>SaveGroup</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveGroup(string sessionId, GroupInfoEntity folder)
		{
			return this.Implementation.SaveGroup(sessionId, folder);
		}

		/// <summary>
		/// Server call <c>SaveRepository</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveRepository(RepositoryEntity repository)
		{
			return this.Implementation.SaveRepository(repository);
		}

		/// <summary>
		/// Server call <c>SaveRepositoryAssignments</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveRepositoryAssignments(Guid idRepository, RepositoryAssignmentEntity[] allAssignments)
		{
			return this.Implementation.SaveRepositoryAssignments(idRepository, allAssignments);
		}

		/// <summary>
		/// Server call <c>SaveRole</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveRole(RoleEntity role, SaveRoleElement action)
		{
			return this.Implementation.SaveRole(role, action);
		}

		/// <summary>
		/// Server call <c>SaveRoleAssignments</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveRoleAssignments(Guid idRole, RoleAssignment[] roleAssignment)
		{
			return this.Implementation.SaveRoleAssignments(idRole, roleAssignment);
		}

		/// <summary>
		/// Server call <c>SaveSecurityGroupAssignments</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveSecurityGroupAssignments(Guid idSecurityGroup, SecurityGroupAssignment[] allAssignments)
		{
			return this.Implementation.SaveSecurityGroupAssignments(idSecurityGroup, allAssignments);
		}

		/// <summary>
		/// Server call <c>SaveSubscriptions</c>, run by the client implementation.
		/// </summary>
		public SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
		{
			return this.Implementation.SaveSubscriptions(subscriptions);
		}

		/// <summary>
		/// Server call <c>SaveUser</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveUser(UserEntity user)
		{
			return this.Implementation.SaveUser(user);
		}

		/// <summary>
		/// Server call <c>SaveUser</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveUser(UserEntity user, SaveUserElement action)
		{
			return this.Implementation.SaveUser(user, action);
		}

		/// <summary>
		/// Server call <c>SaveUserRoamingSettings</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity SaveUserRoamingSettings(Daldevel.Server.Models.UserRoamingSettingModel model)
		{
			return this.Implementation.SaveUserRoamingSettings(model);
		}

		/// <summary>
		/// Server call <c>Synchronize</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity Synchronize()
		{
			return this.Implementation.Synchronize();
		}

		/// <summary>
		/// Server call <c>Synchronize</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity Synchronize(Guid id, string userName, string password)
		{
			return this.Implementation.Synchronize(id, userName, password);
		}

		/// <summary>
		/// Server call <c>Synchronize</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity Synchronize(string userName, string password)
		{
			return this.Implementation.Synchronize(userName, password);
		}

		/// <summary>
		/// Server call <c>UploadAttachment</c>, run by the client implementation.
		/// </summary>
		public BaseResultEntity UploadAttachment(AttachmentItem attachment)
		{
			return this.Implementation.UploadAttachment(attachment);
		}

		#endregion

		#region Server calls

		/// <summary>
		/// Adds a session to the connection log.
		/// </summary>
		public BaseResultEntity AddConnectionLog(ConnectionLogEntity logEntity)
		{
			return CallResult("AddConnectionLog", new object[] { logEntity });
		}

		/// <summary>
		/// Gives a role to a user (null removes it).
		/// </summary>
		public BaseResultEntity AssignRole(Guid principalId, Guid? roleId)
		{
			return CallResult("AssignRole", new object[] { principalId, roleId });
		}

		/// <summary>
		/// Asks whether a session state may be changed.
		/// </summary>
		public BaseResultEntity CanSetConnectionState(Guid connectionStateId)
		{
			return CallResult("CanSetConnectionState", new object[] { connectionStateId });
		}

		/// <summary>
		/// Changes the password of a user.
		/// </summary>
		public bool ChangeUserPassword(UserEntity user, string newPassword)
		{
			return CallData<bool>("ChangeUserPassword", new object[] { user, newPassword });
		}

		/// <summary>
		/// Removes a session state.
		/// </summary>
		public BaseResultEntity ClearConnectionState(Guid connectionStateId)
		{
			return CallResult("ClearConnectionState", new object[] { connectionStateId });
		}

		/// <summary>
		/// Closes a session in the connection log.
		/// </summary>
		public BaseResultEntity CloseConnectionLog(AuditAction action, DateTime endDate, string closePrompt)
		{
			return CallResult("CloseConnectionLog", new object[] { action, endDate, closePrompt });
		}

		/// <summary>
		/// Creates a user.
		/// </summary>
		public BaseResultEntity CreateUser(UserEntity user, string password)
		{
			return CallResult("CreateUser", new object[] { user, password });
		}

		/// <summary>
		/// Deletes the logs matching a filter.
		/// </summary>
		public bool DeleteConnectionLogsByFilter(DeleteConnectionLogFilter filter)
		{
			return CallData<bool>("DeleteConnectionLogsByFilter", new object[] { filter });
		}

		/// <summary>
		/// Deletes a user group.
		/// </summary>
		public BaseResultEntity DeleteGroupById(int id)
		{
			return CallResult("DeleteGroupById", new object[] { id });
		}

		/// <summary>
		/// Deletes a handbook history record.
		/// </summary>
		public BaseResultEntity DeleteHandbookHistory(string historyId)
		{
			return CallResult("DeleteHandbookHistory", new object[] { historyId });
		}

		/// <summary>
		/// Deletes a handbook page.
		/// </summary>
		public BaseResultEntity DeleteHandbookPage(Guid pageId)
		{
			return CallResult("DeleteHandbookPage", new object[] { pageId });
		}

		/// <summary>
		/// Deletes a repository.
		/// </summary>
		public BaseResultEntity DeleteRepository(Guid repositoryId)
		{
			return CallResult("DeleteRepository", new object[] { repositoryId });
		}

		/// <summary>
		/// Deletes a role.
		/// </summary>
		public BaseResultEntity DeleteRoleById(Guid roleId)
		{
			return CallResult("DeleteRoleById", new object[] { roleId });
		}

		/// <summary>
		/// Deletes a user.
		/// </summary>
		public BaseResultEntity DeleteUserById(Guid userId)
		{
			return CallResult("DeleteUserById", new object[] { userId });
		}

		/// <summary>
		/// Deletes users.
		/// </summary>
		public BaseResultEntity DeleteUsers(string[] userNames)
		{
			return CallResult("DeleteUsers", new object[] { userNames });
		}

		/// <summary>
		/// Logs matching a filter, as exported text.
		/// </summary>
		public string ExportLogs(DeleteConnectionLogFilter filter)
		{
			return CallData<string>("ExportLogs", new object[] { filter });
		}

		/// <summary>
		/// Private attachment (serialized).
		/// </summary>
		public string FindAttachment(string id, PrivateAttachmentType attachmentType)
		{
			return CallData<string>("FindAttachment", new object[] { id, attachmentType });
		}

		/// <summary>
		/// Administration logs matching a filter.
		/// </summary>
		public ConnectionLogEntity[] GetAdministrationLogEntries(LogAdministrationFilter filter)
		{
			return CallArray<ConnectionLogEntity>("GetAdministrationLogEntries", new object[] { filter });
		}

		/// <summary>
		/// Values the administration log filter offers.
		/// </summary>
		public string[] GetAdministrationLogValues()
		{
			return CallArray<string>("GetAdministrationLogValues", new object[0]);
		}

		/// <summary>
		/// Server call <c>GetAllBinaryBlobs</c>, run by the client implementation.
		/// </summary>
		public byte[][] GetAllBinaryBlobs()
		{
			return this.Implementation.GetAllBinaryBlobs();
		}

		/// <summary>
		/// Server call <c>GetAllConnectionHistory</c>, run by the client implementation.
		/// </summary>
		public ConnectionHistoryEntity[] GetAllConnectionHistory()
		{
			return this.Implementation.GetAllConnectionHistory();
		}

		/// <summary>
		/// Server call <c>GetAllGroups</c>, run by the client implementation.
		/// </summary>
		public GroupInfoEntity[] GetAllGroups()
		{
			return this.Implementation.GetAllGroups();
		}

		/// <summary>
		/// Attachments of an entry of one kind.
		/// </summary>
		public AttachmentItem[] GetAttachmentsByType(string connectionId, PrivateAttachmentType attachmentType)
		{
			return CallArray<AttachmentItem>("GetAttachmentsByType", new object[] { connectionId, attachmentType });
		}

		/// <summary>
		/// Server call <c>GetConnectionHistory</c>, run by the client implementation.
		/// </summary>
		public ConnectionHistoryEntity[] GetConnectionHistory(Guid connectionId)
		{
			return this.Implementation.GetConnectionHistory(connectionId);
		}

		/// <summary>
		/// Logs matching a filter.
		/// </summary>
		public ConnectionLogEntity[] GetConnectionLogEntries(LogFilterEntity filter)
		{
			return CallArray<ConnectionLogEntity>("GetConnectionLogEntries", new object[] { filter });
		}

		/// <summary>
		/// Values the log filter offers.
		/// </summary>
		public string[] GetConnectionLogValues()
		{
			return CallArray<string>("GetConnectionLogValues", new object[0]);
		}

		/// <summary>
		/// Detail of a session state.
		/// </summary>
		public ConnectionStateInformationDetail GetConnectionStateDetailById(Guid connectionStateId)
		{
			return CallData<ConnectionStateInformationDetail>("GetConnectionStateDetailById", new object[] { connectionStateId });
		}

		/// <summary>
		/// Description of the data source, with the debug details.
		/// </summary>
		public DataSourceInfoEntity GetDataSourceInfoWithDebug()
		{
			return CallData<DataSourceInfoEntity>("GetDataSourceInfoWithDebug", new object[0]);
		}

		/// <summary>
		/// Values the log filter offers.
		/// </summary>
		public string[] GetFilterValues()
		{
			return CallArray<string>("GetFilterValues", new object[0]);
		}

		/// <summary>
		/// Server call <c>GetFlag</c>, run by the client implementation.
		/// </summary>
		public bool GetFlag()
		{
			return this.Implementation.GetFlag();
		}

		/// <summary>
		/// Server call <c>GetGroupHistory</c>, run by the client implementation.
		/// </summary>
		public GroupInfoHistoryEntity[] GetGroupHistory(Guid groupId)
		{
			return this.Implementation.GetGroupHistory(groupId);
		}

		/// <summary>
		/// User groups under a group.
		/// </summary>
		public GroupInfoEntity[] GetGroupsByParentId(Guid parentId)
		{
			return CallArray<GroupInfoEntity>("GetGroupsByParentId", new object[] { parentId });
		}

		/// <summary>
		/// Handbook history of an entry.
		/// </summary>
		public ConnectionHandbookPageHistory[] GetHandbookHistory(Guid connectionId)
		{
			return CallArray<ConnectionHandbookPageHistory>("GetHandbookHistory", new object[] { connectionId });
		}

		/// <summary>
		/// Entry saved in a history record.
		/// </summary>
		public string GetHistoryData(Guid connectionId, int historyId)
		{
			return CallData<string>("GetHistoryData", new object[] { connectionId, historyId });
		}

		/// <summary>
		/// Server call <c>GetIconBytes</c>, run by the client implementation.
		/// </summary>
		public byte[] GetIconBytes(Guid dataSourceId)
		{
			return this.Implementation.GetIconBytes(dataSourceId);
		}

		/// <summary>
		/// Server messages matching a filter.
		/// </summary>
		public LogMessageEntity[] GetLogMessageEntries(LogServerFilter filter)
		{
			return CallArray<LogMessageEntity>("GetLogMessageEntries", new object[] { filter });
		}

		/// <summary>
		/// Values the message log filter offers.
		/// </summary>
		public string[] GetLogMessageValues()
		{
			return CallArray<string>("GetLogMessageValues", new object[0]);
		}

		/// <summary>
		/// Server call <c>GetLoginAttempts</c>, run by the client implementation.
		/// </summary>
		public LoginAttemptEntity[] GetLoginAttempts(LoginAttemptFilterEntity filter)
		{
			return this.Implementation.GetLoginAttempts(filter);
		}

		/// <summary>
		/// Handbook pages with a name.
		/// </summary>
		public ConnectionHandbookPage[] GetPagesByName(string name)
		{
			return CallArray<ConnectionHandbookPage>("GetPagesByName", new object[] { name });
		}

		/// <summary>
		/// Last logs.
		/// </summary>
		public ConnectionLogEntity[] GetRecentConnectionLogs()
		{
			return CallArray<ConnectionLogEntity>("GetRecentConnectionLogs", new object[0]);
		}

		/// <summary>
		/// Last logs of an entry.
		/// </summary>
		public ConnectionLogEntity[] GetRecentConnectionLogsByConnection(Guid connectionId)
		{
			return CallArray<ConnectionLogEntity>("GetRecentConnectionLogsByConnection", new object[] { connectionId });
		}

		/// <summary>
		/// Server call <c>GetRepositories</c>, run by the client implementation.
		/// </summary>
		public RepositoryEntity[] GetRepositories()
		{
			return this.Implementation.GetRepositories();
		}

		/// <summary>
		/// Server call <c>GetRepositoryAssignments</c>, run by the client implementation.
		/// </summary>
		public RepositoryAssignmentEntity[] GetRepositoryAssignments(Guid principalId)
		{
			return this.Implementation.GetRepositoryAssignments(principalId);
		}

		/// <summary>
		/// A repository.
		/// </summary>
		public RepositoryEntity GetRepositoryByGuid(Guid repositoryId)
		{
			return CallData<RepositoryEntity>("GetRepositoryByGuid", new object[] { repositoryId });
		}

		/// <summary>
		/// Server call <c>GetRepositoryName</c>, run by the client implementation.
		/// </summary>
		public string GetRepositoryName(Guid repositoryId)
		{
			return this.Implementation.GetRepositoryName(repositoryId);
		}

		/// <summary>
		/// Name of a repository.
		/// </summary>
		public string GetRepositoryNameById(int id)
		{
			return CallData<string>("GetRepositoryNameById", new object[] { id });
		}

		/// <summary>
		/// Users of a repository.
		/// </summary>
		public RepositoryAssignmentEntity[] GetRepositoryUserAssignments(Guid principalId)
		{
			return CallArray<RepositoryAssignmentEntity>("GetRepositoryUserAssignments", new object[] { principalId });
		}

		/// <summary>
		/// Server call <c>GetRoleAssignments</c>, run by the client implementation.
		/// </summary>
		public RoleAssignment[] GetRoleAssignments(Guid ownerId)
		{
			return this.Implementation.GetRoleAssignments(ownerId);
		}

		/// <summary>
		/// Server call <c>GetRoles</c>, run by the client implementation.
		/// </summary>
		public RoleEntity[] GetRoles()
		{
			return this.Implementation.GetRoles();
		}

		/// <summary>
		/// Server call <c>GetSecurityGroupAssignments</c>, run by the client implementation.
		/// </summary>
		public SecurityGroupAssignment[] GetSecurityGroupAssignments(Guid securityGroupId)
		{
			return this.Implementation.GetSecurityGroupAssignments(securityGroupId);
		}

		/// <summary>
		/// Id of the server.
		/// </summary>
		public string GetServerIdentifier()
		{
			return CallData<string>("GetServerIdentifier", new object[0]);
		}

		/// <summary>
		/// Name of the server.
		/// </summary>
		public string GetServerName()
		{
			return CallData<string>("GetServerName", new object[0]);
		}

		/// <summary>
		/// Kinds of users the server accepts.
		/// </summary>
		public ServerUserType[] GetServerUserTypes()
		{
			return CallArray<ServerUserType>("GetServerUserTypes", new object[0]);
		}

		/// <summary>
		/// Version of the server.
		/// </summary>
		public string GetServerVersion()
		{
			return CallData<string>("GetServerVersion", new object[0]);
		}

		/// <summary>
		/// Todo items matching a filter.
		/// </summary>
		public TodoEntity[] GetTodo(RDMSTodoFilter filter)
		{
			return CallArray<TodoEntity>("GetTodo", new object[] { filter });
		}

		/// <summary>
		/// Two factor settings of a user.
		/// </summary>
		public TwoFactorInfo GetTwoFactorInfo(string userId)
		{
			return CallData<TwoFactorInfo>("GetTwoFactorInfo", new object[] { userId });
		}

		/// <summary>
		/// A user.
		/// </summary>
		public UserEntity GetUserById(Guid userId)
		{
			return CallData<UserEntity>("GetUserById", new object[] { userId });
		}

		/// <summary>
		/// Groups of a user.
		/// </summary>
		public Guid[] GetUserGroupIds(Guid userId)
		{
			return CallArray<Guid>("GetUserGroupIds", new object[] { userId });
		}

		/// <summary>
		/// History of a user.
		/// </summary>
		public UserInfoHistoryEntity[] GetUserHistory(Guid userId)
		{
			return CallArray<UserInfoHistoryEntity>("GetUserHistory", new object[] { userId });
		}

		/// <summary>
		/// Ids of the users.
		/// </summary>
		public Guid[] GetUserIds()
		{
			return CallArray<Guid>("GetUserIds", new object[0]);
		}

		/// <summary>
		/// Names of the users.
		/// </summary>
		public string[] GetUserNames()
		{
			return CallArray<string>("GetUserNames", new object[0]);
		}

		/// <summary>
		/// Login of a user.
		/// </summary>
		public string GetUserLoginName(int id)
		{
			return CallData<string>("GetUserLoginName", new object[] { id });
		}

		/// <summary>
		/// Whether the user may open a repository.
		/// </summary>
		public bool HasUserAccess(Guid repositoryId)
		{
			return CallData<bool>("HasUserAccess", new object[] { repositoryId });
		}

		/// <summary>
		/// Adds a handbook page.
		/// </summary>
		public BaseResultEntity InsertHandbookPage(ConnectionHandbookPage page)
		{
			return CallResult("InsertHandbookPage", new object[] { page });
		}

		/// <summary>
		/// Whether the user may open an entry.
		/// </summary>
		public bool IsConnectionAllowed(Connection connection)
		{
			return CallData<bool>("IsConnectionAllowed", new object[] { connection });
		}

		/// <summary>
		/// Whether the server supports an entry type.
		/// </summary>
		public bool IsEntryTypeSupported(int typeId)
		{
			return CallData<bool>("IsEntryTypeSupported", new object[] { typeId });
		}

		/// <summary>
		/// Whether the session on the server expired.
		/// </summary>
		public bool IsSessionExpired()
		{
			var result = Probe<InfoDataEntity<bool>>("IsSessionExpired");
			return result != null && result.Data;
		}

		/// <summary>
		/// Marks the session of an entry as closed.
		/// </summary>
		public BaseResultEntity MarkConnectionClosed(Guid connectionId)
		{
			return CallResult("MarkConnectionClosed", new object[] { connectionId });
		}

		/// <summary>
		/// Marks a session as closed.
		/// </summary>
		public BaseResultEntity MarkConnectionClosedById(Guid connectionStateId)
		{
			return CallResult("MarkConnectionClosedById", new object[] { connectionStateId });
		}

		/// <summary>
		/// Marks a running session as closed.
		/// </summary>
		public BaseResultEntity MarkRunningAsClosed(Guid connectionStateId)
		{
			return CallResult("MarkRunningAsClosed", new object[] { connectionStateId });
		}

		/// <summary>
		/// Deletes history records.
		/// </summary>
		public BaseResultEntity PurgeHistory(Guid? connectionId, int? messageType, DateTime? date)
		{
			return CallResult("PurgeHistory", new object[] { connectionId, messageType, date });
		}

		/// <summary>
		/// Deletes the logs older than a date.
		/// </summary>
		public BaseResultEntity PurgeLogsBefore(DateTime date)
		{
			return CallResult("PurgeLogsBefore", new object[] { date });
		}

		/// <summary>
		/// Deletes session logs.
		/// </summary>
		public BaseResultEntity PurgeSessionLogs(Guid? connectionId, int? messageType, DateTime? date)
		{
			return CallResult("PurgeSessionLogs", new object[] { connectionId, messageType, date });
		}

		/// <summary>
		/// Server call <c>ReadEncodedTimestamp</c>, run by the client implementation.
		/// </summary>
		public DateTime? ReadEncodedTimestamp()
		{
			return this.Implementation.ReadEncodedTimestamp();
		}

		/// <summary>
		/// Removes a role.
		/// </summary>
		public BaseResultEntity RemoveRoleById(int id)
		{
			return CallResult("RemoveRoleById", new object[] { id });
		}

		/// <summary>
		/// Saves the custom security settings of the user.
		/// </summary>
		public BaseResultEntity SaveCustomSecuritySettings(string settings)
		{
			return CallResult("SaveCustomSecuritySettings", new object[] { settings });
		}

		/// <summary>
		/// Saves the password of a user.
		/// </summary>
		public BaseResultEntity SavePassword(Guid userId, string newPassword)
		{
			return CallResult("SavePassword", new object[] { userId, newPassword });
		}

		/// <summary>
		/// Changes the password of the logged user, checked against the old one.
		/// </summary>
		public BaseResultEntity SavePassword(string oldPassword, string newPassword)
		{
			return CallResult("ChangeCurrentUserPassword", new object[] { oldPassword, newPassword });
		}

		/// <summary>
		/// Saves the users of a repository.
		/// </summary>
		public BaseResultEntity SaveRepositoryUserAssignments(Guid principalId, RepositoryAssignmentEntity[] assignments)
		{
			return CallResult("SaveRepositoryUserAssignments", new object[] { principalId, assignments });
		}

		/// <summary>
		/// Saves the two factor settings of a user.
		/// </summary>
		public BaseResultEntity SaveTwoFactorInfo(string userId, TwoFactorInfo twoFactorInfo)
		{
			return CallResult("SaveTwoFactorInfo", new object[] { userId, twoFactorInfo });
		}

		/// <summary>
		/// Sends the login e-mail to a user.
		/// </summary>
		public BaseResultEntity SendLoginEmail(string email)
		{
			return CallResult("SendLoginEmail", new object[] { email });
		}

		/// <summary>
		/// Changes the status of a log record.
		/// </summary>
		public BaseResultEntity SetConnectionLogStatus(ConnectionLogEntity logEntity)
		{
			return CallResult("SetConnectionLogStatus", new object[] { logEntity });
		}

		/// <summary>
		/// Records that a user opened an entry.
		/// </summary>
		public BaseResultEntity SetConnectionStateAt(Guid connectionId, string userName, DateTime? creationDate)
		{
			return CallResult("SetConnectionStateAt", new object[] { connectionId, userName, creationDate });
		}

		/// <summary>
		/// Saves a setting of the user.
		/// </summary>
		public BaseResultEntity SetUserSetting(string settingName, bool value)
		{
			return CallResult("SetUserSetting", new object[] { settingName, value });
		}

		/// <summary>
		/// Saves a todo item.
		/// </summary>
		public BaseResultEntity Update(TodoEntity todo)
		{
			return CallResult("Update", new object[] { todo });
		}

		/// <summary>
		/// Changes a handbook page.
		/// </summary>
		public BaseResultEntity UpdateHandbookPage(ConnectionHandbookPage page)
		{
			return CallResult("UpdateHandbookPage", new object[] { page });
		}

		/// <summary>
		/// Sends the content of an attachment.
		/// </summary>
		public BaseResultEntity UploadAttachmentContent(Guid attachmentId, byte[] content)
		{
			return CallResult("UploadAttachmentContent", new object[] { attachmentId, content });
		}

		/// <summary>
		/// Checks a user.
		/// </summary>
		public BaseResultEntity ValidateUser(UserEntity user)
		{
			return CallResult("ValidateUser", new object[] { user });
		}

		#endregion
	}
}
