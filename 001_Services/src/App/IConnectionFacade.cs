using System.Collections.Generic;
using System.Security;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The entry file commands: .rdm files, exports, .rdp files, imports and data-source definitions.
	/// </summary>
	public interface IConnectionFacade
	{
		/// <summary>Appends an XML element holding a value.</summary>
		void AppendConnectionDetails(StringBuilder sb, string title, string rootPath, bool toUri = false);

		/// <summary>Joins the names of the entries on a host.</summary>
		string JoinValues(string first, string second);

		/// <summary>Exports entries as CSV in a password-protected ZIP.</summary>
		void UpdateConnections(IEnumerable<Connection> connections, string fileName, string sourceName);

		/// <summary>Exports entries as a password-protected HTML document.</summary>
		void UpdateConnectionsForced(Connection[] connections, string fileName, string sourceName);

		/// <summary>Exports entries as XML in a password-protected ZIP.</summary>
		void ApplyConnections(Connection[] connections, string fileName, string sourceName);

		/// <summary>Saves a data-source definition to an encrypted file.</summary>
		void SetConnectionSetting(string fileName, DataSourceBase dataSource);

		/// <summary>Exports the entries' hosts as CSV (extended adds port, description, name and groups).</summary>
		void SetConnectionsEnabled(string fileName, Connection[] connections, bool enabled);

		/// <summary>Saves entries to an .rdm file, encrypted with the master password when given.</summary>
		void LaunchConnections(string fileName, Connection[] connections, bool askUser, bool overrideCache, bool asyncResolve,
			SecureString masterPassword = null, bool isMasterPasswordSensitive = false);

		/// <summary>Writes an entry as an .rdp file.</summary>
		void OpenConnection(Connection connection, string fileName, OpenConnectionMode mode);

		/// <summary>Formats an XML element holding a value.</summary>
		string ReadSetting(string title, string rootPath);

		/// <summary>Loads data-source definitions from an encrypted file.</summary>
		DataSourceBase[] GetConnectionSettings(string fileName);

		/// <summary>Prepares the entries of a file for import into a group.</summary>
		ConnectionQueryResult SearchConnections(string dataName, string fileName, SearchOptions options = null);

		/// <summary>Prepares entries for import into a group (rights, duplicates, saving).</summary>
		ConnectionQueryResult SearchConnections(string dataName, Connection[] connections, bool includeInformation = true, SearchOptions options = null);

		/// <summary>Imports dropped or selected files into a group.</summary>
		void ValidateNames(IEnumerable<string> lookupId, bool isSensitive, string dataName);

		/// <summary>Loads the entries of an .rdm file.</summary>
		Connection[] GetConnectionsByName(string fileName);

		/// <summary>Builds the .rdp content of an entry.</summary>
		string GetConnectionUrl(Connection connection, OpenConnectionMode mode);
	}
}
