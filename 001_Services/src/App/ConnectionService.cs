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

		/// <summary>Gets or sets the entry worked on: the selected one, or the session last opened.</summary>
		public static Connection ActiveConnection
		{
			get { return Selected; }
			set { Selected = value; }
		}

		/// <summary>Gets whether the entry worked on can be opened.</summary>
		public static bool IsEnabled
		{
			get { return Selected != null && ConnectionHandlerRegistry.CanOpen(Selected); }
		}

		/// <summary>Gets whether the entry worked on is locked.</summary>
		public static bool IsLocked
		{
			get { return Selected != null && ConnectionRestrictions.IsLocked(Selected); }
		}

		/// <summary>Gets whether the entry worked on can't be edited.</summary>
		public static bool IsReadOnly
		{
			get { return Selected == null || !ConnectionHandlerRegistry.CanEdit(Selected); }
		}

		/// <summary>Gets whether there is an entry worked on.</summary>
		public static bool IsVisible
		{
			get { return Selected != null; }
		}

		/// <summary>Opens the entry worked on.</summary>
		public static void Connect()
		{
			if (IsEnabled)
			{
				AppHost.SessionRecorder.OpenConnection(Selected, OpenConnectionMode.Default);
			}
		}

		/// <summary>Takes an opened entry as the one worked on.</summary>
		public static void Attach(Connection connection)
		{
			Selected = connection;
		}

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
