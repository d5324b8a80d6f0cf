using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Copies and pastes entries and text through the clipboard.
	/// </summary>
	public interface IConnectionRepository
	{
		/// <summary>Gets whether the clipboard holds entries.</summary>
		bool IsEnabled { get; }

		/// <summary>Copies entries (with their credentials) to the clipboard.</summary>
		void MergeConnections(Connection[] connections, Connection[] targets, ConnectionMergeOptions options);

		/// <summary>Copies a text to the clipboard.</summary>
		bool HasConnection(string value);

		/// <summary>Copies a text to the clipboard by the configured method.</summary>
		bool IsConnectionNameUsed(string value);

		/// <summary>Gets the text of the clipboard.</summary>
		string GetDefaultFolder();

		/// <summary>Pastes the entries of the clipboard into a group.</summary>
		Connection[] FindConnections(string dataName);

		/// <summary>Sets the text of the clipboard.</summary>
		bool ContainsConnection(string text);
	}
}
