using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The entry a lookup found, and whether it found one.
	/// </summary>
	public class ConnectionResult
	{
		/// <summary>
		/// Initializes the result of a lookup.
		/// </summary>
		public ConnectionResult(Connection connection)
		{
			Connection = connection;
		}

		/// <summary>Gets the entry found (null when none).</summary>
		public Connection Connection { get; private set; }

		/// <summary>Gets whether an entry was found.</summary>
		public bool Success
		{
			get { return Connection != null; }
		}
	}
}
