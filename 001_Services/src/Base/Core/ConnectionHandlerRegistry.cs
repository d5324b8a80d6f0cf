/*
 * A static registry keeps an ordered list of connection handlers and answers questions about a
 * connection, or changes it, by passing the call to the first handler whose Matches accepts the
 * connection's type and subtype. The static constructor fills the list with the built-in handlers
 * before any member runs. RegisterAddOn and RegisterHandler can append more entries later. Because
 * lookup returns the first match in list order, a later entry that matches the same key is never
 * reached. Many methods first send some connection types (Group, DataEntry, Credential and others)
 * to their own helpers. When nothing matches, each method returns a neutral value such as an empty
 * string, 0, false, null or an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.Server.ApiWrapper;
using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// Stateless apart from the shared handler list, so every public member is a lookup followed by
	/// a handler call or a fallback value.
	/// </summary>
	internal static class ConnectionHandlerRegistry
	{
		/// <summary>
		/// Shared by every member. Its insertion order is the lookup priority, because FindHandler
		/// returns the first entry that matches. Entries are appended by RegisterBuiltInHandlers,
		/// RegisterAddOn and RegisterHandler, and none are ever removed here.
		/// </summary>
		private static readonly List<ConnectionHandler> handlers = new List<ConnectionHandler>();
		
		/// <summary>
		/// Runs once, before the first access to any static member, so the built-in handlers always
		/// sit at the front of the list ahead of anything registered later.
		/// </summary>
		static ConnectionHandlerRegistry()
		{
			RegisterBuiltInHandlers();
		}
		
		/// <summary>
		/// Each read copies the list references into a new array. Callers get a snapshot they
		/// cannot use to change the registry, and every access allocates.
		/// </summary>
		public static ConnectionHandler[] Handlers { get { return handlers.ToArray(); } }
		
		/// <summary>
		/// A null connection, or one that no handler matches, is ignored silently. Otherwise the
		/// matching handler gets the connection to prepare. ReleaseConnection below is the
		/// counterpart call, routed the same way.
		/// </summary>
		public static void PrepareConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return;
			handler.PrepareConnection(connection);
		}
		
		/// <summary>
		/// Uses the same lookup as PrepareConnection, so a connection is released by the same
		/// handler that prepared it as long as its type and subtype have not changed in between.
		/// </summary>
		public static void ReleaseConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return;
			handler.ReleaseConnection(connection);
		}
		
		/// <summary>
		/// Any non-null connection whose type is not RDPConfigured can open at once. Only
		/// RDPConfigured connections, and a null one, are checked against the session state.
		/// </summary>
		public static bool CanOpen(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection != null && connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured) return true;
			// A null connection also reaches this call. The null check on the next line then makes
			// the method return false whatever state comes back.
			SessionState state = Diagnostics2.SessionManager.GetSessionState(connection);
			// The state only decides the result once it is resolved. An unresolved or missing
			// state counts as not allowed, so the method returns false until the session manager
			// has an answer.
			if (connection != null && state != null && state.IsResolved) return state.IsAllowed;
			return false;
		}
		
		/// <summary>
		/// The connection is read without a null check, so callers must pass a non-null connection.
		/// If no handler matches, the connection counts as not configured.
		/// </summary>
		public static bool IsConfigured(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler != null) return handler.IsConfigured(connection);
			return false;
		}
		
		/// <summary>
		/// Returns a plain base override when no handler matches or the matching handler does not
		/// support overrides. Only a handler that supports them builds its own override type.
		/// </summary>
		public static Daldevel.RemoteDesktopManager.Business.BaseConnectionOverride CreateConnectionOverride(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null || !handler.SupportConnectionOverrides) return new Daldevel.RemoteDesktopManager.Business.BaseConnectionOverride();
			return handler.CreateConnectionOverride();
		}
		
		/// <summary>
		/// Convenience overload that turns a null connection into null before the type and subtype
		/// lookup.
		/// </summary>
		public static ConnectionHandler FindHandler(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return null;
			return FindHandler(connection.ConnectionType, connection.ConnectionSubType);
		}
		
		/// <summary>
		/// A linear scan in registration order. The first handler whose Matches returns true wins,
		/// so the cost grows with the number of registered handlers, and null or empty subtypes are
		/// passed to Matches as they are.
		/// </summary>
		public static ConnectionHandler FindHandler(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			foreach (ConnectionHandler handler in handlers)
			{
				if (handler.Matches(connectionType, connectionSubType)) return handler;
			}
			return null;
		}
		
		/// <summary>
		/// Unmatched type and subtype pairs get the None category rather than an exception.
		/// </summary>
		public static Daldevel.RemoteDesktopManager.ConnectionCategory GetConnectionCategory(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return Daldevel.RemoteDesktopManager.ConnectionCategory.None;
			return handler.ConnectionCategory;
		}
		
		/// <summary>
		/// Does not look at the handler list. Credential maps to the Credential root,
		/// InventoryReport to Tool, and every other type, and also a null connection, maps to
		/// Session.
		/// </summary>
		public static Daldevel.RemoteDesktopManager.ConnectionRootType GetRootType(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return Daldevel.RemoteDesktopManager.ConnectionRootType.Session;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential) return Daldevel.RemoteDesktopManager.ConnectionRootType.Credential;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.InventoryReport) return Daldevel.RemoteDesktopManager.ConnectionRootType.Tool;
			return Daldevel.RemoteDesktopManager.ConnectionRootType.Session;
		}
		
		/// <summary>
		/// Credential and Group entries keep their connection string through dedicated helpers, so
		/// they are handled before the lookup. Any other type with no matching handler yields null.
		/// </summary>
		public static Daldevel.RemoteDesktopManager.Business.DataConnectionString GetConnectionString(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true)
		{
			if (connection == null) return null;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential) return CredentialHelper.GetConnectionString(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetConnectionString(connection);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return null;
			return handler.GetConnectionString(connection);
		}
		
		/// <summary>
		/// Returns an empty string rather than null for an unknown type, so the result can be shown
		/// directly.
		/// </summary>
		public static string GetTypeDisplayName(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return string.Empty;
			return handler.TypeDisplayName;
		}
		
		/// <summary>
		/// Both a null connection and an unmatched type give 0, which callers cannot tell apart
		/// from a handler that really reports port 0.
		/// </summary>
		public static int GetPort(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return 0;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return 0;
			return handler.GetPort(connection);
		}
		
		/// <summary>
		/// Group entries take their host from ConnectionTracker. DataEntry entries use the
		/// registry's formatted name, the same value GetHostDisplay returns for them.
		/// </summary>
		public static string GetHostName2(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetHostName(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetFormattedName(connection);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetHostName(connection);
		}
		
		/// <summary>
		/// Group and DataEntry go to their helpers. Note that a DataEntry's domain is its formatted
		/// address, the same value GetCredentialInfo puts in Domain.
		/// </summary>
		public static string GetDomain(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true)
		{
			if (connection == null) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetDomain(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetFormattedAddress(connection);
			// For Credential entries the resolve flag chooses between resolving through
			// CredentialHelper and reading the stored fields.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
			{
				CredentialResolution resolution = null;
				// With resolve true, the resolver result is used as is, and the block below is
				// skipped because it needs resolve to be false.
				if (resolve) resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
				// With resolve false, only the Default credential type is looked at. Any other
				// type leaves resolution null, so the method returns null instead of an empty
				// string.
				if (!resolve && connection.Credentials.CredentialType == Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.Default)
				{
					// When the password is prompted for, the stored domain is returned without
					// resolving. Otherwise the entry is resolved even though resolve was false.
					if (connection.Credentials.PromptForPassword) return connection.Credentials.Domain;
					resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
				}
				// A failed or skipped resolution gives null, unlike the empty string returned for
				// a null connection or an unmatched handler.
				if (resolution == null) return null;
				return resolution.Domain;
			}
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetDomain(connection);
		}
		
		/// <summary>
		/// Group and DataEntry values match GetHostName2. Only the handler branch differs, calling
		/// GetHostDisplay instead of GetHostName.
		/// </summary>
		public static string GetHostDisplay(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetHostName(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetFormattedName(connection);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetHostDisplay(connection);
		}
		
		/// <summary>
		/// For Group and DataEntry the summary is the same display name that GetDisplayName
		/// returns.
		/// </summary>
		public static string GetSummary(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetDisplayName(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetDisplayName(connection);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetSummary(connection);
		}
		
		/// <summary>
		/// Decides whether opening the connection has to ask the user for credentials. The checks
		/// run in a fixed order, and the first one that applies decides the answer.
		/// </summary>
		public static bool IsPromptRequired(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return false;
			// A non-empty dynamic credential value wins over every prompt flag, so the answer is
			// no even if PromptCredentials is set.
			if (!string.IsNullOrEmpty(connection.CredentialDynamicValue)) return false;
			// Any explicit prompt flag, or a credential reference equal to the empty-GUID string,
			// forces a prompt before the stored credentials are looked at.
			if (connection.PromptCredentials || connection.Credentials.PromptForCredential || connection.Credentials.PromptForPassword || connection.CredentialConnectionID == Guid.Empty.ToString()) return true;
			// Credential entries are judged by a resolution built from their own credentials. If
			// none can be built, no prompt is required.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
			{
				CredentialResolution credentialResolution = CredentialHelper.CreateResolution(connection.Credentials);
				if (credentialResolution == null) return false;
				return credentialResolution.RequiresPrompt(connection);
			}
			
			// A DataEntry carries its credential reference on its DataEntry part. Every other type
			// uses the connection's own CredentialConnectionID.
			bool isDataEntry = connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry;
			string credentialId = isDataEntry ? connection.DataEntry.CredentialConnectionID : connection.CredentialConnectionID;
			
			// Predefined ids name a built-in credential source and are handled here. Any other id
			// is treated as the id of a linked connection further down.
			if (Daldevel.RemoteDesktopManager.Business.Connection.IsPredefinedCredentialId(credentialId))
			{
				CredentialResolution resolution = null;
				// The id is compared with each decoded string-table entry in turn. The first equal
				// entry picks the resolution class that judges the stored credentials. A
				// predefined id that equals none of them leaves resolution null, and the method
				// then returns false.
				if (credentialId == StringTable.DecodeString(893894)) resolution = CredentialHelper.CreateResolution(connection.Credentials);
				else if (credentialId == StringTable.DecodeString(893967)) resolution = new InheritedCredentialResolution(connection.Credentials);
				else if (credentialId == StringTable.DecodeString(894040)) resolution = new PersonalCredentialResolution(connection.Credentials);
				else if (credentialId == StringTable.DecodeString(894113)) resolution = new UserVaultCredentialResolution(connection.Credentials);
				else if (credentialId == StringTable.DecodeString(894186)) resolution = new DefaultSettingsCredentialResolution(connection.Credentials);
				else if (credentialId == StringTable.DecodeString(894259)) resolution = new WindowsCredentialResolution(connection.Credentials);
				else if (credentialId == StringTable.DecodeString(894332))
				{
					// This source is never a reason to prompt for a DataEntry, so the check ends
					// before any lookup.
					if (isDataEntry) return false;
					// When the connection's own reference is this source, the vault is found by
					// name, and the result is written into PersonalConnectionID. Calling this
					// method can therefore change the connection.
					if (connection.CredentialConnectionID == StringTable.DecodeString(894332))
					{
						// The search string may contain variables, which are expanded against this
						// connection before the name lookup.
						string vaultName = PathNormalizer.ResolveVariables(connection.CredentialPrivateVaultSearchString, connection, 0, true);
						connection.PersonalConnectionID = ConnectionRegistry.GetConnectionIdByName(vaultName, true);
					}
					// If no vault was found, shown by an empty or empty-GUID PersonalConnectionID,
					// the user must be prompted. Only a located vault goes on to the personal
					// resolution check.
					if (connection.PersonalConnectionID == Guid.Empty.ToString() || string.IsNullOrEmpty(connection.PersonalConnectionID)) return true;
					resolution = new PersonalCredentialResolution(connection.Credentials);
				}
				// Only reached with resolution set by one of the branches above, or null for an
				// unrecognised predefined id.
				if (resolution != null) return resolution.RequiresPrompt(connection);
				return false;
			}
			
			// A non-predefined id is looked up as another connection. A missing target means no
			// prompt.
			Daldevel.RemoteDesktopManager.Business.Connection linkedConnection = ConnectionService2.FindConnection(credentialId);
			if (linkedConnection == null) return false;
			// Recurses on the linked connection, so a chain of links is followed until an entry
			// decides by its own flags or a predefined source.
			return IsPromptRequired(linkedConnection);
		}
		
		/// <summary>
		/// Like the other getters, Group and DataEntry use their helpers, Credential depends on the
		/// resolve flag, and everything else goes to the matching handler.
		/// </summary>
		public static string GetPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true)
		{
			if (connection == null) return string.Empty;
			// Contact entries never expose a password.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Contact) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetPassword(connection);
			// For a DataEntry the password slot is filled from the formatted path, the same value
			// GetCredentialInfo stores as Password.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetFormattedPath(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
			{
				CredentialResolution resolution = null;
				if (resolve) resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
				// With resolve false, only a Default-type credential that is not prompted is
				// resolved. Unlike GetUserName and GetDomain, a prompted entry does not fall back
				// to a stored value here, so it yields null.
				if (!resolve && connection.Credentials.CredentialType == Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.Default && !connection.Credentials.PromptForPassword) resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
				// null, not an empty string, marks a Credential entry that was not or could not be
				// resolved.
				if (resolution == null) return null;
				return resolution.ResolvedPassword;
			}
			
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetPassword(connection);
		}
		
		/// <summary>
		/// A null connection gives 0 but an unmatched type gives -1, so the two cases sort
		/// differently.
		/// </summary>
		public static int GetDefaultOrder(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return 0;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetDefaultOrder(connection);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			// -1 marks a type no handler knows. DataEntry entries get their order from the
			// registry above.
			if (handler == null) return -1;
			return handler.GetDefaultOrder(connection);
		}
		
		public static string GetToolTipText(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetToolTipText(connection);
		}
		
		public static string GetStatusText(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetStatusText(connection);
		}
		
		/// <summary>
		/// Collects user name, domain and password in one object, using the same per-type routing
		/// as GetUserName, GetDomain and GetPassword.
		/// </summary>
		public static RemoteDesktopManager.AddOn.CredentialInfo GetCredentialInfo(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true)
		{
			RemoteDesktopManager.AddOn.CredentialInfo info = new RemoteDesktopManager.AddOn.CredentialInfo();
			// A null connection still gets an empty, non-null info object.
			if (connection == null) return info;
			// DataEntry fields come from the registry's formatted URL, address and path, in that
			// order, for user name, domain and password.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry)
			{
				info.UserName = DataEntryRegistry.GetFormattedUrl(connection);
				info.Domain = DataEntryRegistry.GetFormattedAddress(connection);
				info.Password = DataEntryRegistry.GetFormattedPath(connection);
			}
			else if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group)
			{
				info.UserName = ConnectionTracker.GetUserName(connection);
				info.Domain = ConnectionTracker.GetDomain(connection);
				info.Password = ConnectionTracker.GetPassword(connection);
			}
			else if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
			{
				CredentialResolution resolution = null;
				// With resolve false, only a Default-type credential gets any values. Other types
				// leave resolution null and reach the null branch below.
				if (resolve) resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
				else if (connection.Credentials.CredentialType == Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.Default)
				{
					// A prompted Default credential returns its stored fields at once, without
					// resolving, so the password may be whatever is stored.
					if (connection.Credentials.PromptForPassword)
					{
						info.UserName = connection.Credentials.UserName;
						info.Domain = connection.Credentials.Domain;
						info.Password = connection.Credentials.Password;
						return info;
					}
					else
					{
						// A non-prompted Default credential is resolved even though resolve was
						// false.
						resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
					}
				}
				if (resolution != null)
				{
					info.UserName = resolution.UserName;
					info.Domain = resolution.Domain;
					info.Password = resolution.ResolvedPassword;
				}
				else
				{
					// This is the only path that returns null. It is taken when a Credential entry
					// was not or could not be resolved, so callers must check for null.
					info = null;
				}
			}
			else
			{
				// Any other type takes all three values from its handler. An unmatched type
				// returns the empty info object created at the top.
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler != null)
				{
					info.UserName = handler.GetUserName(connection);
					info.Domain = handler.GetDomain(connection);
					info.Password = handler.GetPassword(connection);
				}
			}
			return info;
		}
		
		/// <summary>
		/// The flow matches GetDomain: resolve true uses the resolver, and resolve false reads a
		/// prompted Default credential's stored user name or resolves a non-prompted one.
		/// </summary>
		public static string GetUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true)
		{
			if (connection == null) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetFormattedUrl(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetUserName(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
			{
				CredentialResolution resolution = null;
				// With resolve true, the else branch is skipped and resolution holds whatever the
				// resolver returned.
				if (resolve) resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
				else if (connection.Credentials.CredentialType == Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.Default)
				{
					// The stored user name is returned as is when the password is prompted for.
					if (connection.Credentials.PromptForPassword) return connection.Credentials.UserName;
					resolution = CredentialHelper.ResolveCredentials(connection, null, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Default, Daldevel.RemoteDesktopManager.CredentialResolveMode.Resolve);
				}
				// A non-Default credential type with resolve false ends here with null.
				if (resolution == null) return null;
				return resolution.UserName;
			}
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetUserName(connection);
		}
		
		/// <summary>
		/// Group and DataEntry use their helpers' display names. An unmatched handler gives an
		/// empty string.
		/// </summary>
		public static string GetDisplayName(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.GetDisplayName(connection);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.GetDisplayName(connection);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetDisplayName(connection);
		}
		
		/// <summary>
		/// A null connection gives null. Every other case gives an array, which may be empty.
		/// </summary>
		public static string[] GetConnectionAddOnIds(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return null;
			ConnectionHandler handler = FindHandler(connection);
			if (handler == null)
			{
				// With no matching handler, a GUID-formatted subtype is treated as a single add-on
				// id. For example, an unknown connection whose subtype is a GUID string returns a
				// one-element array, so HasAddOns reports true for it.
				if (Daldevel.Utils.StringUtils.IsGuid(connection.ConnectionSubType)) return new string[] { connection.ConnectionSubType };
				return new string[0];
			}
			else
			{
				return handler.GetConnectionAddOnIds(connection);
			}
		}
		
		/// <summary>
		/// Unknown types get an empty action array rather than null, so callers can enumerate it
		/// directly.
		/// </summary>
		public static RemoteDesktopManager.AddOn.IOpenedProcessAction[] GetOpenedProcessActions(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return new RemoteDesktopManager.AddOn.IOpenedProcessAction[0];
			return handler.OpenedProcessActions;
		}
		
		/// <summary>
		/// Asks the handler for the address and trims surrounding whitespace. A null or empty
		/// address is returned unchanged.
		/// </summary>
		public static string GetHostAddress(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			string address = handler.GetAddress(connection);
			// The trim is guarded because the handler's address may be null.
			if (!string.IsNullOrEmpty(address)) address = address.Trim();
			return address;
		}
		
		/// <summary>
		/// Returns the handler's embedded log-close mode without checking SupportEmbedded.
		/// GetEmbeddedLogCloseMode further down also returns None when embedded mode itself is
		/// unsupported.
		/// </summary>
		public static ConnectionLogCloseMode GetConnectionLogCloseMode(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return ConnectionLogCloseMode.None;
			return handler.SupportLogCloseEmbedded;
		}
		
		/// <summary>
		/// Returns the external log-close mode directly. GetExternalLogCloseMode further down also
		/// checks SupportExternal first.
		/// </summary>
		public static ConnectionLogCloseMode GetConnectionLogClosePartialMode(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return ConnectionLogCloseMode.None;
			return handler.SupportLogCloseExternal;
		}
		
		/// <summary>
		/// A null connection finds no handler and gives false. Otherwise this reports whether the
		/// matching handler supports embedded mode.
		/// </summary>
		public static bool SupportsMode(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			ConnectionHandler handler = FindHandler(connection);
			return handler != null && handler.SupportEmbedded;
		}
		
		/// <summary>
		/// The icon path is the handler key plus ".svg". For a Group entry with an empty subtype
		/// this is "Group.svg". A null connection gives a null key, and concatenating it gives just
		/// ".svg".
		/// </summary>
		public static string GetConnectionTypeSvgPath(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			return BuildHandlerKey(connection) + ".svg";
		}
		
		/// <summary>
		/// Credential entries keep their private key through CredentialHelper. Other types ask
		/// their handler, and an unknown type gives null.
		/// </summary>
		public static Daldevel.RemoteDesktopManager.Business.DataPrivateKey GetPrivateKey(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true)
		{
			if (connection == null) return null;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential) return CredentialHelper.GetPrivateKey(connection);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return null;
			return handler.GetPrivateKey(connection);
		}
		
		public static RemoteDesktopManager.AddOn.ISessionAction[] GetSessionActions(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return new RemoteDesktopManager.AddOn.ISessionAction[0];
			return handler.SessionActions;
		}
		
		/// <summary>
		/// Returns null for a null connection rather than a key.
		/// </summary>
		public static string BuildHandlerKey(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return null;
			return BuildHandlerKey(connection.ConnectionType, connection.ConnectionSubType);
		}
		
		/// <summary>
		/// Builds a string key from the type's enum name and the subtype.
		/// </summary>
		public static string BuildHandlerKey(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			// A null or empty subtype gives the enum name alone, for example "Group".
			if (string.IsNullOrEmpty(connectionSubType)) return connectionType.ToString();
			// Otherwise the subtype is appended with no separator, so Group with subtype "X" gives
			// "GroupX".
			return connectionType + connectionSubType;
		}
		
		/// <summary>
		/// Uses FindTypedHandler, so the per-type descriptor registries are asked before the
		/// generic handler list.
		/// </summary>
		public static string GetTypeName(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			var handler = FindTypedHandler(connection);
			if (handler == null) return string.Empty;
			return handler.TypeName(connection);
		}
		
		/// <summary>
		/// A DataEntry's URL is read straight from its DataEntry part rather than through the
		/// registry's formatted values.
		/// </summary>
		public static string GetUrl(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return string.Empty;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry)
				return connection.DataEntry.Url;
			
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return string.Empty;
			return handler.GetUrl(connection);
		}
		
		/// <summary>
		/// True only when GetConnectionAddOnIds returns a non-empty array. A null connection yields
		/// a null array and therefore false.
		/// </summary>
		public static bool HasAddOns(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			return !Daldevel.Utils.ArrayUtils.IsNullOrEmpty(GetConnectionAddOnIds(connection));
		}
		
		/// <summary>
		/// Each special type is checked by its own rule, for example VPN entries by whether the VPN
		/// is online and Document entries by whether they are embeddable. All other types depend on
		/// the feature check for their handler.
		/// </summary>
		public static bool IsSupported(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return false;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return DataEntryRegistry.AllConnectionTypesValid(connection.DataEntry);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential) return CredentialHelper.IsSupported(connection.Credentials);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Contact) return ContactHandlerRegistry.IsSupported(connection.MetaInformation);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.IsSupported(connection.GroupDetails);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.InventoryReport) return ToolRegistry.HasTool(connection.Tools);
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Document) return DocumentConnections.IsEmbeddable(connection.Document);
			// For VPN entries, "supported" means the VPN manager reports the VPN as online, not a
			// feature flag.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.VPN) return VpnManager.IsOnline(connection.VPN);
			
			// The handler is cast to ApplicationGroup and checked against the feature set. An
			// unmatched type is unsupported.
			ConnectionHandler handler = FindHandler(connection);
			if (handler != null) return Diagnostics2.Features.IsSupported((ApplicationGroup)handler);
			return false;
		}
		
		/// <summary>
		/// This overload has no special-type branches, so for types such as Group or Credential it
		/// can disagree with the connection overload above.
		/// </summary>
		public static bool IsSupported(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return Diagnostics2.Features.IsSupported((ApplicationGroup)handler);
			return false;
		}
		
		/// <summary>
		/// A null connection cannot be edited.
		/// </summary>
		public static bool CanEdit(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return false;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			// Unlike most checks here, an unknown type defaults to editable.
			if (handler == null) return true;
			return handler.CanEdit(connection);
		}
		
		/// <summary>
		/// Wraps an add-on in a SessionConnection and appends it, so it is reached only when no
		/// earlier handler matches the same type and subtype.
		/// </summary>
		public static void RegisterAddOn(RemoteDesktopManager.AddOn.ISessionAddOn addOn, bool isAddOn)
		{
			// A null add-on, or one whose AddOnID is the empty GUID, is ignored without error.
			if (addOn == null || addOn.AddOnID == Guid.Empty) return;
			SessionConnection handler = new SessionConnection(addOn);
			handler.IsAddOn = isAddOn;
			// There is no duplicate check. If a second registration matches the same key as an
			// earlier one, FindHandler keeps returning the earlier one.
			handlers.Add(handler);
		}
		
		/// <summary>
		/// Appends at the end with no null check. The handler must be non-null, because FindHandler
		/// calls Matches on every entry it passes.
		/// </summary>
		public static void RegisterHandler(ConnectionHandler handler)
		{
			handlers.Add(handler);
		}
		
		/// <summary>
		/// Mirrors GetConnectionString: Credential and Group entries store through their helpers,
		/// other types through their handler. A null connection or an unmatched type is a silent
		/// no-op.
		/// </summary>
		public static void SetConnectionString(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.DataConnectionString connectionString)
		{
			if (connection == null) return;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential) CredentialHelper.SetConnectionString(connection, connectionString);
			else if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) ConnectionTracker.SetConnectionString(connection, connectionString);
			else
			{
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler == null) return;
				handler.SetConnectionString(connection, connectionString);
			}
		}
		
		/// <summary>
		/// The connection is read without a null check, so callers must pass one. Group entries are
		/// updated through ConnectionTracker, and unmatched types are ignored.
		/// </summary>
		public static void SetHostName(Daldevel.RemoteDesktopManager.Business.Connection connection, string value)
		{
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) ConnectionTracker.SetHostName(connection, value);
			else
			{
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler == null) return;
				handler.SetHostName(connection, value);
			}
		}
		
		/// <summary>
		/// Same routing as SetHostName. A non-null connection is required.
		/// </summary>
		public static void SetDomain(Daldevel.RemoteDesktopManager.Business.Connection connection, string domain)
		{
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) ConnectionTracker.SetDomain(connection, domain);
			else
			{
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler == null) return;
				handler.SetDomain(connection, domain);
			}
		}
		
		/// <summary>
		/// For Group entries a login is stored through the same ConnectionTracker.SetUserName call
		/// that SetUserName uses. Other types use the handler's separate SetLogin.
		/// </summary>
		public static void SetLogin(Daldevel.RemoteDesktopManager.Business.Connection connection, string value)
		{
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) ConnectionTracker.SetUserName(connection, value);
			else
			{
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler == null) return;
				handler.SetLogin(connection, value);
			}
		}
		
		/// <summary>
		/// Converts the secure string to a plain string, then uses the string overload, so both
		/// overloads share one routing path.
		/// </summary>
		public static bool SetPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, System.Security.SecureString password)
		{
			return SetPassword(connection, Daldevel.Utils.StringUtils.FromSecureString(password));
		}
		
		/// <summary>
		/// Returns the helper's or handler's success flag. An unmatched type reports false. A
		/// non-null connection is required.
		/// </summary>
		public static bool SetPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, string password)
		{
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return ConnectionTracker.SetPassword(connection, password);
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return false;
			return handler.SetPassword(connection, password);
		}
		
		/// <summary>
		/// Has no special-type branches. Only a matching handler can store the port, and otherwise
		/// the call is a silent no-op.
		/// </summary>
		public static void SetPort(Daldevel.RemoteDesktopManager.Business.Connection connection, int port)
		{
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return;
			handler.SetPort(connection, port);
		}
		
		/// <summary>
		/// Same as SetPort. The URL is stored only when a handler matches the type.
		/// </summary>
		public static void SetUrl(Daldevel.RemoteDesktopManager.Business.Connection connection, string url)
		{
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler == null) return;
			handler.SetUrl(connection, url);
		}
		
		/// <summary>
		/// Group descriptions go through ConnectionTracker. Other types go through their handler.
		/// </summary>
		public static void SetDescription(Daldevel.RemoteDesktopManager.Business.Connection connection, string description)
		{
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) ConnectionTracker.SetDescription(connection, description);
			else
			{
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler == null) return;
				handler.SetDescription(connection, description);
			}
		}
		
		/// <summary>
		/// Same routing as SetLogin for Group entries. Other types call the handler's SetUserName.
		/// </summary>
		public static void SetUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, string value)
		{
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) ConnectionTracker.SetUserName(connection, value);
			else
			{
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler == null) return;
				handler.SetUserName(connection, value);
			}
		}
		
		/// <summary>
		/// A null connection is ignored. Credential keys go through CredentialHelper, the
		/// counterpart of GetPrivateKey.
		/// </summary>
		public static void SetPrivateKey(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.DataPrivateKey privateKey)
		{
			if (connection == null) return;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential) CredentialHelper.SetPrivateKey(connection, privateKey);
			else
			{
				ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
				if (handler == null) return;
				handler.SetPrivateKey(connection, privateKey);
			}
		}
		
		/// <summary>
		/// This and the capability checks below all read one flag from the matching handler and
		/// report false for an unknown type and subtype.
		/// </summary>
		public static bool SupportsAfterDisconnectEvent(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportAfterDisconnectEvent;
			return false;
		}
		
		/// <summary>
		/// Reports whether the type's handler allows editing many entries at once.
		/// </summary>
		public static bool SupportsBatchEdit(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportBatchEdit;
			return false;
		}
		
		/// <summary>
		/// Group entries support a connection string only when their group type is Database.
		/// Credential entries support one only when their credential type is ConnectionString.
		/// </summary>
		public static bool SupportsConnectionString(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return false;
			// GroupDetails is read without a null check once the type is Group.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return connection.GroupDetails.GroupType == Daldevel.RemoteDesktopManager.GroupConnectionType.Database;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential) return connection.Credentials.CredentialType == Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.ConnectionString;
			
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler != null) return handler.SupportConnectionString;
			return false;
		}
		
		/// <summary>
		/// Reports the handler's console capability. Nothing here depends on the connection's
		/// state.
		/// </summary>
		public static bool SupportsConsole(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportConsole;
			return false;
		}
		
		public static bool SupportsCredentialRepository(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportCredentialRepository;
			return false;
		}
		
		public static bool SupportsCredentials(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportCredentials;
			return false;
		}
		
		public static bool SupportsDualMonitor(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportDualMonitor;
			return false;
		}
		
		/// <summary>
		/// Document entries ask the document registry. Every other type uses the type, subtype and
		/// sub-mode overload.
		/// </summary>
		public static bool IsEmbeddedSupported(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return false;
			// Document entries never reach the handler list for this check.
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Document) return DocumentConnections.IsEmbeddedSupported(connection);
			return IsEmbeddedSupported(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode);
		}
		
		/// <summary>
		/// The handler is found first, and the sub-mode then chooses which capability is asked.
		/// </summary>
		public static bool IsEmbeddedSupported(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType, int subMode)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			// A sub-mode of 0 or less asks the general SupportEmbedded flag. A positive value, for
			// example 2, asks SupportsEmbeddedSubMode(2) instead.
			if (subMode <= 0)
			{
				if (handler != null) return handler.SupportEmbedded;
				return false;
			}
			else
			{
				if (handler != null) return handler.SupportsEmbeddedSubMode(subMode);
				return false;
			}
		}
		
		/// <summary>
		/// Same split as IsEmbeddedSupported, but for the external mode.
		/// </summary>
		public static bool IsExternalSupported(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return false;
			if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Document) return DocumentConnections.IsExternalSupported(connection);
			return IsExternalSupported(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode);
		}
		
		/// <summary>
		/// A sub-mode of 0 or less uses SupportExternal. A positive sub-mode is passed to
		/// SupportsExternalSubMode.
		/// </summary>
		public static bool IsExternalSupported(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType, int subMode)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (subMode <= 0)
			{
				if (handler != null) return handler.SupportExternal;
				return false;
			}
			else
			{
				if (handler != null) return handler.SupportsExternalSubMode(subMode);
				return false;
			}
		}
		
		/// <summary>
		/// Reports whether the type's handler can run fullscreen. An unknown type reports false.
		/// </summary>
		public static bool SupportsFullscreen(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportFullscreen;
			return false;
		}
		
		/// <summary>
		/// Unlike the flag checks, this passes the connection itself, so the handler can decide per
		/// entry.
		/// </summary>
		public static bool CanReconnect(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return false;
			ConnectionHandler handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			if (handler != null) return handler.CanReconnect(connection);
			return false;
		}

		/// <summary>
		/// Returns None both for an unknown type and for a handler without embedded support. Only a
		/// supporting handler's own mode is returned.
		/// </summary>
		public static RemoteDesktopManager.AddOn.ConnectionLogCloseMode GetEmbeddedLogCloseMode(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return RemoteDesktopManager.AddOn.ConnectionLogCloseMode.None;
			// This check makes the result differ from GetConnectionLogCloseMode, which skips it.
			if (!handler.SupportEmbedded) return RemoteDesktopManager.AddOn.ConnectionLogCloseMode.None;
			return handler.SupportLogCloseEmbedded;
		}
		
		/// <summary>
		/// External counterpart. None is returned when the handler does not support external mode.
		/// </summary>
		public static RemoteDesktopManager.AddOn.ConnectionLogCloseMode GetExternalLogCloseMode(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler == null) return RemoteDesktopManager.AddOn.ConnectionLogCloseMode.None;
			if (!handler.SupportExternal) return RemoteDesktopManager.AddOn.ConnectionLogCloseMode.None;
			return handler.SupportLogCloseExternal;
		}
		
		/// <summary>
		/// Reports the handler's logoff capability. An unknown type reports false.
		/// </summary>
		public static bool SupportsLogoff(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportLogoff;
			return false;
		}
		
		public static bool SupportsNoConsole(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportNoConsole;
			return false;
		}
		
		public static bool SupportsNoCredentialLogon(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportNoCredentialLogon;
			return false;
		}
		
		/// <summary>
		/// True only if every connection's type supports logon without credentials.
		/// </summary>
		public static bool SupportsNoCredentialLogon(Daldevel.RemoteDesktopManager.Business.Connection[] connections)
		{
			// A null array gives false, but an empty array gives true because the loop never runs.
			if (connections == null) return false;
			foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in connections)
			{
				// Stops at the first unsupported connection. Each element must be non-null, since
				// its type is read directly.
				if (!SupportsNoCredentialLogon(connection.ConnectionType, connection.ConnectionSubType)) return false;
			}
			// Reached only when no element failed the check.
			return true;
		}
		
		/// <summary>
		/// Reports whether the type's handler can be opened at all. An unknown type reports false.
		/// </summary>
		public static bool SupportsOpen(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportOpen;
			return false;
		}
		
		public static bool SupportsPing(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportPing;
			return false;
		}
		
		public static bool SupportsPreConnect(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportPreConnect;
			return false;
		}
		
		public static bool SupportsReconnectEmbedded(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportReconnectEmbedded;
			return false;
		}

		public static bool SupportsSessionRecording(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportSessionRecording;
			return false;
		}
		
		/// <summary>
		/// DataEntry and Group always report support for overrides, whatever the handler list
		/// holds.
		/// </summary>
		public static bool SupportsConnectionOverrides(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType)
		{
			// CreateConnectionOverride does not share these shortcuts. It only consults the
			// handler, so for these two types it returns a base override unless a handler matches.
			if (connectionType == Daldevel.RemoteDesktopManager.ConnectionType.DataEntry) return true;
			if (connectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group) return true;
			ConnectionHandler handler = FindHandler(connectionType, connectionSubType);
			if (handler != null) return handler.SupportConnectionOverrides;
			return false;
		}
		
		/// <summary>
		/// Asks the per-type descriptor registry first and falls back to the generic handler list.
		/// The fallback assigns a ConnectionHandler to this variable, so ConnectionHandler is an
		/// ISubTypedDocumentHandler.
		/// </summary>
		private static ISubTypedDocumentHandler FindTypedHandler(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
			if (connection == null) return null;
			ISubTypedDocumentHandler handler = null;
			switch (connection.ConnectionType)
			{
				case Daldevel.RemoteDesktopManager.ConnectionType.DataEntry:
				// A DataEntry with no type infos returns null at once and skips the generic
				// fallback below.
				if (connection.DataEntry.ConnectionTypeInfos.Length == 0) return null;
				// Only the first type info is used, even when a DataEntry lists several.
				handler = DataEntryRegistry.FindDescriptor(connection.DataEntry.ConnectionTypeInfos[0].DataEntryConnectionType, connection.DataEntry.ConnectionTypeInfos[0].SubConnectionType);
				break;
				
				case Daldevel.RemoteDesktopManager.ConnectionType.Group:
				// Group entries are looked up by their group type and the subtype stored in
				// GroupDetails, not by the connection's own subtype.
				handler = ConnectionTracker.FindHandler(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
				break;
				
				case Daldevel.RemoteDesktopManager.ConnectionType.Credential:
				handler = CredentialHelper.FindHandler(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
				break;
				
				case Daldevel.RemoteDesktopManager.ConnectionType.SessionTool:
				// SessionTool and InventoryReport share one lookup through their Tools data.
				case Daldevel.RemoteDesktopManager.ConnectionType.InventoryReport:
				handler = ToolRegistry.FindTool(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
				break;
				
				case Daldevel.RemoteDesktopManager.ConnectionType.Document:
				handler = DocumentConnections.FindHandler(connection.Document.DocumentType, connection.Document.ConnectionSubType);
				break;
				
				// Macro, DataReport and Contact, and any type not listed, leave the handler null,
				// so they always use the generic lookup.
				case Daldevel.RemoteDesktopManager.ConnectionType.Macro:
				break;
				
				case Daldevel.RemoteDesktopManager.ConnectionType.DataReport:
				break;
				
				case Daldevel.RemoteDesktopManager.ConnectionType.Contact:
				break;
			}
			// Also covers a per-type registry that found nothing, so every type except an empty
			// DataEntry gets a second chance from the handler list.
			if (handler == null) handler = FindHandler(connection.ConnectionType, connection.ConnectionSubType);
			return handler;
		}
		
		/// <summary>
		/// Called only from the static constructor. The order of the Add calls is the lookup
		/// priority, so moving a handler changes which one wins when two match the same type and
		/// subtype.
		/// </summary>
		private static void RegisterBuiltInHandlers()
		{
			// Each handler is created once here and shared by every lookup for the life of the
			// process.
			handlers.Add(new AzureStorageProvider());
			handlers.Add(new RdpHandler());
			handlers.Add(new SshShellHandler());
			handlers.Add(new VncHandler());
			handlers.Add(new TelnetHandler());
			handlers.Add(new HttpHandler());
			handlers.Add(new FtpHandler());
			handlers.Add(new SftpHandler());
			handlers.Add(new SshTunnelHandler());
			handlers.Add(new SerialPortHandler());
			handlers.Add(new WebDavHandler());
			handlers.Add(new LinuxTerminalHandler());
			handlers.Add(new PowerShellRemoteConsoleHandler());
			handlers.Add(new TeamViewerHandler());
			handlers.Add(new AnyDeskHandler());
			handlers.Add(new GoToMyPCHandler());
			handlers.Add(new CitrixWebHandler());
			handlers.Add(new CitrixIcaHandler());
			handlers.Add(new VMwareHorizonHandler());
			handlers.Add(new VMwareConsoleHandler());
			handlers.Add(new HyperVConsoleHandler());
			handlers.Add(new HyperVEnhancedSessionHandler());
			handlers.Add(new XenServerConsoleHandler());
			handlers.Add(new OracleVirtualBoxHandler());
			handlers.Add(new MySqlWorkbenchHandler());
			handlers.Add(new OracleSqlDeveloperHandler());
			handlers.Add(new SqlServerHandler());
			handlers.Add(new RemoteDesktopGatewayHandler());
			handlers.Add(new TerminalServicesHandler());
			handlers.Add(new WindowsExplorerHandler());
			handlers.Add(new FileExplorerHandler());
			handlers.Add(new PersistentFoldersHandler());
			handlers.Add(new FileTransferHandler());
			handlers.Add(new FtpsHandler());
			handlers.Add(new WinScpHandler());
			handlers.Add(new AmazonS3Handler());
			handlers.Add(new GoogleCloudStorageHandler());
			handlers.Add(new DropboxHandler());
			handlers.Add(new AwsCliHandler());
			handlers.Add(new WebConsoleHandler());
			handlers.Add(new WebBrowserHandler());
			handlers.Add(new AS400TerminalHandler());
			handlers.Add(new SecureCrtHandler());
			handlers.Add(new NoMachineHandler());
			handlers.Add(new RoyalTsxHandler());
			handlers.Add(new BitviseSshHandler());
			handlers.Add(new ActiveDirectoryBrowserHandler());
			handlers.Add(new IntelAmtHandler());
			handlers.Add(new RadminHandler());
			handlers.Add(new PuttyHandler());
			handlers.Add(new PuttyShellHandler());
			handlers.Add(new SshTerminalHandler());
			handlers.Add(new TelnetTerminalHandler());
			handlers.Add(new AppleRemoteDesktopHandler());
			handlers.Add(new ConsoleScriptHandler());
			handlers.Add(new ScriptHandler());
			handlers.Add(new RemoteScriptHandler());
			handlers.Add(new PowerShellHandler());
			handlers.Add(new VeeamBackupConsoleHandler());
			handlers.Add(new VeeamAgentHandler());
			handlers.Add(new VeeamBackupAndReplicationHandler());
			handlers.Add(new SplashtopHandler());
			handlers.Add(new WarriorFrameworkHandler());
			handlers.Add(new MicrosoftRemoteDesktopHandler());
			handlers.Add(new WebDavFolderHandler());
			handlers.Add(new SftpBrowserHandler());
			handlers.Add(new FtpBrowserHandler());
			handlers.Add(new MacOSApplicationHandler());
			handlers.Add(new TerminalHandler());
			handlers.Add(new ExternalApplicationHandler());
			handlers.Add(new ExternalProgramHandler());
			handlers.Add(new ShortcutHandler());
			handlers.Add(new FolderLinkHandler());
			handlers.Add(new ChatHandler());
			handlers.Add(new PasswordManagerTrackerHandler());
			handlers.Add(new MultiExecutionHandler());
			// Runs last, after every built-in handler is already in the list.
			AddOnRegistry2.RegisterBuiltInAddOns();
		}
	}
}
