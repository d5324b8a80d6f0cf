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
	}
}
