using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The special entries of the loaded data source: its settings entry (which keeps the data version), the
	/// selected entry and the entry being followed.
	/// </summary>
	public static class ConnectionService
	{
		private static Connection settingsConnection;

		/// <summary>Gets the entry that keeps the data source's root information (its settings entry).</summary>
		public static Connection Data
		{
			get { return settingsConnection; }
		}

		/// <summary>Gets whether the data source has a settings entry.</summary>
		public static bool HasData
		{
			get { return settingsConnection != null && settingsConnection.Root != null; }
		}

		/// <summary>Gets whether upgrade steps remain to be applied to the data source.</summary>
		public static bool HasPendingFix
		{
			get { return HasData && settingsConnection.Root.DataVersion + 1 < ConnectionMaintenance.Fixers.Length; }
		}

		/// <summary>Gets the entry whose data version the upgrade steps advance.</summary>
		public static Connection PendingFixConnection
		{
			get { return settingsConnection; }
		}

		/// <summary>Sets the settings entry of the loaded data source.</summary>
		public static Connection SettingsConnection
		{
			set { settingsConnection = value; }
		}

		/// <summary>Sets the entry selected in the navigation.</summary>
		public static Connection SelectedConnection
		{
			set { Selected = value; }
		}

		/// <summary>Sets the entry whose changes are followed.</summary>
		public static Connection TrackConnection
		{
			set { Tracked = value; }
		}

		/// <summary>Gets the entry selected in the navigation.</summary>
		internal static Connection Selected { get; private set; }

		/// <summary>Gets the entry whose changes are followed.</summary>
		internal static Connection Tracked { get; private set; }

		/// <summary>Forgets the special entries (when a data source is loaded).</summary>
		public static void Clear()
		{
			settingsConnection = null;
			Selected = null;
			Tracked = null;
		}

		/// <summary>Forgets the entries that refer to the previous load (selection and followed entry).</summary>
		public static void ResetCache()
		{
			Selected = null;
			Tracked = null;
		}

		/// <summary>Saves an entry to the current data source.</summary>
		public static bool Save(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}
			return ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, ConnectionDataSourceDestination.Auto);
		}
	}
}
