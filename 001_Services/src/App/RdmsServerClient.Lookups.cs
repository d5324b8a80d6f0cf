namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Connections;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// The reads of the server client run through a lookup object or a query method: each one is a call of the
	/// web API named after the client method, its arguments in order.
	/// </summary>
	public sealed partial class RdmsServerClient
	{
		/// <summary>Whether the session on the server is opened.</summary>
		private InfoDataEntity<bool> QueryFlag() => this.Probe<InfoDataEntity<bool>>("GetFlag");

		/// <summary>The user groups.</summary>
		private InfoMultipleDataEntity<GroupInfoEntity> QueryAllGroups() => this.Invoke<InfoMultipleDataEntity<GroupInfoEntity>>("GetAllGroups", new object[0]);

		/// <summary>The names of the entries.</summary>
		private InfoMultipleDataEntity<string> QueryAllNames() => this.Invoke<InfoMultipleDataEntity<string>>("GetAllNames", new object[0]);

		/// <summary>The history of every entry.</summary>
		private InfoMultipleDataEntity<ConnectionHistoryEntity> QueryAllConnectionHistory() => this.Invoke<InfoMultipleDataEntity<ConnectionHistoryEntity>>("GetAllConnectionHistory", new object[0]);

		/// <summary>The names of the entries in the connection log.</summary>
		private InfoMultipleDataEntity<string> QueryLogNames() => this.Invoke<InfoMultipleDataEntity<string>>("GetLogNames", new object[0]);

		/// <summary>The names of the hosts of the entries.</summary>
		private InfoMultipleDataEntity<string> QueryServerNames() => this.Invoke<InfoMultipleDataEntity<string>>("GetServerNames", new object[0]);

		/// <summary>The names of the folders.</summary>
		private InfoMultipleDataEntity<string> QueryFolderNames() => this.Invoke<InfoMultipleDataEntity<string>>("GetFolderNames", new object[0]);

		/// <summary>The whole connection log.</summary>
		private InfoMultipleDataEntity<ConnectionLogEntity> QueryAllConnectionLogs() => this.Invoke<InfoMultipleDataEntity<ConnectionLogEntity>>("GetAllConnectionLogs", new object[0]);

		/// <summary>The name of the server.</summary>
		private InfoDataEntity<string> QuerySingleInfoData() => this.Invoke<InfoDataEntity<string>>("GetSingleInfoData", new object[0]);

		/// <summary>The default value of the server.</summary>
		private InfoDataEntity<string> QueryDefaultInfo() => this.Invoke<InfoDataEntity<string>>("GetDefaultInfo", new object[0]);

		/// <summary>The repositories.</summary>
		private InfoMultipleDataEntity<RepositoryEntity> QueryRepositories() => this.Invoke<InfoMultipleDataEntity<RepositoryEntity>>("GetRepositories", new object[0]);

		/// <summary>The roles.</summary>
		private InfoMultipleDataEntity<RoleEntity> QueryRoles() => this.Invoke<InfoMultipleDataEntity<RoleEntity>>("GetRoles", new object[0]);

		/// <summary>The public keys of the server.</summary>
		private InfoMultipleDataEntity<byte[]> QueryAllBinaryBlobs() => this.Invoke<InfoMultipleDataEntity<byte[]>>("GetAllBinaryBlobs", new object[0]);

		/// <summary>
		/// Reads the value of a private attachment of an entry.
		/// </summary>
		internal sealed class PasswordLookupContext
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The entry.</summary>
			public string id;

			/// <summary>The kind of attachment.</summary>
			public PrivateAttachmentType attachmentType;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<string> Query() => this.Owner.Invoke<InfoDataEntity<string>>("GetPrivateAttachmentValue", new object[] { this.id, this.attachmentType });
		}

		/// <summary>
		/// Reads the history of a user group.
		/// </summary>
		internal sealed class GroupHistoryLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The group.</summary>
			public Guid groupId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<GroupInfoHistoryEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<GroupInfoHistoryEntity>>("GetGroupHistory", new object[] { this.groupId });
		}

		/// <summary>
		/// Reads an indexed value of the server.
		/// </summary>
		internal sealed class PageLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The index.</summary>
			public int index;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<string> Query() => this.Owner.Invoke<InfoDataEntity<string>>("GetIndexedInfo", new object[] { this.index });
		}

		/// <summary>
		/// Reads the user groups under a group.
		/// </summary>
		internal sealed class GroupLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The parent group.</summary>
			public Guid parentGroupId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<GroupInfoEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<GroupInfoEntity>>("GetChildGroups", new object[] { this.parentGroupId });
		}

		/// <summary>
		/// Reads the handbook pages matching a filter.
		/// </summary>
		internal sealed class HandbookLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The filter.</summary>
			public string filter;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<ConnectionHandbookPage> Query() => this.Owner.Invoke<InfoMultipleDataEntity<ConnectionHandbookPage>>("GetHandbookPages", new object[] { this.filter });
		}

		/// <summary>
		/// Reads the history of an entry.
		/// </summary>
		internal sealed class ConnectionHistoryLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The entry.</summary>
			public Guid id;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<ConnectionHistoryEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<ConnectionHistoryEntity>>("GetConnectionHistory", new object[] { this.id });
		}

		/// <summary>
		/// Reads a version of an entry from its history.
		/// </summary>
		internal sealed class HistoryFieldLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The entry.</summary>
			public Guid id;

			/// <summary>The version.</summary>
			public int index;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<string> Query() => this.Owner.Invoke<InfoDataEntity<string>>("GetHistoryField", new object[] { this.id, this.index });
		}

		/// <summary>
		/// Reads the state (check-out) of an entry.
		/// </summary>
		internal sealed class ConnectionStateLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The entry.</summary>
			public Guid id;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<ConnectionStateInformationDetail> Query() => this.Owner.Invoke<InfoDataEntity<ConnectionStateInformationDetail>>("GetConnectionState", new object[] { this.id });
		}

		/// <summary>
		/// Reads the connection logs matching a filter.
		/// </summary>
		internal sealed class ConnectionLogLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The filter.</summary>
			public LogFilterEntity logFilter;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<ConnectionLogEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<ConnectionLogEntity>>("GetConnectionLogs", new object[] { this.logFilter });
		}

		/// <summary>
		/// Reads the login attempts matching a filter.
		/// </summary>
		internal sealed class LoginAttemptLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The filter.</summary>
			public LoginAttemptFilterEntity filter;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<LoginAttemptEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<LoginAttemptEntity>>("GetLoginAttempts", new object[] { this.filter });
		}

		/// <summary>
		/// Reads the messages of the server log matching a filter.
		/// </summary>
		internal sealed class LogMessageLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The filter.</summary>
			public LogServerFilter filter;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<LogMessageEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<LogMessageEntity>>("GetLogMessages", new object[] { this.filter });
		}

		/// <summary>
		/// Reads an icon.
		/// </summary>
		internal sealed class IconLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The icon.</summary>
			public Guid iconId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<byte[]> Query() => this.Owner.Invoke<InfoDataEntity<byte[]>>("GetIconBytes", new object[] { this.iconId });
		}

		/// <summary>
		/// Reads the connection logs of an entry.
		/// </summary>
		internal sealed class ConnectionLogByIdLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The entry.</summary>
			public Guid id;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<ConnectionLogEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<ConnectionLogEntity>>("GetConnectionLogsById", new object[] { this.id });
		}

		/// <summary>
		/// Reads the attachments of an entry of one kind.
		/// </summary>
		internal sealed class AttachmentLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The entry.</summary>
			public string id;

			/// <summary>The kind of attachment.</summary>
			public PrivateAttachmentType attachmentType;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<AttachmentItem> Query() => this.Owner.Invoke<InfoMultipleDataEntity<AttachmentItem>>("GetAttachments", new object[] { this.id, this.attachmentType });
		}

		/// <summary>
		/// Reads a repository.
		/// </summary>
		internal sealed class RepositoryLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The repository.</summary>
			public Guid repositoryId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<RepositoryEntity> Query() => this.Owner.Invoke<InfoDataEntity<RepositoryEntity>>("GetRepository", new object[] { this.repositoryId });
		}

		/// <summary>
		/// Reads the name of a repository.
		/// </summary>
		internal sealed class RepositoryNameLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The repository.</summary>
			public Guid repositoryId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<string> Query() => this.Owner.Invoke<InfoDataEntity<string>>("GetRepositoryName", new object[] { this.repositoryId });
		}

		/// <summary>
		/// Reads the repository assignments of a user or group.
		/// </summary>
		internal sealed class RepositoryAssignmentLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The user or group.</summary>
			public Guid entityId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<RepositoryAssignmentEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<RepositoryAssignmentEntity>>("GetRepositoryAssignments", new object[] { this.entityId });
		}

		/// <summary>
		/// Reads the assignments of a repository.
		/// </summary>
		internal sealed class RepositoryAssignmentByRepoLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The repository.</summary>
			public Guid entityId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<RepositoryAssignmentEntity> Query() => this.Owner.Invoke<InfoMultipleDataEntity<RepositoryAssignmentEntity>>("GetAssignmentsForRepository", new object[] { this.entityId });
		}

		/// <summary>
		/// Reads the role assignments of a user or group.
		/// </summary>
		internal sealed class RoleAssignmentLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The user or group.</summary>
			public Guid principalId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<RoleAssignment> Query() => this.Owner.Invoke<InfoMultipleDataEntity<RoleAssignment>>("GetRoleAssignments", new object[] { this.principalId });
		}

		/// <summary>
		/// Reads the assignments of a security group.
		/// </summary>
		internal sealed class SecurityGroupLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The security group.</summary>
			public Guid securityGroupId;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoMultipleDataEntity<SecurityGroupAssignment> Query() => this.Owner.Invoke<InfoMultipleDataEntity<SecurityGroupAssignment>>("GetSecurityGroupAssignments", new object[] { this.securityGroupId });
		}

		/// <summary>
		/// Reads the time of the server, sent back with the nonce of the request.
		/// </summary>
		internal sealed class TimestampLookup
		{
			/// <summary>The client calling.</summary>
			public RdmsServerClient Owner;

			/// <summary>The nonce the server sends back.</summary>
			public Guid nonce;

			/// <summary>Runs the call.</summary>
			/// <returns>The answer of the server.</returns>
			public InfoDataEntity<string> Query() => this.Owner.Invoke<InfoDataEntity<string>>("ReadEncodedTimestamp", new object[] { this.nonce });
		}
	}
}
