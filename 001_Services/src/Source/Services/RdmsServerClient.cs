/*
 * Client-side read operations against the remote data source, each packing its arguments into a
 * small lookup object whose Query method is handed to the shared DataRequest wrapper and run
 * through the inherited ExecuteInfo or ExecuteInfoMultiple helpers. Parameterless reads skip the
 * lookup object and pass a query method of this class straight to DataRequest. The lookup objects
 * hold a back-reference to this client through Owner, which must be set before Query runs. A few
 * methods add their own post-processing: an empty-array fallback, a nonce-checked timestamp
 * decode, and exception-to-null wrappers.
 */
namespace App {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connections;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Business.Results;
    
    public sealed partial class RdmsServerClient : DataSourceBase2 {
        
        /// <summary>
        /// Builds a PasswordLookupContext carrying the id and attachment type, then runs its Query
        /// through ExecuteInfo to get one string value; no null or empty check is done on id here,
        /// so any such handling is up to the query and executor.
        /// </summary>
        public string GetPrivateAttachmentValue(string id, Daldevel.RemoteDesktopManager.PrivateAttachmentType attachmentType) {
            // The same three-step pattern repeats throughout this class: create the lookup, assign
            // Owner so Query can reach this client, copy the arguments into its fields, then wrap
            // Query in a DataRequest.
            RdmsServerClient.PasswordLookupContext i = new RdmsServerClient.PasswordLookupContext();
            i.Owner = this;
            i.id = id;
            i.attachmentType = attachmentType;
            return this.ExecuteInfo<string>(new RdmsServerClient.DataRequest<InfoDataEntity<string>>(i.Query));
        }
        
        public bool GetFlag() {
            // No arguments are needed, so the QueryFlag method group is passed directly instead of
            // a lookup object.
            return this.ExecuteInfo<bool>(new RdmsServerClient.DataRequest<InfoDataEntity<bool>>(QueryFlag));
        }
        
        public GroupInfoHistoryEntity[] GetGroupHistory(System.Guid groupId) {
            RdmsServerClient.GroupHistoryLookup i = new RdmsServerClient.GroupHistoryLookup();
            i.Owner = this;
            i.groupId = groupId;
            // ExecuteInfoMultiple returns the entity array built from the multi-item result; the
            // shown code does not replace a null result here with an empty array.
            return this.ExecuteInfoMultiple<GroupInfoHistoryEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<GroupInfoHistoryEntity>>(i.Query));
        }
        
        public string GetIndexedInfo(int index) {
            RdmsServerClient.PageLookup i = new RdmsServerClient.PageLookup();
            i.Owner = this;
            i.index = index;
            // The index is passed through unchanged; no range check on negative or out-of-bounds
            // values happens at this level.
            return this.ExecuteInfo<string>(new RdmsServerClient.DataRequest<InfoDataEntity<string>>(i.Query));
        }
        
        public GroupInfoEntity[] GetAllGroups() {
            // GetAllGroups takes no filter, whereas GetChildGroups below narrows by parentGroupId
            // through a GroupLookup.
            return this.ExecuteInfoMultiple<GroupInfoEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<GroupInfoEntity>>(QueryAllGroups));
        }
        
        public GroupInfoEntity[] GetChildGroups(System.Guid parentGroupId) {
            RdmsServerClient.GroupLookup i = new RdmsServerClient.GroupLookup();
            i.Owner = this;
            i.parentGroupId = parentGroupId;
            return this.ExecuteInfoMultiple<GroupInfoEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<GroupInfoEntity>>(i.Query));
        }
        
        public string[] GetAllNames() {
            return this.ExecuteInfoMultiple<string>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<string>>(QueryAllNames));
        }
        
        public ConnectionHandbookPage[] GetHandbookPages(string filter) {
            RdmsServerClient.HandbookLookup i = new RdmsServerClient.HandbookLookup();
            i.Owner = this;
            i.filter = filter;
            // The filter string is forwarded as given, including null, to HandbookLookup.
            return this.ExecuteInfoMultiple<ConnectionHandbookPage>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<ConnectionHandbookPage>>(i.Query));
        }
        
        public ConnectionHistoryEntity[] GetConnectionHistory(System.Guid id) {
            RdmsServerClient.ConnectionHistoryLookup i = new RdmsServerClient.ConnectionHistoryLookup();
            i.Owner = this;
            i.id = id;
            return this.ExecuteInfoMultiple<ConnectionHistoryEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<ConnectionHistoryEntity>>(i.Query));
        }
        
        public string GetHistoryField(System.Guid id, int index) {
            RdmsServerClient.HistoryFieldLookup i = new RdmsServerClient.HistoryFieldLookup();
            i.Owner = this;
            i.id = id;
            i.index = index;
            // Both the connection id and the index are stored on the lookup before Query is
            // wrapped, so the query sees the pair together.
            return this.ExecuteInfo<string>(new RdmsServerClient.DataRequest<InfoDataEntity<string>>(i.Query));
        }
        
        public ConnectionHistoryEntity[] GetAllConnectionHistory() {
            return this.ExecuteInfoMultiple<ConnectionHistoryEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<ConnectionHistoryEntity>>(QueryAllConnectionHistory));
        }
        
        public ConnectionStateInformationDetail GetConnectionState(System.Guid id) {
            RdmsServerClient.ConnectionStateLookup i = new RdmsServerClient.ConnectionStateLookup();
            i.Owner = this;
            i.id = id;
            // Returns a single detail object rather than an array, so ExecuteInfo is used instead
            // of ExecuteInfoMultiple.
            return this.ExecuteInfo<ConnectionStateInformationDetail>(new RdmsServerClient.DataRequest<InfoDataEntity<ConnectionStateInformationDetail>>(i.Query));
        }
        
        public ConnectionLogEntity[] GetConnectionLogs(LogFilterEntity logFilter) {
            RdmsServerClient.ConnectionLogLookup i = new RdmsServerClient.ConnectionLogLookup();
            i.Owner = this;
            i.logFilter = logFilter;
            // The fully qualified type names here refer to the same ConnectionLogEntity used by
            // the other log methods.
            Daldevel.RemoteDesktopManager.Business.Entities.ConnectionLogEntity[] logs = this.ExecuteInfoMultiple<Daldevel.RemoteDesktopManager.Business.Entities.ConnectionLogEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<Daldevel.RemoteDesktopManager.Business.Entities.ConnectionLogEntity>>(i.Query));
            Daldevel.RemoteDesktopManager.Business.Entities.ConnectionLogEntity[] result = logs;
            // Unlike the other array-returning reads in this class, a null result is turned into
            // an empty array, so callers of this method can iterate without a null check; for
            // example, no logs found and a null result both yield a zero-length array.
            if ((logs == null)) {
                result = new Daldevel.RemoteDesktopManager.Business.Entities.ConnectionLogEntity[0];
            }
            return result;
        }
        
        public string[] GetLogNames() {
            return this.ExecuteInfoMultiple<string>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<string>>(QueryLogNames));
        }
        
        public LoginAttemptEntity[] GetLoginAttempts(LoginAttemptFilterEntity filter) {
            RdmsServerClient.LoginAttemptLookup i = new RdmsServerClient.LoginAttemptLookup();
            i.Owner = this;
            i.filter = filter;
            // The filter object is passed by reference to the lookup; changes made to it before
            // Query runs would be seen by the query.
            return this.ExecuteInfoMultiple<LoginAttemptEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<LoginAttemptEntity>>(i.Query));
        }
        
        public LogMessageEntity[] GetLogMessages(LogServerFilter filter) {
            RdmsServerClient.LogMessageLookup i = new RdmsServerClient.LogMessageLookup();
            i.Owner = this;
            i.filter = filter;
            return this.ExecuteInfoMultiple<LogMessageEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<LogMessageEntity>>(i.Query));
        }
        
        public string[] GetServerNames() {
            return this.ExecuteInfoMultiple<string>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<string>>(QueryServerNames));
        }
        
        public string[] GetFolderNames() {
            return this.ExecuteInfoMultiple<string>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<string>>(QueryFolderNames));
        }
        
        public byte[] GetIconBytes(System.Guid iconId) {
            RdmsServerClient.IconLookup i = new RdmsServerClient.IconLookup();
            i.Owner = this;
            i.iconId = iconId;
            // Returns the raw icon bytes as a single value through ExecuteInfo with byte[] as the
            // data type.
            return this.ExecuteInfo<byte[]>(new RdmsServerClient.DataRequest<InfoDataEntity<byte[]>>(i.Query));
        }
        
        public ConnectionLogEntity[] GetConnectionLogsById(System.Guid id) {
            RdmsServerClient.ConnectionLogByIdLookup i = new RdmsServerClient.ConnectionLogByIdLookup();
            i.Owner = this;
            i.id = id;
            // This overload filters by one id, while GetConnectionLogs takes a LogFilterEntity and
            // GetAllConnectionLogs takes none; only GetConnectionLogs normalizes null to an empty
            // array.
            return this.ExecuteInfoMultiple<ConnectionLogEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<ConnectionLogEntity>>(i.Query));
        }
        
        public ConnectionLogEntity[] GetAllConnectionLogs() {
            return this.ExecuteInfoMultiple<ConnectionLogEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<ConnectionLogEntity>>(QueryAllConnectionLogs));
        }
        
        public string GetSingleInfoData() {
            // Calls ExecuteWithRetry directly with ExecuteActionLogMode.None instead of going
            // through ExecuteInfo, so it receives the InfoDataEntity wrapper itself and must
            // unwrap Data by hand.
            Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<string> result = this.ExecuteWithRetry<Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<string>>(new RdmsServerClient.DataRequest<InfoDataEntity<string>>(QuerySingleInfoData), Daldevel.RemoteDesktopManager.ExecuteActionLogMode.None);
            // A null wrapper is mapped to string.Empty; a non-null wrapper whose Data is null
            // still returns null.
            if ((result == null)) {
                return string.Empty;
            }
            return result.Data;
        }
        
        public string GetDefaultInfo() {
            return this.ExecuteInfo<string>(new RdmsServerClient.DataRequest<InfoDataEntity<string>>(QueryDefaultInfo));
        }
        
        public Daldevel.RemoteDesktopManager.Business.AttachmentItem[] GetAttachments(string id, Daldevel.RemoteDesktopManager.PrivateAttachmentType attachmentType) {
            RdmsServerClient.AttachmentLookup i = new RdmsServerClient.AttachmentLookup();
            i.Owner = this;
            i.id = id;
            i.attachmentType = attachmentType;
            // The id is a string here, as in GetPrivateAttachmentValue, while most other lookups
            // in this class take a Guid.
            return this.ExecuteInfoMultiple<Daldevel.RemoteDesktopManager.Business.AttachmentItem>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<Daldevel.RemoteDesktopManager.Business.AttachmentItem>>(i.Query));
        }
        
        public RepositoryEntity[] GetRepositories() {
            return this.ExecuteInfoMultiple<RepositoryEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<RepositoryEntity>>(QueryRepositories));
        }
        
        public RepositoryEntity GetRepository(System.Guid repositoryId) {
            RdmsServerClient.RepositoryLookup i = new RdmsServerClient.RepositoryLookup();
            i.Owner = this;
            i.repositoryId = repositoryId;
            // Single repository by id, read through ExecuteInfo; GetRepositories above returns the
            // full list through ExecuteInfoMultiple.
            return this.ExecuteInfo<RepositoryEntity>(new RdmsServerClient.DataRequest<InfoDataEntity<RepositoryEntity>>(i.Query));
        }
        
        public string GetRepositoryName(System.Guid repositoryId) {
            RdmsServerClient.RepositoryNameLookup i = new RdmsServerClient.RepositoryNameLookup();
            i.Owner = this;
            i.repositoryId = repositoryId;
            return this.ExecuteInfo<string>(new RdmsServerClient.DataRequest<InfoDataEntity<string>>(i.Query));
        }
        
        public RepositoryAssignmentEntity[] GetRepositoryAssignments(System.Guid entityId) {
            RdmsServerClient.RepositoryAssignmentLookup i = new RdmsServerClient.RepositoryAssignmentLookup();
            i.Owner = this;
            i.entityId = entityId;
            // GetRepositoryAssignments and GetAssignmentsForRepository take the same entityId
            // argument but use different lookup types, so the same Guid can give different results
            // depending on which method is called.
            return this.ExecuteInfoMultiple<RepositoryAssignmentEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<RepositoryAssignmentEntity>>(i.Query));
        }
        
        public RepositoryAssignmentEntity[] GetAssignmentsForRepository(System.Guid entityId) {
            RdmsServerClient.RepositoryAssignmentByRepoLookup i = new RdmsServerClient.RepositoryAssignmentByRepoLookup();
            i.Owner = this;
            i.entityId = entityId;
            return this.ExecuteInfoMultiple<RepositoryAssignmentEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<RepositoryAssignmentEntity>>(i.Query));
        }
        
        public RoleAssignment[] GetRoleAssignments(System.Guid principalId) {
            RdmsServerClient.RoleAssignmentLookup i = new RdmsServerClient.RoleAssignmentLookup();
            i.Owner = this;
            i.principalId = principalId;
            return this.ExecuteInfoMultiple<RoleAssignment>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<RoleAssignment>>(i.Query));
        }
        
        public RoleEntity[] GetRoles() {
            return this.ExecuteInfoMultiple<RoleEntity>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<RoleEntity>>(QueryRoles));
        }
        
        public SecurityGroupAssignment[] GetSecurityGroupAssignments(System.Guid securityGroupId) {
            RdmsServerClient.SecurityGroupLookup i = new RdmsServerClient.SecurityGroupLookup();
            i.Owner = this;
            i.securityGroupId = securityGroupId;
            return this.ExecuteInfoMultiple<SecurityGroupAssignment>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<SecurityGroupAssignment>>(i.Query));
        }
        
        /// <summary>
        /// Returns null on nonce mismatch or on any exception, so a null result does not say which
        /// of the two happened.
        /// </summary>
        public System.Nullable<System.DateTime> ReadEncodedTimestamp() {
            try {
                RdmsServerClient.TimestampLookup i = new RdmsServerClient.TimestampLookup();
                i.Owner = this;
                // A fresh random nonce is sent with each call and must come back as the first 16
                // bytes of the reply; a reply carrying a different Guid is rejected.
                i.nonce = System.Guid.NewGuid();
                // A null or malformed Base64 string makes FromBase64String throw, which the catch
                // below turns into null.
                byte[] payload = System.Convert.FromBase64String(this.ExecuteInfo<string>(new RdmsServerClient.DataRequest<InfoDataEntity<string>>(i.Query)));
                byte[] guidBytes = new byte[16];
                // Everything after the first 16 bytes is taken as the ticks value; for a 24-byte
                // payload that is 8 bytes, exactly what ToInt64 reads. A payload shorter than 16
                // bytes gives a negative array length and throws.
                byte[] ticksBytes = new byte[(payload.Length - guidBytes.Length)];
                System.Buffer.BlockCopy(payload, 0, guidBytes, 0, guidBytes.Length);
                System.Buffer.BlockCopy(payload, guidBytes.Length, ticksBytes, 0, ticksBytes.Length);
                System.Guid echoedNonce = new System.Guid(guidBytes);
                // Guid equality compares all 16 bytes, so any difference in the echoed value
                // yields an empty Nullable rather than a timestamp.
                if ((i.nonce != echoedNonce)) {
                    return new System.Nullable<System.DateTime>();
                }
                // ToInt64 reads the first 8 bytes of ticksBytes, so fewer than 8 throws and extra
                // bytes are ignored; ticks outside the DateTime range also throw. The resulting
                // DateTime has Unspecified kind.
                return new System.Nullable<System.DateTime>(new System.DateTime(System.BitConverter.ToInt64(ticksBytes, 0)));
            }
            catch (System.Exception) {
                // Every exception type is swallowed here, including those from the remote call
                // itself, so network and decode failures both surface as null.
                return ((System.Nullable<System.DateTime>)(null));
            }
        }
        
        /// <summary>
        /// Each element of the returned jagged array is one binary item from the multi-item result.
        /// </summary>
        public byte[][] GetAllBinaryBlobs() {
            try {
                return this.ExecuteInfoMultiple<byte[]>(new RdmsServerClient.DataRequest<InfoMultipleDataEntity<byte[]>>(QueryAllBinaryBlobs));
            }
            catch (System.Exception) {
                // Any exception from the request is converted to null, so callers must treat null
                // as a possible failure and not only as an empty result.
                return ((byte[][])(null));
            }
        }
    }
}
