using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// What the browser extension is told of the entries, and what it may do with them.
	/// </summary>
	public interface IBrowserExtension
	{
		/// <summary>Gets the id of the browser extension.</summary>
		Guid BrowserId { get; }

		/// <summary>Gets what the extension is told of an entry.</summary>
		BrowserExtensionMetaData GetMetaData(Connection connection);

		/// <summary>Gets the address an entry opens in the browser.</summary>
		string GetBrowserUrl(Connection connection);

		/// <summary>Gets the name of the browser an entry opens in.</summary>
		string GetBrowserName(Connection connection);

		/// <summary>Gets whether the user may open an entry.</summary>
		bool CanOpen(Connection connection, bool silent);

		/// <summary>Gets whether the user may edit an entry.</summary>
		bool CanEdit(Connection connection, bool silent);

		/// <summary>Gets whether the user may delete an entry.</summary>
		bool CanDelete(Connection connection, bool silent);

		/// <summary>Gets whether the user may copy an entry (to the clipboard, or as a new entry).</summary>
		bool CanCopy(Connection connection, bool forClipboard);

		/// <summary>Gets whether the user may share an entry.</summary>
		bool CanShare(Connection connection, bool silent = false);

		/// <summary>Gets whether the user may run an entry.</summary>
		bool CanRun(Connection connection, bool silent);

		/// <summary>Gets whether the user may synchronize an entry.</summary>
		bool CanSync(Connection connection, bool silent);
	}
}
