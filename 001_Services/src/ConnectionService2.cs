/*
 * Nested helper classes of ConnectionService2 that supply predicates, selectors and actions over
 * Connection objects, shaped to fit LINQ calls and delegate parameters. PredicateCache exposes a
 * single shared Instance whose methods are the delegate targets, plus static delegate fields that
 * can hold those delegates once built so they are reused. The smaller matcher classes each carry
 * one value in a public field, such as a group prefix, a source connection or a target ID, which
 * must be set before their method runs. Shared state is limited to those static fields,
 * ConnectionService2.connectionCache2 and ConnectionService2.CurrentDataSource.
 */
namespace App
{
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Entities;
	using System;
	using System.Linq;
	
	
	public static partial class ConnectionService2
	{
		[System.Serializable()]
		private sealed class PredicateCache
		{
			/// <summary>
			/// Shared target object for every delegate built from this class's instance methods.
			/// </summary>
			public static readonly PredicateCache Instance = new PredicateCache();
			
			/// <summary>
			/// Each delegate field starts null; a caller checks for null, builds the delegate from
			/// an Instance method, stores it and reuses it, as SkipNewestByUpdate does with
			/// UpdateTimeSelector.
			/// </summary>
			public static System.Func<Connection, bool> IsNonSharedPersonal;
			
			public static System.Func<Connection, bool> IsNonSharedEntry;
			
			public static System.Func<Connection, bool> IsRdpLike;
			
			public static System.Func<Connection, bool> IsVaultEligible;
			
			public static System.Func<Connection, bool> IsSessionCandidate;
			
			public static System.Func<Connection, bool> IsChildless;
			
			public static System.Func<Connection, bool> IsSharedGroupMember;
			
			public static System.Func<Connection, bool> IsCredentialBased;
			
			public static System.Func<Connection, bool> IsOpenable;
			
			public static System.Func<Connection, bool> IsGroupContainer;
			
			public static System.Func<Connection, bool> IsTopLevelGroup;
			
			public static System.Func<Connection, bool> IsLocalEntry;
			
			public static System.Func<Connection, bool> IsNetworkAdapterMatch;
			
			public static System.Func<Connection, bool> IsNotSharedTemplate;
			
			public static System.Func<Connection, bool> IsHiddenEntry;
			
			public static System.Func<Connection, bool> IsVisibleInTree;
			
			public static System.Func<Connection, bool> IsMarkedForCache;
			
			public static System.Func<Connection, bool> IsAutoConnect;
			
			public static System.Func<Connection, bool> IsRecentlyUpdated;
			
			public static System.Func<Connection, bool> IsUnsaved;
			
			public static System.Func<Connection, string> ConnectionNameSelector;
			
			public static System.Func<Connection, bool> IsDefaultEntry;
			
			public static System.Func<Connection, IntelligentCacheAction> IntelligentCacheActionSelector;
			
			public static System.Func<Connection, System.Guid> ConnectionIdSelector;
			
			public static System.Func<Connection, int> GroupDepthSelector;
			
			public static System.Func<Connection, bool> IsEnabledEntry;
			
			public static System.Action<Connection> ConnectionAction;
			
			public static System.Action ResetAction;
			
			public static System.Func<Connection, bool> IsExpiredEntry;
			
			public static System.Action<Connection> ConnectionDisposeAction;
			
			public static System.Func<Connection, bool> IsOfflineEntry;
			
			public static System.Func<Connection, bool> IsPendingEntry;
			
			public static System.Func<Connection, string> GroupNameSelector;
			
			public static System.Func<Connection, System.Nullable<DateTime>> UpdateTimeSelector;
			
			public static System.Func<System.Linq.IGrouping<string, Connection>, System.Collections.Generic.IEnumerable<Connection>> GroupOrderSelector;
			
			public static System.Func<System.Collections.Generic.IEnumerable<Connection>, System.Collections.Generic.IEnumerable<Connection>> OrderedEntriesSelector;
			
			public static System.Action<Connection> LogEntryAction;
			
			public static System.Action<Connection> RefreshEntryAction;
			
			public static System.Action<Connection> CloseEntryAction;
			
			public static System.Func<RepositoryEntity, string> RepositoryNameSelector;
			
			public static System.Func<Connection, bool> IsMarkedTemplate;
			
			public static System.Func<Connection, bool> IsEditableEntry;
			
			public static System.Func<Connection, Connection> ResolveEntrySelector;
			
			public static System.Func<Connection, bool> IsRemovableEntry;
			
			public static System.Func<Connection, bool> IsLockedEntry;
			
			/// <summary>
			/// Like the other AuditConstants wrappers below, this passes true as the second
			/// argument so the check fits a Func&lt;Connection, bool&gt;.
			/// </summary>
			internal bool IsRootVisible(Connection connection)
			{
				return AuditConstants.IsRoot(connection, true);
			}
			
			/// <summary>
			/// A null connection yields false; otherwise true only for a SQLServer connection that
			/// is not a shared template.
			/// </summary>
			internal bool IsNonSharedTypeThirtyFive(Connection connection)
			{
				if ((connection != null))
				{
					if ((connection.ConnectionType == ConnectionType.SQLServer))
					{
						return (connection.SharedTemplate == false);
					}
				}
				return false;
			}
			
			/// <summary>
			/// Expects a non-null connection with non-null Credentials, since neither is checked;
			/// true only for a Chat connection with TeamViewer credentials that is not a shared
			/// template.
			/// </summary>
			internal bool IsCredentialTemplate(Connection connection)
			{
				if ((connection.ConnectionType == ConnectionType.Chat))
				{
					if ((connection.Credentials.CredentialType == CredentialResolverConnectionType.TeamViewer))
					{
						return (connection.SharedTemplate == false);
					}
				}
				return false;
			}
			
			/// <summary>
			/// A null connection yields false; Children must be non-null, because only its Length
			/// is tested.
			/// </summary>
			internal bool HasChildren(Connection connection)
			{
				if ((connection != null))
				{
					return (connection.Children.Length != 0);
				}
				return false;
			}
			
			internal bool IsStandaloneVisible(Connection connection)
			{
				return AuditConstants.IsStandalone(connection, true);
			}
			
			internal bool IsPasswordVisible(Connection connection)
			{
				return AuditConstants.IsPassword(connection, true);
			}
			
			internal bool IsAdapterVisible(Connection connection)
			{
				return AuditConstants.IsAdapter(connection, true);
			}
			
			internal bool IsTreeVisible(Connection connection)
			{
				return AuditConstants.IsTree(connection, true);
			}
			
			internal bool IsSearchVisible(Connection connection)
			{
				return AuditConstants.IsSearch(connection, true);
			}
			
			/// <summary>
			/// Returns the same result as IsNotShared below: true when SharedTemplate is false.
			/// </summary>
			internal bool IsNotShared(Connection connection)
			{
				return (connection.SharedTemplate == false);
			}
			
			internal bool IsNotSharedCopy(Connection connection)
			{
				return (connection.SharedTemplate == false);
			}
			
			internal bool IsGroupVisible(Connection connection)
			{
				return AuditConstants.IsGroup(connection, true);
			}
			
			/// <summary>
			/// A null connection yields false; otherwise true only for a Web connection that is not
			/// a shared template.
			/// </summary>
			internal bool IsTypeThirtyNotShared(Connection connection)
			{
				if ((connection != null))
				{
					if ((connection.ConnectionType == ConnectionType.Web))
					{
						return (connection.SharedTemplate == false);
					}
				}
				return false;
			}
			
			internal bool IsFavoriteVisible(Connection connection)
			{
				return AuditConstants.IsFavorite(connection, true);
			}
			
			/// <summary>
			/// True only for the SshShell connection type.
			/// </summary>
			internal bool IsRdpType(Connection connection)
			{
				return (connection.ConnectionType == ConnectionType.SshShell);
			}
			
			/// <summary>
			/// Asks OpenedConnectionTracker only for SshShell connections; every other type returns
			/// false without that call.
			/// </summary>
			internal bool IsRdpSupported(Connection connection)
			{
				if ((connection.ConnectionType == ConnectionType.SshShell))
				{
					return OpenedConnectionTracker.IsConnectionOpen(connection);
				}
				return false;
			}
			
			/// <summary>
			/// True for RemoteDesktop with SubMode 1 or 2, for any ConnectionGroup and for
			/// RADPAnywhere; a RemoteDesktop with SubMode 0 falls through to the later checks and
			/// returns false.
			/// </summary>
			internal bool IsSpecialMode(Connection connection)
			{
				if (((connection.ConnectionType == ConnectionType.RemoteDesktop) 
							&& ((connection.SubMode == 1) 
							|| (connection.SubMode == 2))))
				{
					return true;
				}
				if ((connection.ConnectionType == ConnectionType.ConnectionGroup))
				{
					return true;
				}
				return (connection.ConnectionType == ConnectionType.RADPAnywhere);
			}
			
			/// <summary>
			/// The per-connection registry check runs only after the type and subtype pair passes,
			/// so an unsupported pair returns false without it.
			/// </summary>
			internal bool IsProtocolSupported(Connection connection)
			{
				if (ConnectionHandlerRegistry.IsSupported(connection.ConnectionType, connection.ConnectionSubType))
				{
					return ConnectionHandlerRegistry.IsSupported(connection);
				}
				return false;
			}
			
			/// <summary>
			/// A null or empty Group counts as in scope. Otherwise both strings get the same
			/// decoded suffix before StartsWith, so a Group equal to GroupMain matches, as does a
			/// Group that begins with GroupMain followed by that suffix.
			/// </summary>
			internal bool IsInGroupScope(Connection connection)
			{
				string text = connection.Group;
				if (string.IsNullOrEmpty(text))
				{
					return true;
				}
				return (text + StringTable.DecodeString(9755)).StartsWith(connection.GroupMain + StringTable.DecodeString(9755));
			}
			
			internal bool IsNotNull(Connection connection)
			{
				return (connection != null);
			}
			
			internal string GetMainGroup(Connection connection)
			{
				return connection.GroupMain;
			}
			
			/// <summary>
			/// True if the group or adapter check passes; otherwise the password check decides.
			/// </summary>
			internal bool IsVisibleByRules(Connection connection)
			{
				if (!AuditConstants.IsGroup(connection, true))
				{
					if (!AuditConstants.IsAdapter(connection, true))
					{
						return AuditConstants.IsPassword(connection, true);
					}
				}
				return true;
			}
			
			internal IntelligentCacheAction GetIntelligentCacheAction(Connection connection)
			{
				return connection.IntelligentCacheAction;
			}
			
			internal System.Guid GetId(Connection connection)
			{
				return connection.ID;
			}
			
			/// <summary>
			/// Returns 0 only when there are at least two Groups and GroupMain equals the first
			/// one. For example, Groups ["A","B"] with GroupMain "A" gives 0, while Groups ["A"]
			/// gives 1 even when GroupMain is "A".
			/// </summary>
			internal int GetGroupDepth(Connection connection)
			{
				if ((connection.Groups.Length > 1))
				{
					if ((connection.GroupMain == connection.Groups[0]))
					{
						return 0;
					}
				}
				return 1;
			}
			
			/// <summary>
			/// Requires ConnectionService2.CurrentDataSource and its Filters to be set when this
			/// runs.
			/// </summary>
			internal bool PassesFilters(Connection connection)
			{
				return ConnectionService2.CurrentDataSource.Filters.IsMatch(connection);
			}
			
			internal void DisposeConnection(Connection connection)
			{
				connection.Dispose();
			}
			
			/// <summary>
			/// Calls ProductInfo.Reset2 before waiting, then passes StartupDelay times 1000 to
			/// Wait; for example, a delay of 3 becomes 3000.
			/// </summary>
			internal void ApplyStartupDelay()
			{
				ProductInfo.Reset2();
				Diagnostics2.Dialogs.Wait((OptionManager.CurrentOption.StartupDelay * 1000));
			}
			
			/// <summary>
			/// A null connection yields false instead of throwing.
			/// </summary>
			internal bool IsAvailableInVault(Connection connection)
			{
				if ((connection != null))
				{
					return (connection.IsAvailableInPasswordVault == true);
				}
				return false;
			}
			
			/// <summary>
			/// Null is ignored. The entry is removed from connectionCache2 before Dispose, so the
			/// cache no longer holds it once it is disposed.
			/// </summary>
			internal void RemoveFromVaultAndDispose(Connection connection)
			{
				if ((connection == null))
				{
					return;
				}
				ConnectionService2.connectionCache2.Remove(connection);
				connection.Dispose();
			}
			
			/// <summary>
			/// True only for PuttyShell connections whose IntelligentCacheAction is Custom.
			/// </summary>
			internal bool IsCacheActionOne(Connection connection)
			{
				if ((connection.ConnectionType == ConnectionType.PuttyShell))
				{
					return (connection.IntelligentCacheAction == IntelligentCacheAction.Custom);
				}
				return false;
			}
			
			/// <summary>
			/// True only for PuttyShell connections that are not shared templates.
			/// </summary>
			internal bool IsNotSharedTypeTwentyFive(Connection connection)
			{
				if ((connection.ConnectionType == ConnectionType.PuttyShell))
				{
					return (connection.SharedTemplate == false);
				}
				return false;
			}
			
			internal string GetGroup(Connection connection)
			{
				return connection.Group;
			}
			
			/// <summary>
			/// Sorts the group newest first by UpdateDateTime and skips one, yielding every entry
			/// except the newest. For example, times t1&lt;t2&lt;t3 yield t2 then t1, and a
			/// one-entry group yields nothing. Null times sort last, and on a tie the sort is
			/// stable, so the earliest of the tied entries is skipped. The query is lazy and runs
			/// only when enumerated.
			/// </summary>
			internal System.Collections.Generic.IEnumerable<Connection> SkipNewestByUpdate(System.Linq.IGrouping<string, Connection> entries)
			{
				System.Linq.IGrouping<string, Connection> group = entries;
				System.Func<Connection, System.Nullable<DateTime>> selector = UpdateTimeSelector;
				if ((selector == null))
				{
					selector = new System.Func<Connection, System.Nullable<DateTime>>(Instance.GetUpdateDateTime);
					UpdateTimeSelector = selector;
				}
				return System.Linq.Enumerable.Skip<Connection>(System.Linq.Enumerable.OrderByDescending<Connection, System.Nullable<DateTime>>(group, selector), 1);
			}
			
			internal System.Nullable<DateTime> GetUpdateDateTime(Connection connection)
			{
				return connection.UpdateDateTime;
			}
			
			/// <summary>
			/// Copies the sequence into an array, so the caller gets a snapshot that stays fixed if
			/// the source later changes.
			/// </summary>
			internal System.Collections.Generic.IEnumerable<Connection> ToArrayCopy(System.Collections.Generic.IEnumerable<Connection> connections)
			{
				return System.Linq.Enumerable.ToArray<Connection>(connections);
			}
			
			/// <summary>
			/// Formats the name, GroupDetails.GroupType and ID into a decoded template and hands
			/// the text to Logger at Error level.
			/// </summary>
			internal void LogConnectionDetails(Connection connection)
			{
				Logger.HandleError(string.Format(StringTable.DecodeString(968488), connection.Name, connection.GroupDetails.GroupType, connection.ID), DebugLevel.Error, false);
			}
			
			internal void DisposeEntry(Connection connection)
			{
				connection.Dispose();
			}
			
			/// <summary>
			/// Calls Release rather than Dispose, unlike DisposeEntry above.
			/// </summary>
			internal void ReleaseConnection(Connection connection)
			{
				connection.Release();
			}
			
			internal string GetRepositoryName(RepositoryEntity repository)
			{
				return repository.Name;
			}
			
			/// <summary>
			/// True only for WebDav connections whose OfflineAction is Download, CacheOnLoad or
			/// None.
			/// </summary>
			internal bool IsOfflineTypeNinetyTwo(Connection connection)
			{
				if ((connection.ConnectionType == ConnectionType.WebDav))
				{
					if ((((connection.OfflineAction == OfflineAction.Download) 
								|| (connection.OfflineAction == OfflineAction.CacheOnLoad)) 
								|| (connection.OfflineAction == OfflineAction.None)))
					{
						return true;
					}
				}
				return false;
			}
			
			/// <summary>
			/// True for connections that are neither shared templates nor WebDav.
			/// </summary>
			internal bool IsNotSharedNotNinetyTwo(Connection connection)
			{
				if ((connection.SharedTemplate == false))
				{
					return (connection.ConnectionType != ConnectionType.WebDav);
				}
				return false;
			}
			
			internal Connection GetResolvedEntry(Connection connection)
			{
				return connection.Resolve(true, true);
			}
			
			internal bool IsSharedTemplate(Connection connection)
			{
				return (connection.SharedTemplate == true);
			}
			
			internal bool IsTypeNinetyTwo(Connection connection)
			{
				return (connection.ConnectionType == ConnectionType.WebDav);
			}
		}
		
		/// <summary>
		/// Set GroupPrefix before use; the method is meant as a predicate over many connections
		/// that share that one prefix.
		/// </summary>
		private sealed class GroupPrefixMatcher
		{
			
			public string GroupPrefix;
			
			public GroupPrefixMatcher()
			{
			}
			
			/// <summary>
			/// A null GroupMain yields false. An exact match is true, and so is a GroupMain that
			/// begins with GroupPrefix followed by the decoded suffix.
			/// </summary>
			internal bool IsInGroupPrefix(Connection connection)
			{
				if ((connection.GroupMain != null))
				{
					if ((connection.GroupMain == GroupPrefix))
					{
						return true;
					}
					return connection.GroupMain.StartsWith(GroupPrefix + StringTable.DecodeString(13455));
				}
				return false;
			}
		}
		
		/// <summary>
		/// Set Source before use; the method finds connections whose VPN refers to Source as their
		/// existing session.
		/// </summary>
		private sealed class ExistingSessionMatcher
		{
			
			public Connection Source;
			
			public ExistingSessionMatcher()
			{
			}
			
			internal bool HasSameExistingSession(Connection connection)
			{
				// Guid.ToString uses the default hyphenated lowercase format, so a stored ID
				// matches only if it was written in that same form.
				return (connection.VPN.ExistingSessionID == this.Source.ID.ToString());
			}
		}
		
		/// <summary>
		/// Set GroupPrefixValue before use. Unlike GroupPrefixMatcher, the candidate's Group acts
		/// as the prefix, and the stored value is the string tested against it.
		/// </summary>
		private sealed class DuplicateNameChecker
		{
			
			public string GroupPrefixValue;
			
			public DuplicateNameChecker()
			{
			}
			
			/// <summary>
			/// True when the stored value begins with the candidate's Group followed by one decoded
			/// suffix; IsGroupOfPrefix below does the same with a different suffix.
			/// </summary>
			internal bool IsSubGroupOfPrefix(Connection connection)
			{
				return this.GroupPrefixValue.StartsWith(connection.Group + StringTable.DecodeString(13455));
			}
			
			internal bool IsGroupOfPrefix(Connection connection)
			{
				return this.GroupPrefixValue.StartsWith(connection.Group + StringTable.DecodeString(9755));
			}
		}
		
		private sealed class ConnectionIdMatcher
		{
			
			public System.Guid TargetId;
			
			public ConnectionIdMatcher()
			{
			}
			
			/// <summary>
			/// Set TargetId before use; an exact Guid equality decides the match.
			/// </summary>
			internal bool HasTargetId(Connection connection)
			{
				return (connection.ID == this.TargetId);
			}
		}
		
		private sealed class VpnAdapterMatcher
		{
			
			public Connection Source;
			
			public VpnAdapterMatcher()
			{
			}
			
			/// <summary>
			/// Set Source before use. Returns true for adapters whose Name differs from
			/// Source.VPN.DetectNetworkAdapterName, using an ordinal, case-sensitive comparison, so
			/// a filter built on it keeps every other adapter.
			/// </summary>
			internal bool IsDetectedAdapter(System.Net.NetworkInformation.NetworkInterface adapter)
			{
				return (adapter.Name != this.Source.VPN.DetectNetworkAdapterName);
			}
		}
		
		private sealed partial class AccessFilter
		{
			
			public System.Guid[] GroupIds;
			
			public AccessFilter()
			{
			}
		}
	}
}
