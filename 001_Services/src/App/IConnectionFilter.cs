using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Arranges a list of entries: adds an entry to it, and keeps the roots of its folders.
	/// </summary>
	public interface IConnectionFilter
	{
		/// <summary>Returns the entries with one more entry added.</summary>
		Connection[] AppendConnection(Connection[] connections, Connection connectionToAdd);

		/// <summary>Returns the roots of the folders of the entries.</summary>
		List<Connection> FilterConnections(Connection[] connections, bool includeNested = false, bool sorted = true);
	}
}
