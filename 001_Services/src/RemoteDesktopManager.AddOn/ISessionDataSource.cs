using System;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Storage of entries given by a data source add-on. Entries are exchanged serialized.
	/// </summary>
	public interface ISessionDataSource
	{
		/// <summary>
		/// Whether the storage may only be read.
		/// </summary>
		bool IsReadOnly { get; }

		/// <summary>
		/// The entries, serialized.
		/// </summary>
		string[] GetConnections();

		/// <summary>
		/// Saves an entry (serialized). False when it was not saved.
		/// </summary>
		bool SaveConnection(Guid id, string content);

		/// <summary>
		/// Deletes an entry. False when it was not deleted.
		/// </summary>
		bool DeleteConnection(Guid id);
	}
}
