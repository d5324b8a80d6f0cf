namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// An entry linked to another, with where its settings come from.
	/// </summary>
	public class LinkedConnection
	{
		/// <summary>
		/// Links an entry.
		/// </summary>
		public LinkedConnection(Connection connection, LinkedConnectionInfoOrigin origin)
		{
			this.Connection = connection;
			this.Origin = origin;
		}

		/// <summary>
		/// Linked entry.
		/// </summary>
		public Connection Connection { get; set; }

		/// <summary>
		/// Where the settings of the linked entry come from.
		/// </summary>
		public LinkedConnectionInfoOrigin Origin { get; set; }
	}
}
