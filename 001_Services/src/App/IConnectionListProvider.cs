using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The entry lists and lookups of the current vault.
	/// </summary>
	public interface IConnectionListProvider
	{
		/// <summary>Gets the entries available to the user.</summary>
		Connection[] RecentConnections { get; }

		/// <summary>Gets the loaded entries.</summary>
		Connection[] FavoriteConnections { get; }

		/// <summary>Gets the entries with their children.</summary>
		Connection[] SelectedConnections { get; }

		/// <summary>Gets the data entries.</summary>
		Connection[] ExpandedConnections { get; }

		/// <summary>Gets the number of items.</summary>
		int ConnectionCount { get; }

		/// <summary>Gets whether the private vault is shown.</summary>
		bool IsReady { get; }

		/// <summary>Gets whether the data source is read-only.</summary>
		bool IsDefault { get; }

		/// <summary>Gets whether the user is logged on the data source.</summary>
		bool IsDirty { get; }

		/// <summary>Gets whether the vault is available.</summary>
		bool IsReadOnly { get; }

		/// <summary>Gets the entries of the group path.</summary>
		Connection[] GetAllConnections();

		/// <summary>Finds an entry by id.</summary>
		Connection GetConnectionByName(string id);

		/// <summary>Finds the group entry of a group name.</summary>
		Connection FindConnection(string groupName, bool includeSubGroups = true);

		/// <summary>Gets the entries of a group.</summary>
		Connection[] GetConnectionsByFolder(string groupName);

		/// <summary>Gets the entries under a group.</summary>
		Connection[] SearchConnections(string groupName);

		/// <summary>Gets the id of an entry by name.</summary>
		string ResolvePath(string name, bool ignoreCase);

		/// <summary>Gets the current user key.</summary>
		string GetDefaultPath();

		/// <summary>Gets whether the vault holds the entry.</summary>
		bool CanEdit(Connection connection);

		/// <summary>Reloads the entries.</summary>
		void Reload();

		/// <summary>Saves the user key.</summary>
		void Open(string key);
	}
}
