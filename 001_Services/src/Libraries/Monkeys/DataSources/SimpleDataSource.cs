/*
 * Helpers of a static partial class that prepare connections for opening, save them to their data
 * source and rebuild the in-memory connection registry. GetConnectionForOpen rejects a connection
 * with no handler, optionally warns about an active session, then hands off to PrepareConnection.
 * SaveConnectionLog resolves the data source, applies the clear-text password, saves the
 * connection and logs whether it was added or updated. LoadConnections disposes and clears the
 * caches through ResetConnections, then registers every non-deleted connection. FilterVisible and
 * FilterByUserAccess narrow connection arrays by vault visibility and by security group.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace App
{
		public static partial class ConnectionService2
		{
				/// <summary>
				/// Overrides the Credentials.
				/// </summary>
				private static bool PrepareOpenMode(Connection connection, ref OpenConnectionMode openMode)
				{
						// AlternateHost and Undocked return at once without touching credentials.
						// The three prompt modes fall through to the credential clearing below.
						// Any other mode returns true unchanged.
						switch (openMode) {
						case OpenConnectionMode.AlternateHost:
								connection.AlternateHostMode = AlternateHostMode.Alternate;
								return true;
						case OpenConnectionMode.PromptCredentials:
						case OpenConnectionMode.ExternalPromptCredentials:
						case OpenConnectionMode.EmbeddedPromptCredentials:
								break;
						case OpenConnectionMode.Undocked:
								return ConnectionHandlerRegistry.SupportsMode(connection);
						default:
								return true;
						}
						// Stored host credentials and the links to credential and personal entries
						// are blanked, so the open cannot reuse saved credentials.
						connection.HostDomain = string.Empty;
						connection.HostPassword = string.Empty;
						connection.HostUserName = string.Empty;
						connection.CredentialConnectionID = string.Empty;
						connection.PersonalConnectionID = string.Empty;
						connection.PromptCredentials = true;
						// The host is left to prompt only for an RDP connection whose option
						// allows it. In every other case the prompt is shown here, pre-filled with
						// the RDP user and domain, and openMode is rewritten to Default through
						// the ref parameter. A cancelled prompt returns false.
						if (connection.ConnectionType != ConnectionType.RDP || !OptionManager.CurrentOption.RDPOpenPromptCredentialHandleByHost) {
								connection.PromptCredentials = false;
								openMode = OpenConnectionMode.Default;
								CredentialPromptResult credentials = Diagnostics2.Dialogs.PromptForCredentials(connection.RDP.UserName, connection.RDP.Domain, string.Empty);
								if (credentials.Cancel) {
										return false;
								}
								connection.HostUserName = credentials.UserName;
								connection.HostDomain = credentials.Domain;
								connection.HostPassword = credentials.Password;
						}
						return true;
				}

				/// <summary>
				/// Set the Credentials of the Connection.
				/// </summary>
				private static void ApplyClearTextPassword(DataSourceBase dataSource, Connection connection)
				{
						if (connection == null) {
								return;
						}
						// Disabled empties the password, Local reads it from the handler registry
						// and DataSource asks the data source. With a null data source, or an
						// unlisted mode, the existing value is kept.
						switch (CurrentDataSource.ClearTextPasswordMode) {
						case ClearTextPasswordMode.Disabled:
								connection.ClearTextPassword = string.Empty;
								break;
						case ClearTextPasswordMode.Local:
								connection.ClearTextPassword = StringUtils.NullToEmpty(ConnectionHandlerRegistry.GetPassword(connection, true));
								break;
						case ClearTextPasswordMode.DataSource:
								if (dataSource != null) {
										connection.ClearTextPassword = StringUtils.NullToEmpty(dataSource.GetClearTextPassword(connection));
								}
								break;
						}
						// When the history is still empty, the old password is recorded first. A
						// first save therefore leaves two entries, the old password followed by
						// the current one.
						if (connection.MetaInformation.PasswordHistory.Length == 0) {
								connection.MetaInformation.AddPasswordHistory(connection.OldPassword, true, "", "");
						}
						connection.MetaInformation.AddPasswordHistory(ConnectionHandlerRegistry.GetPassword(connection, false), false, "", "");
						ConnectionTracker.MarkChanged(connection);
				}

				private static bool ConfirmAlreadyOpened(Connection connection)
				{
						// Returning true lets the open proceed. The check is skipped for a null
						// connection, when the warning is off, when logging is disabled or when
						// running offline.
						if (connection == null || !connection.Events.WarnIfAlreadyOpened || !CurrentDataSource.Log.IsEnabled || AppRuntime.IsOffline) {
								return true;
						}
						ConnectionLogEntity[] logs = CurrentDataSource.Log.GetActiveSessions(connection.ID);
						if (logs == null || logs.Length == 0) {
								return true;
						}
						// Only the first active session is shown. A missing start time formats as
						// DateTime.MinValue because of GetValueOrDefault.
						ConnectionLogEntity lastLog = logs[0];
						string startDate = lastLog.StartDateTime.GetValueOrDefault().ToString(DateFormats.GetDateTimeFormat(false, false));
						string caption = StringTable.DecodeString(10168);
						if (!Diagnostics2.Dialogs.ShowAlreadyOpenedWarning(connection, lastLog.Username, lastLog.LoggedUserName, lastLog.ConnectionUsername, lastLog.MachineName, startDate, lastLog.Prompt, caption)) {
								return false;
						}
						// Once the user confirms, the earlier session's log entry is ended,
						// provided it carries a connection ID.
						if (lastLog.ConnectionID.HasValue) {
								Logger.EndConnection(lastLog.ConnectionID.Value);
						}
						return true;
				}

				/// <summary>
				/// Returns true when the VPN should be opened. No VPN application means false. An
				/// enabled VPN that CanDisconnect rejects returns true before the mode is checked.
				/// </summary>
				private static bool CheckVpn(Connection connection, ref OpenResult2 result)
				{
						VpnAdapterMatcher matcher = new VpnAdapterMatcher();
						matcher.Source = connection;
						if (connection.VPN.Application == VPNApplication.None) {
								return false;
						}
						if (connection.VPN.Enabled) {
								if (!VpnManager.CanDisconnect(connection)) {
										return true;
								}
						}
						switch (connection.VPN.Mode) {
						case VPNMode.Ping:
								// Ping mode opens the VPN only when the ping fails. PingAndPrompt
								// below asks the user only in that case.
								return !PingVpnHost(connection, ref result);
						case VPNMode.Prompt:
								return Diagnostics2.Dialogs.AskQuestion(Messages.DoYouWantToOpenTheVPN) == DialogResult.Yes;
						case VPNMode.NetworkAdapter:
								if (string.IsNullOrEmpty(connection.VPN.DetectNetworkAdapterName)) {
										return false;
								}
								// All is true for an empty sequence, so with no network interfaces
								// at all this returns true.
								return NetworkInterface.GetAllNetworkInterfaces().All(matcher.IsDetectedAdapter);
						case VPNMode.PingAndPrompt:
								if (PingVpnHost(connection, ref result)) {
										return false;
								}
								return Diagnostics2.Dialogs.AskQuestion(Messages.DoYouWantToOpenTheVPN) == DialogResult.Yes;
						default:
								return false;
						}
				}

				/// <summary>
				/// The ping result is thrown away. The finally block resets VPN.Mode to Default
				/// even if CheckVpn throws, so calling this changes the connection's mode.
				/// </summary>
				private static bool CheckVpnAccess(Connection connection)
				{
						try {
								OpenResult2 result = null;
								return CheckVpn(connection, ref result);
						} finally {
								connection.VPN.Mode = VPNMode.Default;
						}
				}

				/// <summary>
				/// Check if we have to take the Offline Version of the Datasources.
				/// </summary>
				private static bool TryOfflineMode(DataSourceBase dataSource)
				{
						// HasVerifiedPromptForOfflineMode is set before the question is asked, so
						// a No answer also stops later prompts for this data source. True is
						// returned, and IsReady set, only when the runtime really is offline after
						// SetOfflineMode.
						if (dataSource.PromptForOfflineMode) {
								if (!dataSource.HasVerifiedPromptForOfflineMode) {
										if (AppRuntime.CanGoOffline(dataSource)) {
												dataSource.HasVerifiedPromptForOfflineMode = true;
												if (Diagnostics2.Dialogs.AskQuestion(Messages.DoYouWantToConnectInOfflineMode) == DialogResult.Yes) {
														AppRuntime.SetOfflineMode(dataSource, true);
														if (AppRuntime.IsOffline) {
																IsReady = true;
																return true;
														}
												}
										}
								}
						}
						return false;
				}

				private static void ClearCaches()
				{
						connectionCache.Clear();
						connectionCache3.Clear();
						cachedConnection = null;
				}

				/// <summary>
				/// Items in connectionCache2 are disposed, when requested, before that cache and
				/// the others are emptied, all within one profiler scope.
				/// </summary>
				private static void ResetConnections(bool dispose = true)
				{
						using (Profiler.Begin(StringTable.DecodeString(878089), true, ProfilerLevel.Normal)) {
								if (dispose) {
										connectionCache2.Items.ForEach(PredicateCache.Instance.DisposeConnection);
								}
								connectionCache2.Clear2();
								ClearCaches();
						}
				}

				/// <summary>
				/// A missing data source is looked up by DataSourceID. The clear-text password is
				/// applied even if that lookup fails, but nothing is saved then.
				/// </summary>
				private static void SaveConnectionLog(Connection connection, Connection original, DataSourceBase dataSource)
				{
						if (connection == null) {
								return;
						}
						if (dataSource == null) {
								Logger.Debug(StringTable.DecodeString(878142));
								dataSource = DataSourceManager.FindDataSourceById(connection.DataSourceID);
						}
						ApplyClearTextPassword(dataSource, connection);
						if (dataSource == null) {
								return;
						}
						// PermissionChanged holds the security comparison only during the save and
						// the log call, then goes back to false.
						connection.PermissionChanged = IsSecurityChanged(connection, original);
						SaveConnectionLogResult logResult = SaveConnectionLogResult.None;
						// A child connection is saved through its parent. Null from SaveConnection
						// logs None, false logs Added, and true logs Updated, or UpdatedHost when
						// AreHostsDifferent.
						bool? saved = dataSource.SaveConnection(connection.IsChild ? connection.Parent : connection);
						if (saved.HasValue) {
								if (saved.Value) {
										if (AreHostsDifferent(connection, original)) {
												logResult = SaveConnectionLogResult.UpdatedHost;
										} else {
												logResult = SaveConnectionLogResult.Updated;
										}
								} else {
										logResult = SaveConnectionLogResult.Added;
								}
						}
						SaveConnectionLog(logResult, connection);
						connection.PermissionChanged = false;
				}

				private static bool IsSecurityChanged(Connection connection, Connection original)
				{
						if (connection == null || original == null) {
								return false;
						}
						// Signatures are compared ordinally, ignoring case. A null on either side
						// counts as unchanged.
						return string.Compare(connection.Security.GetSignature(), original.Security.GetSignature(), StringComparison.OrdinalIgnoreCase) != 0;
				}

				private static bool AddAttachment(Connection connection, EmbeddedDataInfo embeddedData, DataSourceBase dataSource)
				{
						if (connection == null) {
								return false;
						}
						if (embeddedData == null) {
								return false;
						}
						if (dataSource == null) {
								Logger.Debug(StringTable.DecodeString(878213));
								dataSource = DataSourceManager.FindDataSourceById(connection.DataSourceID);
						}
						// An attachment of the same subtype on this connection is deleted first,
						// but only when a data source is available.
						AttachmentItem existing = AttachmentHelper.FindAttachment(connection.ID.ToString(), embeddedData.SubType);
						if (existing != null && dataSource != null) {
								dataSource.Attachment.Delete(existing);
						}
						AttachmentItem attachment = new AttachmentItem();
						attachment.IsPrivate = true;
						string filePath;
						string tempFile = string.Empty;
						// Raw bytes without a path are written to a file under the caches
						// directory, and Filename stays empty. Otherwise the given path is used
						// and its file name is kept.
						if (string.IsNullOrEmpty(embeddedData.Path) && embeddedData.Data != null) {
								tempFile = FileUtils.Combine(AppDirectories.CachesDirectory, StringTable.DecodeString(878318));
								File.WriteAllBytes(tempFile, embeddedData.Data);
								filePath = tempFile;
								attachment.Filename = string.Empty;
						} else {
								filePath = embeddedData.Path;
								attachment.Filename = Path.GetFileName(filePath);
						}
						attachment.PrivateSubType = StringUtils.NullToEmpty(embeddedData.SubType);
						attachment.ConnectionID = connection.ID;
						// The attachments are flagged as changed even when no data source was
						// found and nothing is added.
						ConnectionTracker.MarkAttachmentsChanged(connection);
						if (dataSource != null) {
								dataSource.Attachment.Add(attachment, filePath);
						}
						// File.Exists returns false for the empty string, so only a temp file
						// written above is deleted.
						if (File.Exists(tempFile)) {
								File.Delete(tempFile);
						}
						return true;
				}

				private static void LoadConnections(DataSourceBase dataSource, Connection[] connections)
				{
						// Connection.IsLoading stays true while the array is processed and
						// registered, and the finally block resets it even if loading throws. The
						// registries are cleared before registering, so only the connections in
						// this array remain.
						ResetConnections(true);
						try {
								Connection.IsLoading = true;
								connections = ProcessConnections(connections, false);
								if (connections == null) {
										connections = new Connection[0];
								}
								AppRuntime.Reset(dataSource, false);
								TemplateManager.LocalConnections.Clear();
								SyncManager.SyncConnections.Clear();
								ConnectionService.Clear();
								foreach (Connection connection in connections) {
										if (connection != null) {
												// Entries marked Deleted are skipped. A UserSettings
												// connection becomes SettingsConnection instead of
												// being registered.
												if (connection.IntelligentCacheAction != IntelligentCacheAction.Deleted) {
														ConnectionMaintenance.FixConnectionTree(dataSource, connection);
														connection.Initialize();
														if (connection.ConnectionType == ConnectionType.UserSettings) {
																ConnectionService.SettingsConnection = connection;
														} else {
																if (connection.MetaInformation.IsExpired) {
																		if (ConnectionRestrictions.ShouldMarkExpired(connection)) {
																				connection.Status = StringTable.DecodeString(877973);
																		}
																}
																if (string.IsNullOrEmpty(connection.CreatedBy)) {
																		connection.CreatedBy = LabelSource.lblUnknown;
																}
																if (connection.SharedTemplate) {
																		TemplateManager.ShareTemplate(connection, false);
																} else if (connection.Groups.Length > 1) {
																		string firstGroup = connection.Groups[0];
																		RegisterConnection(connection, connection.GroupMain == firstGroup);
																} else {
																		RegisterConnection(connection, true);
																}
														}
												}
										}
								}
								// The whole processed array is passed here, including entries
								// skipped above.
								AddOnRegistry2.WarnMissingAddOns(connections, false);
						} finally {
								Connection.IsLoading = false;
						}
				}

				private static void ShowStartupDelay()
				{
						// The wait dialog appears only when auto refresh is on, StartupDelay is
						// above zero and the app is not in console mode.
						if (autoRefreshEnabled) {
								if (OptionManager.CurrentOption.StartupDelay > 0) {
										if (!CommandLineHandler.ConsoleMode) {
												Diagnostics2.Dialogs.ShowWaitProgress(Messages.InitialStartupDelay, PredicateCache.Instance.ApplyStartupDelay, null);
										}
								}
						}
				}

				/// <summary>
				/// By passes the open connection call. This must be manage by the caller.
				/// </summary>
				private static Connection GetConnectionForOpen(Connection connection, bool checkAlreadyOpened, bool resolveCredentials)
				{
						// Returns null for a null connection, for one with no handler for its type
						// and subtype, or when the user declines the already-opened warning.
						if (connection == null) {
								return null;
						}
						if (ConnectionHandlerRegistry.FindHandler(connection.ConnectionType, connection.ConnectionSubType) == null) {
								return null;
						}
						if (checkAlreadyOpened) {
								if (!ConfirmAlreadyOpened(connection)) {
										return null;
								}
						}
						return PrepareConnection(connection, resolveCredentials, false, false, true, true, CredentialResolveMode.Normal);
				}

				private static Connection[] FilterVisible(Connection[] connections)
				{
						// A null or empty input gives a new empty array. When all entries are
						// shown, the same array instance is returned.
						if (ArrayUtils.IsNullOrEmpty(connections)) {
								return new Connection[0];
						}
						if (Diagnostics2.CurrentUserScope.ShowAllEntries) {
								return connections;
						}
						return connections.Where(PredicateCache.Instance.IsAvailableInVault).ToArray();
				}

				private static Connection[] FilterByUserAccess(Connection[] connections, bool useCache)
				{
						AccessFilter filter = new AccessFilter();
						if (ArrayUtils.IsNullOrEmpty(connections)) {
								return new Connection[0];
						}
						// Administrators get the input back unfiltered. For other users, the group
						// IDs come from UserSecurityCache when useCache is set and from a fresh
						// lookup otherwise. They stay empty when the user has no UserInfoID.
						if (CurrentUser2.IsAdministrator) {
								return connections;
						}
						filter.GroupIds = new Guid[0];
						if (CurrentUser2.UserInfoID.HasValue) {
								if (useCache) {
										filter.GroupIds = UserSecurityCache.GetGroupIds();
								} else {
										filter.GroupIds = CurrentUser2.GetSecurityGroupIds(CurrentUser2.UserInfoID.Value, true);
								}
						}
						return connections.Where(filter.IsInSecurityGroup).ToArray();
				}
		}
}
