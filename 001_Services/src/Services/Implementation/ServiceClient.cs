/*
 * Exposes a set of remote server operations as typed client methods, each naming one server
 * operation as a string and passing its arguments as an object array. Every call goes the same
 * way: a lambda that calls Invoke with the operation name is wrapped in a DataRequest, and the
 * request is handed to a base-class runner (ExecuteInfo, ExecuteInfoMultiple, ExecuteWithRetry or
 * InvokeAction). Single-value reads use InfoDataEntity wrappers, and list reads use
 * InfoMultipleDataEntity wrappers. A few methods unwrap the response themselves, treating a null
 * response or any Result other than SaveResult.Success as no data.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace App
{
    public sealed partial class RdmsServerClient : DataSourceBase2
    {
        /// <summary>
        /// Sends the three nullable values to the "AddConfig" operation unchanged, so null
        /// arguments reach the server as null. The runner's returned SaveInfoEntity is discarded,
        /// so callers learn nothing of the outcome from this method.
        /// </summary>
        public void SaveConnectionInfo(Guid? configID, int? traceLevel, DateTime? dateExpire)
        {
            this.ExecuteWithRetry<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => this.Invoke<SaveInfoEntity>("AddConfig", new object[] { configID, traceLevel, dateExpire })), ExecuteActionLogMode.Default);
        }

        /// <summary>
        /// Sends the whole batch input to "ExecuteRemoteCommandBatch" in one request and returns
        /// the unwrapped result.
        /// </summary>
        public RemoteCommandBatchResult ExecuteCommandBatch(RemoteCommandBatchInput input)
        {
            return this.ExecuteInfo<RemoteCommandBatchResult>(new DataRequest<InfoDataEntity<RemoteCommandBatchResult>>(() => this.Invoke<InfoDataEntity<RemoteCommandBatchResult>>("ExecuteRemoteCommandBatch", new object[] { input })));
        }

        /// <summary>
        /// The machine name and command input travel as two positional arguments, in that order, to
        /// "ExecuteRemoteCommand".
        /// </summary>
        public RemoteCommandResult ExecuteCommand(string machineName, RemoteCommandInput input)
        {
            return this.ExecuteInfo<RemoteCommandResult>(new DataRequest<InfoDataEntity<RemoteCommandResult>>(() => this.Invoke<InfoDataEntity<RemoteCommandResult>>("ExecuteRemoteCommand", new object[] { machineName, input })));
        }

        public string[] GetStringList()
        {
	        // The response is unwrapped here rather than by ExecuteInfo, so the success check
	        // below decides what the caller gets.
	        InfoDataEntity<string[]> response = ExecuteWithRetry<InfoDataEntity<string[]>>(new DataRequest<InfoDataEntity<string[]>>(() => Invoke<InfoDataEntity<string[]>>("GetConfigFiles", new object[] { })), ExecuteActionLogMode.Default);
	        // A missing response and an unsuccessful Result both give null, so callers cannot tell
	        // the two cases apart.
	        if (response == null || response.Result != SaveResult.Success)
	        {
	        	return null;
	        }
	        return response.Data;
        }

        public bool CheckAvailability()
        {
	        // InitializeWebClient is called before the request is built and run.
	        InitializeWebClient();
	        return ExecuteInfo<bool>(new DataRequest<InfoDataEntity<bool>>(() => this.Invoke<InfoDataEntity<bool>>("RefreshBackupJob", new object[] { })));
        }

        public AccountInfoEntity GetAccountInfo()
        {
	        return this.ExecuteInfo<AccountInfoEntity>(new DataRequest<InfoDataEntity<AccountInfoEntity>>(() => this.Invoke<InfoDataEntity<AccountInfoEntity>>("GetHostedAccountInfo", new object[] { })));
        }

        public ConnectionLogEntity[] GetConnectionLogs(LogAdministrationFilter filter)
        {
        	// The filter is passed as the only argument to "GetConnectionLogs".
        	ConnectionLogEntity[] __result = ExecuteInfoMultiple<ConnectionLogEntity>(
        		new DataRequest<InfoMultipleDataEntity<ConnectionLogEntity>>(() => Invoke<InfoMultipleDataEntity<ConnectionLogEntity>>("GetConnectionLogs", new object[] { filter })));
        	
		    // Null from the runner is turned into an empty array, so this method never returns
		    // null.
		    return __result ?? new ConnectionLogEntity[]{};
        }

        public ConnectionStateInformation[] GetConnectionStates()
        {
	        return this.ExecuteInfoMultiple<ConnectionStateInformation>(new DataRequest<InfoMultipleDataEntity<ConnectionStateInformation>>(() => this.Invoke<InfoMultipleDataEntity<ConnectionStateInformation>>("GetConnectionSessions", new object[] { })));
        }

        public AttachmentItem[] GetAttachments(string connectionId)
        {
	        return this.ExecuteInfoMultiple<AttachmentItem>(new DataRequest<InfoMultipleDataEntity<AttachmentItem>>(() => this.Invoke<InfoMultipleDataEntity<AttachmentItem>>("GetConnectionAttachments", new object[] { connectionId })));
        }

        public AuthAnvilSettingsEntity GetAuthAnvilSettings()
        {
	        // Runs through InvokeAction, not ExecuteWithRetry or ExecuteInfo, and then does its
	        // own success check.
	        InfoDataEntity<AuthAnvilSettingsEntity> response = this.InvokeAction<InfoDataEntity<AuthAnvilSettingsEntity>>(new DataRequest<InfoDataEntity<AuthAnvilSettingsEntity>>(() => Invoke<InfoDataEntity<AuthAnvilSettingsEntity>>("GetAuthAnvilSettings", new object[] { })));

	        // Data is returned only when a response exists and its Result is Success; every other
	        // case gives null.
	        if (response != null && response.Result == SaveResult.Success)
	        {
		        return response.Data;
	        }
	        return null;
        }

        public BackupJobEntity GetBackupJob()
        {
	        return this.ExecuteInfo<BackupJobEntity>(new DataRequest<InfoDataEntity<BackupJobEntity>>(() => this.Invoke<InfoDataEntity<BackupJobEntity>>("GetBackupJobDetails", new object[] { })));
        }

        public ConnectionStateInformationDetail GetConnectionStateDetail(Guid connectionId)
        {
	        // The connection id is the only argument sent to "GetConnectionSessionDetails".
	        return this.ExecuteInfo<ConnectionStateInformationDetail>(new DataRequest<InfoDataEntity<ConnectionStateInformationDetail>>(() => this.Invoke<InfoDataEntity<ConnectionStateInformationDetail>>("GetConnectionSessionDetails", new object[] {connectionId})));
        }

        public CacheValues GetCacheValues(Guid cacheConnectionId)
        {
	        return this.ExecuteInfo<CacheValues>(new DataRequest<InfoDataEntity<CacheValues>>(() => this.Invoke<InfoDataEntity<CacheValues>>("GetCacheValues", new object[] { cacheConnectionId })));
        }

        public ConnectionHandbookPage GetHandbookPage(Guid connectionId, Guid pageId)
        {
			// Both ids are sent positionally, connection first and page second, to
			// "ReadConnectionHandbookPage".
			return this.ExecuteInfo<ConnectionHandbookPage>(new DataRequest<InfoDataEntity<ConnectionHandbookPage>>(() => this.Invoke<InfoDataEntity<ConnectionHandbookPage>>("ReadConnectionHandbookPage", new object[] { connectionId, pageId })));
        }

        public ConnectionHandbookPage[] GetHandbookPages(Guid connectionId)
        {
	        return this.ExecuteInfoMultiple<ConnectionHandbookPage>(new DataRequest<InfoMultipleDataEntity<ConnectionHandbookPage>>(() => this.Invoke<InfoMultipleDataEntity<ConnectionHandbookPage>>("GetPages", new object[] { connectionId })));
        }

        public ConnectionHandbookPageHistory[] GetHandbookPageHistory(Guid connectionId)
        {
	        return this.ExecuteInfoMultiple<ConnectionHandbookPageHistory>(new DataRequest<InfoMultipleDataEntity<ConnectionHandbookPageHistory>>(() => this.Invoke<InfoMultipleDataEntity<ConnectionHandbookPageHistory>>("GetPageHistory", new object[] { connectionId })));
        }

        public ConnectionHandbookPageSummary[] GetHandbookPageSummaries(Guid connectionId)
        {
	        return this.ExecuteInfoMultiple<ConnectionHandbookPageSummary>(new DataRequest<InfoMultipleDataEntity<ConnectionHandbookPageSummary>>(() => this.Invoke<InfoMultipleDataEntity<ConnectionHandbookPageSummary>>("GetSummary", new object[] { connectionId })));
        }

        public string GetServerInfo()
        {
	        return this.ExecuteInfo<string>(new DataRequest<InfoDataEntity<string>>(() => this.Invoke<InfoDataEntity<string>>("GetDefaultRdmFolder", new object[] { })));
        }

        public BinaryPayload GetSerializedObject(Guid repositoryId)
        {
	        // The operation returns raw bytes, which are turned into an object in the next step.
	        byte[] __result = ExecuteInfo<byte[]>(
	        	new DataRequest<InfoDataEntity<byte[]>>(() => Invoke<InfoDataEntity<byte[]>>("GetSingletonDataSourceSettings", new object[] { repositoryId })));
	        // ByteArrayToObject is asked for a BinaryPayload, and the result is cast to that type.
	        // Whatever the runner returned, including null, is passed straight through.
	        return (BinaryPayload)ObjectSerializer.ByteArrayToObject(__result, typeof(BinaryPayload));
        }

        public DataItem GetDataItem(Guid repositoryId)
        {
	        // The repository id is sent to the "UpdateDevice" operation, and the unwrapped
	        // DataItem is returned.
	        return ExecuteInfo<DataItem>(new DataRequest<InfoDataEntity<DataItem>>(() => Invoke<InfoDataEntity<DataItem>>("UpdateDevice", new object[] { repositoryId })));
        }

        public UserEntity LoginUser(string password)
        {
	        // The login request bundles the password with the local machine and user names, so the
	        // server receives all three in a single LoginParameters object.
	        LoginParameters loginParameters = new LoginParameters();
	        loginParameters.Password = password;
	        // Environment.MachineName gives the local computer's NetBIOS name.
	        loginParameters.LocalMachineName = Environment.MachineName;
	        loginParameters.LocalUserName = CurrentUser2.UserName2;
			
	        return ExecuteInfo<UserEntity>(
				new DataRequest<InfoDataEntity<UserEntity>>(() => Invoke<InfoDataEntity<UserEntity>>("Login", new object[] { loginParameters })));
        }

        public DataSourceSettingsEntity GetDataSourceSettings(string connectionCacheId, byte[] version, string repositoryId)
        {
	        // The options object is built before the offline check, so it is created even when no
	        // request follows.
	        DataOptionsEntity dataOptions = new DataOptionsEntity()
	        {
		        ConnectionCacheID = connectionCacheId,
		        Version = version,
		        RepositoryID = repositoryId
	        };
	        
	        // When offline, the method returns null at once and makes no remote call.
	        if (this.IsOffline)
	        {
		        return null;
	        }

	        // ExecuteWithRetry returns the wrapped response, so the checks below unwrap it by
	        // hand.
	        var response = this.ExecuteWithRetry<InfoDataEntity<DataSourceSettingsEntity>>(
				new DataRequest<InfoDataEntity<DataSourceSettingsEntity>>(() => Invoke<InfoDataEntity<DataSourceSettingsEntity>>("GetDataSourceSettings", new object[] { dataOptions })), ExecuteActionLogMode.Default);

	        // A null response gives null and is not treated as an error.
	        if (response == null)
	        {
		        return null;
	        }

	        // Any Result other than Success also gives null, so callers see the same value as for
	        // offline or a missing response.
	        if (response.Result != SaveResult.Success)
	        {
		        return null;
	        }

	        return response.Data;
        }

        public BackupLogEntity[] GetBackupLogs(string order)
        {
	        // The order string is sent as given to "GetBackupLogs" and is not checked here.
	        return ExecuteInfoMultiple<BackupLogEntity>(
        		new DataRequest<InfoMultipleDataEntity<BackupLogEntity>>(() => Invoke<InfoMultipleDataEntity<BackupLogEntity>>("GetBackupLogs", new object[] { order })));
        }

        public DataSourceInfoEntity GetDataSourceInfo()
        {
	        return this.ExecuteInfo<DataSourceInfoEntity>(new DataRequest<InfoDataEntity<DataSourceInfoEntity>>(() => this.Invoke<InfoDataEntity<DataSourceInfoEntity>>("GetDataSourceInfo", new object[] { })));
        }

        public DataSourceSettingHistoryEntity[] GetDataSourceSettingHistory()
        {
	        return ExecuteInfoMultiple<DataSourceSettingHistoryEntity>(
        		new DataRequest<InfoMultipleDataEntity<DataSourceSettingHistoryEntity>>(() => Invoke<InfoMultipleDataEntity<DataSourceSettingHistoryEntity>>("GetDataSourceSettingHistory", new object[] { })));
        }

        public string GetNameById(int id)
        {
	        // The integer id is the only argument sent to "GetPasswordFromCredentialEntryId", and
	        // the unwrapped string is returned.
	        return this.ExecuteInfo<string>(new DataRequest<InfoDataEntity<string>>(() => this.Invoke<InfoDataEntity<string>>("GetPasswordFromCredentialEntryId", new object[] { id })));
        }

        public Daldevel.Server.ApiWrapper.Models.ServerDiagnostic GetServerDiagnostic()
        {
	        return this.ExecuteInfo<Daldevel.Server.ApiWrapper.Models.ServerDiagnostic>(new DataRequest<InfoDataEntity<Daldevel.Server.ApiWrapper.Models.ServerDiagnostic>>(() => this.Invoke<InfoDataEntity<Daldevel.Server.ApiWrapper.Models.ServerDiagnostic>>("GetHostedDiagnostics", new object[] { })));
        }
        
        public DuoDevice[] GetDuoDevices(string username)
        {
	        // If the first call throws any exception, the catch below makes a second request with
	        // the same username.
	        try
	        {
				return this.ExecuteInfoMultiple<DuoDevice>(
					new DataRequest<InfoMultipleDataEntity<DuoDevice>>(() => this.Invoke<InfoMultipleDataEntity<DuoDevice>>("GetDuoDevices", new object[] { username })));
	        }
	        catch
	        {
		        // The fallback calls "GetConnectionAttachments2018" with the username. Any
		        // exception from this second call is not caught and reaches the caller.
		        return this.ExecuteInfoMultiple<DuoDevice>(
			        new DataRequest<InfoMultipleDataEntity<DuoDevice>>(() => this.Invoke<InfoMultipleDataEntity<DuoDevice>>("GetConnectionAttachments2018", new object[] { username })));
	        }
        }

        public DuoSettingsEntity GetDuoSettings()
        {
	        // Takes no arguments and returns the unwrapped settings from "GetHostedDuoSettings".
	        return this.ExecuteInfo<DuoSettingsEntity>(new DataRequest<InfoDataEntity<DuoSettingsEntity>>(() => this.Invoke<InfoDataEntity<DuoSettingsEntity>>("GetHostedDuoSettings", new object[] { })));
        }
    }
}
