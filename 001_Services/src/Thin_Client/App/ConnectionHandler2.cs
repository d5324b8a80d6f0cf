/*
 * Exposes the static ConnectionService through the connection-handler interface. Every state flag
 * and the active connection are read from and written to that shared service, so a change made
 * through one instance is seen by all.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public sealed class ConnectionHandler2 : IConnectionHandler, IConnectionType
	{
		/// <summary>
		/// The field is static, so one value is shared across all instances; it starts as null.
		/// </summary>
		public static string SharedMessage = null;

		#region Methods / Public
		public bool IsEnabled
		{
			get
			{
				return ConnectionService.IsEnabled;
			}
		}
		public bool IsLocked
		{
			get { return ConnectionService.IsLocked; }
		}
		public bool IsReadOnly
		{
			get
			{
				return ConnectionService.IsReadOnly;
			}
		}
		public bool IsVisible
		{
			get { return ConnectionService.IsVisible; }
		}
		public Connection ActiveConnection
		{
			get
			{
				return ConnectionService.ActiveConnection;
			}
			set
			{
				ConnectionService.ActiveConnection = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953405);
			}
		}

		public void Connect()
		{
			ConnectionService.Connect();
		}
		public void Attach(Connection connection)
		{
			ConnectionService.Attach(connection);
		}
		#endregion
	}
}
