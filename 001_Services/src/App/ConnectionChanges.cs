using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The outcome of refreshing entries from the data source: whether the data source changed, and the
	/// entries as they now are.
	/// </summary>
	public class ConnectionChanges
	{
		/// <summary>
		/// Initializes an outcome.
		/// </summary>
		public ConnectionChanges(bool hasRefreshed, params Connection[] connections)
		{
			HasRefreshed = hasRefreshed;
			Connections = connections ?? new Connection[0];
		}

		/// <summary>Gets whether the data source changed.</summary>
		public bool HasRefreshed { get; private set; }

		/// <summary>Gets the refreshed entries.</summary>
		public Connection[] Connections { get; private set; }
	}
}
