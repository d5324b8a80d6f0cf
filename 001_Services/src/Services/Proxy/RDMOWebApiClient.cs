/*
 * Implements the client for the remote web API by wrapping a CloudWebClient. Each public operation
 * passes a lambda to ExecuteAction, which reaches the server through the WebClient property and,
 * after an invalid session, a license error, an unauthorized reply or another failure, makes one
 * more attempt through RetryAction. An instance is bound either to a connection data source or to
 * a cloud data source. Account, backup, installer and license operations call the server only when
 * no connection data source is set; otherwise they return a neutral result. PrepareLogin builds
 * the web client from a base URL when first needed, and Login checks the server certificate
 * through a native URL connection before sending credentials, which sets the isLogged flag that
 * ExecuteAction reads.
 */
using System;
using Daldevel;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Security;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Localization;
using Daldevel.Server.ApiWrapper;
using Daldevel.RemoteDesktopManager;
using Foundation;
using Security;
using Daldevel.NativeHelper;
using System.Windows.Forms;
using App;

namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
	public sealed class RDMOWebApiClient : IRDMOClient
	{
		/// <summary>
		/// Binds to a connection data source and leaves Cloud null, so Login, Logoff and base URL
		/// selection go through DataSource.
		/// </summary>
		public RDMOWebApiClient(RDMOConnectionDataSource dataSource)
		{
			this.DataSource = dataSource;
		}

		/// <summary>
		/// Binds to a cloud data source and leaves DataSource null, which enables the operations
		/// gated on DataSource == null.
		/// </summary>
		public RDMOWebApiClient(ICloudDataSource cloud)
		{
			this.Cloud = cloud;
		}

		public ICloudDataSource Cloud { get; private set; }

		public RDMOConnectionDataSource DataSource { get; private set; }

		/// <summary>
		/// LastDataSourceID, LastUserName and LastPassword are all set at the start of Login,
		/// before the certificate check or the server reply.
		/// </summary>
		public string LastDataSourceID { get; set; }

		/// <summary>
		/// Kept only as a SecureString in secureLastPassword; each read converts it back to a plain
		/// string.
		/// </summary>
		public string LastPassword
		{
			get { return StringUtils.FromSecureString(this.secureLastPassword); }
			set { this.secureLastPassword = StringUtils.ToSecureString(value); }
		}

		public string LastUserName { get; set; }

		/// <summary>
		/// Forwards to the current web client. It reads false and ignores writes while no client
		/// exists, and PrepareLogin resets it to false.
		/// </summary>
		public bool UserCanceled
		{
			get
			{
				if (this.webClient == null)
				{
					return false;
				}

				return this.webClient.UserCanceled;
			}
			set
			{
				if (this.webClient != null)
				{
					this.webClient.UserCanceled = value;
				}
			}
		}

		/// <summary>
		/// Returns the field without logging in, for calls that must work without a session; each
		/// caller runs PrepareLogin first so that the field is set.
		/// </summary>
		private CloudWebClient AnonymousWebClient
		{
			get { return this.webClient; }
		}

		/// <summary>
		/// Shared by every call on this instance; PrepareLogin creates it and ResetWebClient clears
		/// it.
		/// </summary>
		private CloudWebClient webClient { get; set; }

		/// <summary>
		/// Logs in on every read before handing out the client, so each ExecuteAction call, and
		/// each retry, goes through the bound source's Login first.
		/// </summary>
		private CloudWebClient WebClient
		{
			get
			{
				// Allows three attempts (i = 2, 1, 0). LicenseException and LoginRejectedException
				// are retried until i reaches 0; any other exception propagates at once.
				for (int i = 2; i >= 0; i--)
				{
					try
					{
						this.Login();

						if (this.UserCanceled)
						{
							// A cancel during login aborts with GoOfflineException while the data
							// source is going online, and with DataSourceException otherwise.
							throw this.DataSource.IsGoingOnline ? (Exception)new GoOfflineException() : new DataSourceException();
						}

						// Login is expected to leave webClient set; if it is still null the loop
						// tries again.
						if (this.webClient != null)
						{
							return this.webClient;
						}

					}
					catch (Exception ex)
					{
						if ((ex is LicenseException || ex is LoginRejectedException) && i != 0)
						{
							continue;
						}
						throw;
					}
				}
				// Reached only when all three logins finished without an exception but left no web
				// client.
				Logger.HandleError(Language.WebApiCouldNotRetrievewebClient, DebugLevel.Error, false);

				throw new DataSourceException();
			}
		}

		private static string KeyA = "KEY_A_PLACEHOLDER";
		private static string KeyB = "KEY_B_PLACEHOLDER";
		private static string KeyC = "KEY_C_PLACEHOLDER";
		private static string KeyD = "KEY_D_PLACEHOLDER";
		private static string ApiRoute = "/api/";
		/// <summary>
		/// Set by Login. While it is true, ExecuteAction treats an InvalidSession result and a
		/// license error as retryable.
		/// </summary>
		private bool isLogged;
		private SecureString secureLastPassword;

		/// <summary>
		/// Runs only on a cloud-bound instance and passes false so that web errors are retried. A
		/// data-source-bound instance gets NoAction without contacting the server, like the other
		/// gated operations.
		/// </summary>
		public BaseResultEntity AddCustomInstaller(RDMOCustomInstaller customInstaller, byte[] data)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.AddCustomInstaller(customInstaller, data), false);   
			}

			return new SaveInfoEntity(SaveResult.NoAction);
		}

		public BaseResultEntity AddLogEntry(LogEntryEntity logEntry)
		{
			return this.ExecuteAction(() => this.WebClient.AddLogEntry(logEntry));
		}

		public RDMOApplyLicenseResult ApplyLicense(string serial)
		{
			return this.ExecuteAction(() => this.WebClient.ApplyLicense(serial)).Data;      
		}

		public BaseResultEntity ChangePassword(string oldPassword, string newPassword)
		{
			return this.ExecuteAction(() => this.WebClient.ChangePassword(oldPassword, newPassword));
		}

		public BaseResultEntity ChangeSecurityProvider(ConnectionInfoEntity[] connectionInfos, DataSourceSettingsEntity dataSourceSettings)
		{
			return this.ExecuteAction(() => this.WebClient.ChangeSecurityProvider(connectionInfos, dataSourceSettings));
		}

		/// <summary>
		/// Uses the anonymous client because no account exists yet. Any exception is logged and
		/// reported as GeneralError, which is also what a data-source-bound instance returns.
		/// </summary>
		public RDMOCreateAccountResult CreateAccount(RDMOCreateAccountInfo accountInfo)
		{
			if (this.DataSource == null)
			{
				this.PrepareLogin();
				try
				{
					return this.AnonymousWebClient.CreateAccount(accountInfo).Data;    
				}
				catch (Exception ex)
				{
					Logger.HandleError(ex);
					return RDMOCreateAccountResult.GeneralError;
				}
			}

			return RDMOCreateAccountResult.GeneralError;
		}

		public BaseResultEntity DeleteAttachment(AttachmentItem attachment)
		{
			return this.ExecuteAction(() => this.WebClient.DeleteAttachment(attachment));
		}

		public BaseResultEntity DeleteBackup(string dataSourceName)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.DeleteBackup(dataSourceName), false);   
			}

			return new DeleteInfoEntity();
		}

		public BaseResultEntity DeleteBackupHistory(string dataSourceName, int historyId)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.DeleteBackupHistory(dataSourceName, historyId), false);   
			}

			return new DeleteInfoEntity();
		}

		/// <summary>
		/// Sends the ID as a string and reports true only for SaveResult.Success; any other result,
		/// NoAction included, gives false.
		/// </summary>
		public bool DeleteConnection(Connection connection)
		{
			var result = this.ExecuteAction(() => this.WebClient.DeleteConnection(connection.ID.ToString()));
			if (result.Result == SaveResult.Success)
			{
				return true;
			}

			return false;
		}

		public BaseResultEntity DeleteCustomInstaller(string customInstallerID)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.DeleteCustomInstaller(customInstallerID), false);   
			}

			return new DeleteInfoEntity();
		}

		public BaseResultEntity DeleteGroupInfo(Guid securityGroupId)
		{
			return this.ExecuteAction(() => this.WebClient.DeleteGroupInfo(securityGroupId));
		}

		/// <summary>
		/// The returned entity is not inspected, so failures reach the caller only as exceptions
		/// from ExecuteAction.
		/// </summary>
		public void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date)
		{
			var result = this.ExecuteAction(() => this.WebClient.DeleteHistory(connectionID, historyID, date));
		}

		public BaseResultEntity DeleteUserInfo(Guid id)
		{
			return this.ExecuteAction(() => this.WebClient.DeleteUserInfo(id));
		}

		public BaseResultEntity DeleteUserLicense(string userLicenseID)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.DeleteUserLicense(userLicenseID), false);   
			}

			return new DeleteInfoEntity();
		}

		public AccountInfoEntity GetAccountInfo()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetAccountInfo(), false).Data;  
			}

			return null;
		}

		public byte[] GetAttachmentDocument(string connectionID, string attachmentID)
		{
			return this.ExecuteAction(() => this.WebClient.GetAttachmentDocument(connectionID, attachmentID)).Data;
		}

		public AttachmentItem[] GetAttachments(string connectionID)
		{
			return this.ExecuteAction(() => this.WebClient.GetAttachments(connectionID)).Data;
		}

		public string[] GetBackupDataSources()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetBackupDataSources(), false).Data;   
			}

			return null;
		}

		public RDMOBackupHistory[] GetBackupHistory(string dataSourceName)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetBackupHistory(dataSourceName), false).Data;   
			}

			return null;
		}

		public CacheValues GetConnectionCacheIDAndVersion()
		{
			// Requires ConnectionService2.CurrentDataSource to be an RDMOConnectionDataSource; the
			// cast throws otherwise, and that exception is raised inside the action.
			return this.ExecuteAction(() => this.WebClient.GetConnectionCacheIDAndVersion(((RDMOConnectionDataSource)ConnectionService2.CurrentDataSource).DataSourceID)).Data;
		}

		public string GetConnectionOverridesHash()
		{
			return this.ExecuteAction(() => this.WebClient.GetConnectionOverridesHash()).Data;
		}

		public ConnectionInfosEntity GetConnectionsEx(byte[] version)
		{
			return this.ExecuteAction(() => this.WebClient.GetConnectionsEx(version)).Data;
		}

		public string GetCustomInstallerExeFileUrl(string customInstallerID)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetCustomInstallerExeFileUrl(customInstallerID), false).Data;   
			}

			return null;
		}

		public string GetCustomInstallerMsiFileUrl(string customInstallerID)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetCustomInstallerMsiFileUrl(customInstallerID), false).Data;   
			}

			return null;
		}

		public RDMOCustomInstaller[] GetCustomInstallers()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetCustomInstallers(), false).Data;   
			}

			return null;
		}

		public RDMOCustomInstaller[] GetCustomInstallersPvm()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetCustomInstallersPvm(), false).Data; 
			}

			return null;
		}

		public RDMOCustomInstallerTemplate[] GetCustomInstallerTemplates()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetCustomInstallerTemplates(), false).Data;  
			}

			return null;
		}

		public RDMOCustomInstallerTemplate[] GetCustomInstallerTemplatesPvm()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetCustomInstallerTemplatesPvm(), false).Data;   
			}

			return null;
		}

		public RDMODataSourceDetailInfo GetDataSourceDetailInfo()
		{
			return this.ExecuteAction(() => this.WebClient.GetDataSourceDetailInfo()).Data;
		}

		public DataSourceInfoEntity GetDataSourceInfo()
		{
			return this.ExecuteAction(() => this.WebClient.GetDataSourceInfo()).Data;
		}

		/// <summary>
		/// Sends the given credentials rather than the stored ones. Passing false marks the call as
		/// not tied to a data source, so a web failure leads to a retry instead of a
		/// DataSourceException.
		/// </summary>
		public RDMODataSourceInfo[] GetDataSources(string loggedUserName, string loggedPassword)
		{
			return this.ExecuteAction(() => this.WebClient.GetDataSources(loggedUserName, loggedPassword), false).Data;
		}

		public RDMODataSourceSettings GetDataSourceSettingsAndConnectionsEx(byte[] version)
		{
			return this.ExecuteAction(() => this.WebClient.GetDataSourceSettingsAndConnectionsEx(version)).Data;
		}

		public string GetDriveConnectionsFileUrl(string fileName)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetDriveConnectionsFileUrl(fileName)).Data;   
			}

			return null;
		}

		/// <summary>
		/// Both branches make the same call and differ only in the isDataSourceRelated flag. On a
		/// cloud-bound instance, therefore, any web error other than the handled ones is retried.
		/// </summary>
		public RDMODriveDataSourceInfo[] GetDriveDataSources()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetDriveDataSources(), false).Data; 
			}
			else
			{
				return this.ExecuteAction(() => this.WebClient.GetDriveDataSources(), true).Data;
			}
		}

		public string GetEmbeddedAttachment(string connectionID, string privateSubType)
		{
			return this.ExecuteAction(() => this.WebClient.GetEmbeddedAttachment(connectionID, privateSubType)).Data;
		}

		public GroupInfoEntity[] GetGroupInfos()
		{
			return this.ExecuteAction(() => this.WebClient.GetGroupInfos()).Data;
		}

		public GroupInfoEntity[] GetGroupInfosByUserInfoId(Guid userInfoId)
		{
			return this.ExecuteAction(() => this.WebClient.GetGroupInfosByUserInfoId(userInfoId)).Data;
		}

		public string[] GetGroupNames()
		{
			return this.ExecuteAction(() => this.WebClient.GetGroupNames()).Data;
		}

		public ConnectionHistoryEntity[] GetHistory(Guid connectionID)
		{
			return this.ExecuteAction(() => this.WebClient.GetHistory(connectionID)).Data;
		}

		public string GetHistoryData(Guid connectionID, Int32 historyID)
		{
			return this.ExecuteAction(() => this.WebClient.GetHistoryData(connectionID, historyID)).Data;
		}

		public ConnectionHistoryEntity[] GetHistoryDeleted()
		{
			return this.ExecuteAction(() => this.WebClient.GetHistoryDeleted()).Data;
		}

		public LogEntriesEntity GetLogEntries(LogFilterEntity logFilter)
		{
			return this.ExecuteAction(() => this.WebClient.GetLogEntries(logFilter)).Data;
		}

		public string[] GetMachineNames()
		{
			return this.ExecuteAction(() => this.WebClient.GetMachineNames()).Data;
		}

		public byte[] GetMaxSessionVersion()
		{
			return this.ExecuteAction(() => this.WebClient.GetMaxSessionVersion(DataSourceManager.CurrentDataSourceId)).Data;
		}

		public DataTable GetOpenedConnectionInfo(Guid connectionID)
		{
			// Converts the ConnectionLogEntity list into a DataTable; GetOpenedConnections below
			// does the same for all opened connections.
			return DataSetUtils.ConvertListToDataTable<ConnectionLogEntity>(this.ExecuteAction(() => this.WebClient.GetOpenedConnectionInfo(connectionID)).Data);
		}

		public DataTable GetOpenedConnections()
		{
			return DataSetUtils.ConvertListToDataTable<ConnectionLogEntity>(this.ExecuteAction(() => this.WebClient.GetOpenedConnections()).Data);
		}

		public AttachmentItem[] GetPrivateAttachments(string connectionID, PrivateAttachmentType privateSubType)
		{
			return this.ExecuteAction(() => this.WebClient.GetPrivateAttachments(connectionID, privateSubType)).Data;
		}

		public UserEntity GetUser(Guid userId)
		{
			return this.ExecuteAction(() => this.WebClient.GetUser(userId)).Data;
		}

		public Guid[] GetUserGroupInfos(Guid userInfoId)
		{
			return this.ExecuteAction(() => this.WebClient.GetUserGroupInfos(userInfoId)).Data;
		}

		public RDMOUserLicense[] GetUserLicenses()
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.GetUserLicenses(), false).Data;   
			}

			return null;
		}

		public string[] GetUserNames()
		{
			return this.ExecuteAction(() => this.WebClient.GetUserNames()).Data;
		}

		public UserEntity[] GetUsers()
		{
			return this.ExecuteAction(() => this.WebClient.GetUsers()).Data;
		}

		public bool IsMaximumUserReached()
		{
			return this.ExecuteAction(() => this.WebClient.IsMaximumUserReached()).Data;
		}

		public void KeepAlive()
		{
			// The lambda returns null, so ExecuteAction returns null right after the call. Silent
			// mode logs a web error through Logger.HandleError instead of turning a retryable one
			// into a DataSourceException.
			var res = this.ExecuteAction<InfoDataEntity<bool>>(() =>
										{
											this.WebClient.KeepAlive();
											return null;
										}, true, ExecuteActionLogMode.Silent);
		}

		/// <summary>
		/// Performs an explicit login and returns the server's login entity. Both an untrusted
		/// certificate and an empty reply are reported as IncorrectUrl.
		/// </summary>
		public RDMOLoginEntity Login(string userName, string password, string datasourceID)
		{
			this.LastUserName = userName;
			this.LastPassword = password;
			this.LastDataSourceID = datasourceID;

			// Creates the web client if needed and clears any earlier cancel before the
			// certificate check.
			this.PrepareLogin();

			var param = new RDMOLoginParameters();

			param.DataSourceID = datasourceID;
			param.Password = password;

			// A refused or failed certificate check stops the login before any credentials leave
			// the machine.
			if (!this.CheckCloudCertificate())
			{
				this.isLogged = false;
				return new RDMOLoginEntity(){Result = RDMOLoginResult.IncorrectUrl};
			}

			// The user name is passed separately; the parameters carry only the data source ID and
			// the password.
			var login = this.webClient.Login(userName, param);

			if (login.Data == null)
			{
				this.isLogged = false;
				return new RDMOLoginEntity() { Result = RDMOLoginResult.IncorrectUrl };
			}

			var res = login.Data;
			// NotActiveUser also counts as logged in, so ExecuteAction's session and license
			// retries apply to that user too.
			this.isLogged = res.Result == RDMOLoginResult.Success || res.Result == RDMOLoginResult.NotActiveUser;
			return res;
		}

		public void PersistHeader(RDMOLoginEntity rdmoLoginInfo)
		{
			
		}

		public void PrepareLogin()
		{
			if (this.webClient == null)
			{
				if (this.Cloud != null)
				{
					this.webClient = new CloudWebClient(this.Cloud.Server + ApiRoute);
				}
				else if (this.DataSource != null && !this.DataSource.IsLogged)
				{
					this.webClient = new CloudWebClient(this.DataSource.Server + ApiRoute);
				}
				else
				{
					this.webClient = new CloudWebClient(OptionManager.CurrentOption.RDMOUrl + ApiRoute);
				}
			}

			this.UserCanceled = false;
		}

		/// <summary>
		/// Drops the client so that the next PrepareLogin rebuilds it from the current base URL.
		/// Until then, UserCanceled reads false and the WebClient getter keeps looping.
		/// </summary>
		public void ResetWebClient()
		{
			this.webClient = null;
		}

		public byte[] RestoreBackupHistory(string dataSourceName, int id)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.RestoreBackupHistory(dataSourceName, id), false).Data;   
			}

			return null;
		}

		public BaseResultEntity SaveAccount(SaveAccountInfoEntity accountInfo)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.SaveAccount(accountInfo), false); 
			}

			return new SaveInfoEntity(SaveResult.NoAction);
		}

		public BaseResultEntity SaveAttachment(AttachmentItem attachment)
		{
			return this.ExecuteAction(() => this.WebClient.SaveAttachment(attachment));
		}

		public BaseResultEntity SaveAttachmentDocument(string connectionID, string attachmentID, byte[] data)
		{
			return this.ExecuteAction(() => this.WebClient.SaveAttachmentDocument(connectionID, attachmentID, data));
		}

		public RDMOSaveBackupResult SaveBackupHistory(RDMOSaveBackupInfo parameter, byte[] data)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.SaveBackupHistory(parameter, data), false).Data; 
			}

			return RDMOSaveBackupResult.NoAction;
		}

		public RDMOSaveBackupResult SaveBackupHistoryNote(string dataSourceName, int historyId, string note)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.SaveBackupHistoryNote(dataSourceName, historyId, note), false).Data;  
			}

			return RDMOSaveBackupResult.NoAction;
		}

		public BaseResultEntity SaveConnection(ConnectionInfoEntity connection)
		{
			return this.ExecuteAction(() => this.WebClient.SaveConnection(connection));
		}

		public BaseResultEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connectionOverride)
		{
			return this.ExecuteAction(() => this.WebClient.SaveConnectionOverride(connectionOverride));
		}

		public BaseResultEntity SaveConnections(ConnectionInfoEntity[] connectionInfos)
		{
			return this.ExecuteAction(() => this.WebClient.SaveConnections(connectionInfos));
		}

		public BaseResultEntity SaveDataSourceSettings(DataSourceSettingsEntity dataSourceSettings)
		{
			return this.ExecuteAction(() => this.WebClient.SaveDataSourceSettings(dataSourceSettings));
		}

		public BaseResultEntity SaveGroupInfo(string originalName, GroupInfoEntity groupInfo)
		{
			return this.ExecuteAction(() => this.WebClient.SaveGroupInfo(originalName, groupInfo));
		}

		public BaseResultEntity SaveUser(UserEntity user)
		{
			return this.ExecuteAction(() => this.WebClient.SaveUser(user));
		}

		public BaseResultEntity SaveUserLicense(RDMOUserLicense userLicense)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.SaveUserLicense(userLicense)); 
			}

			return new SaveInfoEntity(SaveResult.NoAction);
		}

		public BaseResultEntity SaveUserSettings(string xml)
		{
			return this.ExecuteAction(() => this.WebClient.SaveUserSettings(xml));
		}

		public void SendErrorMessage(string companyName, string email, string message, string errorMessage, string productInfo)
		{
			if (this.DataSource == null)
			{
				// can be called while being not logged in

				this.PrepareLogin();

				// Does nothing on a data-source-bound instance. It is not wrapped in
				// ExecuteAction, so exceptions reach the caller directly.
				this.AnonymousWebClient.SendErrorMessage(companyName, email, message, errorMessage, productInfo);
			}
		}

		public void SendSupportMessage(string companyName, string email, string subject, string message, string messageDetail, string productInfo, List<RDMOEmailAttachment> attachments = null)
		{
			if (this.DataSource == null)
			{
				// can be called while being not logged in

				this.PrepareLogin();

				// Attaches a key freshly generated by GetKey. A null attachment list is sent as
				// null rather than as an empty array.
				this.AnonymousWebClient.SendSupportMessageWithAttachement(GetKey(), companyName, email, subject, message, messageDetail, productInfo, attachments == null ? null : attachments.ToArray());
			}
		}

		public RDMOSaveBackupResult StarBackupHistory(string dataSourceName, int historyId, bool star)
		{
			if (this.DataSource == null)
			{
				return this.ExecuteAction(() => this.WebClient.StarBackupHistory(dataSourceName, historyId, star), false).Data;
			}

			return RDMOSaveBackupResult.NoAction;
		}

		public void TruncateHistory(DateTime date)
		{
			var result = this.ExecuteAction(() => this.WebClient.TruncateHistory(date));
		}

		public BaseResultEntity UpdateLogEntry3(LogEntryEntity logEntry)
		{
			return this.ExecuteAction(() => this.WebClient.UpdateLogEntry3(logEntry));
		}

		public BaseResultEntity UpdateLogEntry4(Guid logEntryId, DateTime endDateTime, string closePrompt)
		{
			return this.ExecuteAction(() => this.WebClient.UpdateLogEntry4(logEntryId, endDateTime, closePrompt));
		}

		/// <summary>
		/// Encrypts with a key built from two reversed resource strings and a third one, joined by
		/// slashes.
		/// </summary>
		private static string Encrypt(string text)
		{
			return EncryptionUtils.Encrypt(text, StringUtils.Reverse(ResourceStrings.CN) + "/"
																+ StringUtils.Reverse(ResourceStrings.API) + "/" 
																+ ResourceStrings.api);
		}

		private static string GetKey()
		{
			// Fills ErrorMessageKeyFormat with 16 characters starting at index 1 of one new GUID
			// string and 9 characters starting at index 13 of another, so each call encrypts a
			// different text.
			return Encrypt(string.Format(ResourceStrings.ErrorMessageKeyFormat, Guid.NewGuid().ToString().Substring(1, 16), Guid.NewGuid().ToString().Substring(13, 9)));
		}

		/// <summary>
		/// Chooses the base URL with the same precedence as PrepareLogin, but without the API
		/// route, and hands it to EvaluateCloudCertificate, which may prompt the user.
		/// </summary>
		private bool CheckCloudCertificate()
		{
			string baseUrl;

			if (this.Cloud != null)
			{
				baseUrl = this.Cloud.Server;
			}
			else if (this.DataSource != null && !this.DataSource.IsLogged)
			{
				baseUrl = this.DataSource.Server;
			}
			else
			{
				baseUrl = OptionManager.CurrentOption.RDMOUrl;
			}

			return EvaluateCloudCertificate(baseUrl);
		}

		/// <summary>
		/// Runs the action once and maps failures. Invalid sessions, license errors, 401 replies,
		/// failures of calls not tied to a data source and unexpected exceptions get at most one
		/// RetryAction. DataSourceException passes through, and a 503 on a data-source call becomes
		/// a MaintenanceException. A canceled user gets default(T).
		/// </summary>
		private T ExecuteAction<T>(ExecuteActionDelegate<T> action, bool isDataSourceRelated = true, ExecuteActionLogMode logMode = ExecuteActionLogMode.Warning) where T : BaseResultEntity
		{
			if (this.UserCanceled)
			{
				return default(T);
			}

			string label = ResourceStrings.WebClientAction;

			// The delegate's method name is added to the profiler label only with detailed
			// logging, because extracting it uses reflection.
			if (Profiler.IsDetailedLogging)
			{
				label = string.Format(ResourceStrings.WebClientActionFormat, label, ReflectionUtils.ExtractDelegateMethodName(action));
			}

			using (Profiler.Begin(label, true, ProfilerLevel.Verbose))
			{
				try
				{
					// The action reads WebClient, so login failures raised by that getter also
					// land in the catch blocks below.
					var info = action.Invoke();
					if (info == null)
					{
						return null;
					}

					// An expired session is retried only after a successful login; before that,
					// the InvalidSession result is returned as it is.
					if (this.isLogged)
					{
						if (info.Result == SaveResult.InvalidSession)
						{
							return this.RetryAction(action, label);
						}
					}

					// A license error is fatal before login and retried after it, since
					// RetryAction logs off and the next WebClient read logs in again.
					if (info.ErrorMessage == ResourceStrings.LicenseError)
					{
						if (!this.isLogged)
						{
							throw new DataSourceException();
						}

						return this.RetryAction(action, label);
					}
					return info;    
				}
				catch (DataSourceException)
				{
					throw;
				}
				catch (WebException ex)
				{
					// A 401 always gets one retry. A call not tied to a data source retries on any
					// web error before the log mode is considered.
					var response = ex.Response as HttpWebResponse;
					if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
					{
						return this.RetryAction(action, label);
					}
					else if (!isDataSourceRelated)
					{
						return this.RetryAction(action, label);
					}

					// In Warning mode, a retryable error becomes a DataSourceException at once.
					// Silent mode only logs it and continues.
					switch (logMode)
					{
						case ExecuteActionLogMode.Warning:
							if (Logger.IsRetryable(ex))
							{
								throw new DataSourceException(ex.Message);
							}
							break;
						case ExecuteActionLogMode.Silent:
							Logger.HandleError(ex);
							break;
					}

					// Reached for data-source calls that were not rethrown above. A 503 becomes a
					// MaintenanceException; any other error gets one retry, and that retry's
					// exceptions escape this try.
					if (response != null && response.StatusCode == HttpStatusCode.ServiceUnavailable)
					{
						throw new MaintenanceException(ex.Message);
					}

					return this.RetryAction(action, label);
				}
				catch (Exception ex)
				{
					if (!this.UserCanceled)
					{
						bool logged = Logger.IsRetryable(ex);
					}

					Thread.Sleep(300);
				}

				if (this.UserCanceled)
				{
					return default(T);
				}

				// The second attempt maps its errors again: DataSourceException passes through,
				// and a 503 on a data-source call becomes a MaintenanceException.
				try
				{
					return this.RetryAction(action, label);
				}
				catch (DataSourceException)
				{
					throw;
				}
				catch (WebException ex)
				{
					var response = ex.Response as HttpWebResponse;
					if (response != null && isDataSourceRelated && response.StatusCode == HttpStatusCode.ServiceUnavailable)
					{
						throw new MaintenanceException(ex.Message);
					}
					throw;
				}
				catch
				{
					if (this.UserCanceled)
					{
						return default(T);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Delegates to the bound source. DataSource wins if both are set, and nothing happens if
		/// neither is.
		/// </summary>
		private void Login()
		{
			if (this.DataSource != null)
			{
				this.DataSource.Login();
			}
			else if (this.Cloud != null)
			{
				this.Cloud.Login();
			}
		}

		/// <summary>
		/// RetryAction calls this so that the retried action logs in again when it reads WebClient.
		/// </summary>
		private void Logoff()
		{
			if (this.DataSource != null)
			{
				this.DataSource.Logoff(false);
			}
			else if (this.Cloud != null)
			{
				this.Cloud.Logoff(false);
			}
		}

		/// <summary>
		/// Waits 300 ms, logs off and runs the action once more. A null result is returned as null,
		/// and a second InvalidSession is fatal rather than retried.
		/// </summary>
		private T RetryAction<T>(ExecuteActionDelegate<T> action, string label) where T : BaseResultEntity
		{
			Thread.Sleep(300);

			ProductInfo.Reset2();

			this.Logoff();

			using (Profiler.Begin(label + "_retrying", true, ProfilerLevel.Verbose))
			{
				var res = action.Invoke();
				if (res == null)
				{
					return null;
				}
				else if (res.Result == SaveResult.InvalidSession)
				{
					// The session expired even after a fresh login, so the caller gets a
					// DataSourceException instead of another attempt.
					throw new DataSourceException();
				}
				else
				{
					return res;
				}
			}
		}

		/// <summary>
		/// Shared state between EvaluateCloudCertificate and its connection delegate. Result starts
		/// at NoCertificate, Trust holds the server trust from a challenge, and Error holds a
		/// connection failure.
		/// </summary>
		private sealed class Evaluation
		{

			public enum EvaluationResult
			{
				TrustedCertificate,
				UntrustedCertificate,
				NoCertificate,
				ConnectionError,
			}

			private EvaluationResult result = EvaluationResult.NoCertificate;

			public Evaluation()
			{
			}

			public NSError Error { get; set; }

			public EvaluationResult Result
			{
				get { return result; }
				set { result = value; }
			}

			public SecTrust Trust { get; set; }
		}

		/// <summary>
		/// Evaluation delegate
		/// </summary>
		private sealed class EvaludationDelegate : NSUrlConnectionDataDelegate
		{
			private readonly Evaluation evaluation;
			private readonly ManualResetEvent resetEvent;

			/// <summary>
			/// Shares the event and the evaluation with EvaluateCloudCertificate; every callback
			/// sets the event, so the waiting thread wakes on the first one.
			/// </summary>
			public EvaludationDelegate(ManualResetEvent resetEvent, Evaluation evaluation)
			{
				this.resetEvent = resetEvent;
				this.evaluation = evaluation;
			}

			/// <summary>
			/// An HTTPS response with no earlier challenge verdict counts as trusted. A plain HTTP
			/// response leaves NoCertificate, and the user is asked.
			/// </summary>
			public override void ReceivedResponse(NSUrlConnection connection, NSUrlResponse response)
			{
				if (this.evaluation.Result == Evaluation.EvaluationResult.NoCertificate && response != null && response.Url != null && string.Equals(response.Url.Scheme, "https", StringComparison.OrdinalIgnoreCase))
				{
					this.evaluation.Result = Evaluation.EvaluationResult.TrustedCertificate;
				}
				this.resetEvent.Set();
			}

			/// <summary>
			/// Overwrites any earlier verdict, so a failure after a challenge is reported as
			/// ConnectionError.
			/// </summary>
			public override void FailedWithError(NSUrlConnection connection, NSError error)
			{
				this.evaluation.Result = Evaluation.EvaluationResult.ConnectionError;
				this.evaluation.Error = error;
				this.resetEvent.Set();
			}

			/// <summary>
			/// Only server-trust challenges are judged. Other authentication methods, or a missing
			/// trust object, leave the result unchanged.
			/// </summary>
			public override void WillSendRequestForAuthenticationChallenge(NSUrlConnection connection, NSUrlAuthenticationChallenge challenge)
			{
				try
				{
					if (challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
					{
						this.evaluation.Trust = challenge.ProtectionSpace.ServerSecTrust;
						if (this.evaluation.Trust != null)
						{
							var result = this.evaluation.Trust.Evaluate();
							// Proceed and Unspecified both count as trusted; any other evaluation
							// result marks the certificate untrusted.
							if (result == SecTrustResult.Proceed || result == SecTrustResult.Unspecified)
							{
								this.evaluation.Result = Evaluation.EvaluationResult.TrustedCertificate;
								return;
							}
							this.evaluation.Result = Evaluation.EvaluationResult.UntrustedCertificate;
						}
					}
				}
				finally
				{
					// Runs on every path, the early return included, so the waiting thread is
					// released after the challenge.
					this.resetEvent.Set();  
				}
			}
		}

		/// <summary>
		/// Declared covariant so a lambda returning a derived result entity fits where a base
		/// result type is expected.
		/// </summary>
		private delegate T ExecuteActionDelegate<out T>() where T : BaseResultEntity;

		/// <summary>
		/// Probes the base URL with a native connection and turns the outcome into a yes or no,
		/// asking the user for untrusted or missing certificates and reporting connection errors.
		/// </summary>
		private bool EvaluateCloudCertificate(string baseUrl)
		{
			var resetEvent = new ManualResetEvent(false);

			var evaluation = new Evaluation();

			// Created without starting immediately so that the delegate queue can be set first.
			// The callbacks then run on their own operation queue rather than on the blocked
			// calling thread.
			NSUrlConnection testConnection = new NSUrlConnection(new NSUrlRequest(new NSUrl(baseUrl)), new EvaludationDelegate(resetEvent, evaluation), false);
			testConnection.SetDelegateQueue(new NSOperationQueue());
			testConnection.Start();
			// Waits up to 60000 ms (60 s) for the first callback. If none comes, Result is still
			// NoCertificate, and the user is asked whether to continue.
			bool picked = resetEvent.WaitOne(60000);
			// Stops the probe once a verdict exists, or once the wait has timed out.
			testConnection.Cancel();

			switch (evaluation.Result)
			{
				case Evaluation.EvaluationResult.UntrustedCertificate:
					var certificatePanel = CertificateTrustPanel.SharedCertificateTrustPanel;
					certificatePanel.AlternateButtonTitle = LabelSource.butCancel;
					// Continues only when the trust panel returns 1; the alternate button is
					// relabelled as Cancel.
					return certificatePanel.RunModal(evaluation.Trust.Handle, string.Format(LabelSource.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, baseUrl)) == 1;
				case Evaluation.EvaluationResult.NoCertificate:
					// Only an explicit No stops the login; any other answer falls through to true.
					if (Diagnostics2.Dialogs.Question(string.Format(LabelSource.lblTheCertificateForXCouldntBeFoundDoYouWantToContinue, baseUrl)) == DialogResult.No)
					{
						return false;
					}
					break;
				case Evaluation.EvaluationResult.ConnectionError:
					string errorDescription = string.Empty;
					if (evaluation.Error != null)
					{
						errorDescription = evaluation.Error.LocalizedDescription;
					}
					// Shows the native error description, or an empty one when no NSError was
					// kept, and refuses the login.
					bool ok = Diagnostics2.Dialogs.LogError(Messages.FailedToConnectToDaldevelCloud, errorDescription, false);
					return false;
			}

			// Reached for TrustedCertificate and for a missing certificate that the user accepted.
			return true;
		}
	}
}
