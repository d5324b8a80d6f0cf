namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Constants of the audit and the kinds of entries the audit tells apart.
	/// </summary>
	public static class AuditConstants
	{
		/// <summary>
		/// Audit mode written when an entry is updated (1 insert, 2 update, 3 delete).
		/// </summary>
		public const int Update = 2;

		/// <summary>
		/// Identifier of the default repository.
		/// </summary>
		public static readonly Guid DefaultRepositoryId = Guid.Empty;

		/// <summary>
		/// Tells whether an entry is the root of the tree.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsRoot(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Root;
		}

		/// <summary>
		/// Tells whether an entry is a folder.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsGroup(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Group || (includeRelatedTypes && (t == ConnectionType.ConnectionGroup || t == ConnectionType.SessionFolder || t == ConnectionType.VirtualGroup || t == ConnectionType.DataGroup || t == ConnectionType.FolderLink || t == ConnectionType.PersistentFolders));
		}

		/// <summary>
		/// Tells whether an entry is a plain folder.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsGroupFolder(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Group || (includeRelatedTypes && (t == ConnectionType.SessionFolder || t == ConnectionType.FolderLink));
		}

		/// <summary>
		/// Tells whether an entry is a folder of data entries.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsDataGroupEntry(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.DataGroup;
		}

		/// <summary>
		/// Tells whether an entry is a credential.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsCredential(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Credential || (includeRelatedTypes && (t == ConnectionType.Credentials || t == ConnectionType.CredentialRepository));
		}

		/// <summary>
		/// Tells whether an entry is a credential entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsCredentialEntry(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Credential || (includeRelatedTypes && (t == ConnectionType.Credentials));
		}

		/// <summary>
		/// Tells whether an entry is a password (credential) entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsPassword(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Credential || (includeRelatedTypes && (t == ConnectionType.Credentials || t == ConnectionType.CredentialRepository || t == ConnectionType.TeamVault));
		}

		/// <summary>
		/// Tells whether an entry is a data entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsDataEntry(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.DataEntry || (includeRelatedTypes && (t == ConnectionType.DataReport || t == ConnectionType.InventoryReport));
		}

		/// <summary>
		/// Tells whether an entry is a document.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsDocument(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Document;
		}

		/// <summary>
		/// Tells whether an entry is a contact.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsContact(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Contact;
		}

		/// <summary>
		/// Tells whether an entry is an add-on entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsAdapter(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Addon || (includeRelatedTypes && (t == ConnectionType.PluginWithWrapper || t == ConnectionType.SpecialPluginConnection));
		}

		/// <summary>
		/// Tells whether an entry is an entry run by an add-on.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsMasterCustom(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Addon || (includeRelatedTypes && (t == ConnectionType.PluginWithWrapper || t == ConnectionType.SpecialPluginConnection || t == ConnectionType.MacroRdpTerminalServicesPlugin));
		}

		/// <summary>
		/// Tells whether an entry is an application tool.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsMasterApplication(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.ApplicationTool || (includeRelatedTypes && (t == ConnectionType.ExternalTool || t == ConnectionType.Tools || t == ConnectionType.ToolConnection || t == ConnectionType.External));
		}

		/// <summary>
		/// Tells whether an entry is a directory browser.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsMasterDirectory(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.ActiveDirectoryBrowser || (includeRelatedTypes && (t == ConnectionType.FileExplorerConnection || t == ConnectionType.File));
		}

		/// <summary>
		/// Tells whether an entry is a meta entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsMasterMetaConnection(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.MetaConnection || (includeRelatedTypes && (t == ConnectionType.MetaInformation || t == ConnectionType.MultiExec));
		}

		/// <summary>
		/// Tells whether an entry is a terminal session.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsMasterTerminal(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.Terminal || (includeRelatedTypes && (t == ConnectionType.Telnet || t == ConnectionType.TelnetConnection || t == ConnectionType.SSHShell || t == ConnectionType.SshShell || t == ConnectionType.Ssh || t == ConnectionType.SshConnection || t == ConnectionType.PuTTY || t == ConnectionType.PuttyShell || t == ConnectionType.LinuxConnection || t == ConnectionType.SerialConnection || t == ConnectionType.SecureCrtConnection));
		}

		/// <summary>
		/// Tells whether an entry is a web session.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsMasterWeb(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.WebBrowser || (includeRelatedTypes && (t == ConnectionType.Web || t == ConnectionType.HttpConnection || t == ConnectionType.WebConsoleConnection));
		}

		/// <summary>
		/// Tells whether an entry is a session tool or script.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsSessionScriptTool(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.SessionTool || (includeRelatedTypes && (t == ConnectionType.Script || t == ConnectionType.RemoteScript || t == ConnectionType.Powershell || t == ConnectionType.WindowsPowerShell || t == ConnectionType.ConsoleScriptConnection || t == ConnectionType.Macro));
		}

		/// <summary>
		/// Tells whether an entry is a virtual folder filled by a search.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsSearch(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null)
			{
				return false;
			}

			var t = connection.ConnectionType;
			return t == ConnectionType.VirtualGroup;
		}

		/// <summary>
		/// Tells whether an entry holds items (the root or a folder).
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds of folders count too.</param>
		/// <returns><c>true</c> when it does.</returns>
		public static bool IsContainer(Connection connection, bool includeRelatedTypes)
		{
			return IsRoot(connection, includeRelatedTypes) || IsGroup(connection, includeRelatedTypes);
		}

		/// <summary>
		/// Tells whether an entry is outside any folder.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether folders count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsStandalone(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null || string.IsNullOrEmpty(connection.Group) == false)
			{
				return false;
			}

			return includeRelatedTypes || !IsContainer(connection, true);
		}

		/// <summary>
		/// Tells whether an entry is in the tree: the root, a folder, or an entry in a folder.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds of folders count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsTree(Connection connection, bool includeRelatedTypes)
		{
			return IsContainer(connection, includeRelatedTypes) || (connection != null && !string.IsNullOrEmpty(connection.Group));
		}

		/// <summary>
		/// Tells whether an entry is a remote session (neither a folder, a credential, an information entry nor a tool).
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count when excluding.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsRemoteSession(Connection connection, bool includeRelatedTypes)
		{
			return connection != null
				&& !IsContainer(connection, true)
				&& !IsCredential(connection, true)
				&& !IsDataEntry(connection, true)
				&& !IsDocument(connection, includeRelatedTypes)
				&& !IsContact(connection, includeRelatedTypes)
				&& !IsSessionScriptTool(connection, includeRelatedTypes)
				&& !IsMasterApplication(connection, includeRelatedTypes)
				&& !IsMasterMetaConnection(connection, includeRelatedTypes);
		}

		/// <summary>
		/// Tells whether an entry is a session or an information entry (data entry, document or contact).
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsSessionOrInformation(Connection connection, bool includeRelatedTypes)
		{
			return IsRemoteSession(connection, includeRelatedTypes)
				|| IsDataEntry(connection, includeRelatedTypes)
				|| IsDocument(connection, includeRelatedTypes)
				|| IsContact(connection, includeRelatedTypes);
		}

		/// <summary>
		/// Tells whether an entry is a favorite: the data sources store favorites as entries of the kind "Favorite".
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the related kinds count too (unused: favorites have one kind).</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsFavorite(Connection connection, bool includeRelatedTypes)
		{
			return connection != null && string.Equals(connection.ConnectionType.ToString(), "Favorite", StringComparison.Ordinal);
		}

		/// <summary>
		/// Tells whether an entry exists and has a kind.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeRelatedTypes">Whether the root counts as valid.</param>
		/// <returns><c>true</c> when it is valid.</returns>
		public static bool IsValid(Connection connection, bool includeRelatedTypes)
		{
			if (connection == null || !System.Enum.IsDefined(typeof(ConnectionType), connection.ConnectionType))
			{
				return false;
			}

			return includeRelatedTypes || !IsRoot(connection, true);
		}

		/// <summary>
		/// Id of the browser extension, under which its reads of the entries are told apart.
		/// </summary>
		public static readonly Guid BrowserId = new Guid("5d0ba1e4-3f6c-4c57-9a0e-8b2d6a41c7f3");

		/// <summary>
		/// Gets what the browser extension is told of an entry the user may see.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns>The entry's id, name, folder, address, user name and browser; null when the user may not see it.</returns>
		public static BrowserExtensionMetaData GetMetaData(Connection connection)
		{
			if (connection == null || !RightsService.CanView(connection, false))
			{
				return null;
			}

			return new BrowserExtensionMetaData
			{
				ConnectionID = connection.ID,
				Name = connection.Name,
				Group = connection.Group,
				Url = GetBrowserUrl(connection),
				UserName = ConnectionHandlerRegistry.GetUserName(connection, true),
				BrowserName = GetBrowserName(connection)
			};
		}

		/// <summary>
		/// Gets the address an entry opens in the browser (its url, else its host), variables resolved.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns>The address; null without entry or address.</returns>
		public static string GetBrowserUrl(Connection connection)
		{
			if (connection == null || string.IsNullOrEmpty(connection.WebBrowserUrl))
			{
				return null;
			}

			return PathNormalizer.ResolveVariables(connection.WebBrowserUrl, connection, 0, true);
		}

		/// <summary>
		/// Gets the name of the browser an entry opens in: its own, else the one of the options.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns>The name of the browser; null without entry.</returns>
		public static string GetBrowserName(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			var application = connection.WebBrowserApplication;
			if (application == WebBrowserApplication.Default && OptionManager.CurrentOption != null)
			{
				application = OptionManager.CurrentOption.DefaultWebBrowserApplication;
			}

			return application.ToString();
		}

		/// <summary>Gets whether the user may open an entry; tells the user when not, unless silent.</summary>
		public static bool CanOpen(Connection connection, bool silent)
		{
			return Allowed(connection != null && RightsService.CanOpen(connection), silent);
		}

		/// <summary>Gets whether the user may edit an entry; tells the user when not, unless silent.</summary>
		public static bool CanEdit(Connection connection, bool silent)
		{
			return Allowed(connection != null && RightsService.CanView(connection, false) && RightsService.CanEdit(connection), silent);
		}

		/// <summary>Gets whether the user may delete an entry; tells the user when not, unless silent.</summary>
		public static bool CanDelete(Connection connection, bool silent)
		{
			return Allowed(RightsService.CanDelete(connection, false), silent);
		}

		/// <summary>
		/// Gets whether the user may copy an entry: to the clipboard when the user may see it, as a new entry
		/// when the user may also add entries.
		/// </summary>
		public static bool CanCopy(Connection connection, bool forClipboard)
		{
			return forClipboard ? RightsService.CanView(connection, false) : connection != null && RightsService.CanCopy(connection, false);
		}

		/// <summary>Gets whether the user may share an entry (hand a copy of it); tells the user when not, unless silent.</summary>
		public static bool CanShare(Connection connection, bool silent)
		{
			return Allowed(connection != null && RightsService.CanCopy(connection, false), silent);
		}

		/// <summary>Gets whether the user may run an entry; tells the user when not, unless silent.</summary>
		public static bool CanRun(Connection connection, bool silent)
		{
			return Allowed(RightsService.CanRun(connection, false), silent);
		}

		/// <summary>Gets whether the user may synchronize an entry (which rewrites it); tells the user when not, unless silent.</summary>
		public static bool CanSync(Connection connection, bool silent)
		{
			return CanEdit(connection, silent);
		}

		private static bool Allowed(bool allowed, bool silent)
		{
			if (!allowed && !silent)
			{
				global::AppHost.Dialogs.ShowWarning(Messages.AccessDenied, true);
			}

			return allowed;
		}
	}
}
