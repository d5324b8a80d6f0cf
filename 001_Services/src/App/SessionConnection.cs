using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of the entries opened by a session add-on.
	/// </summary>
	public class SessionConnection : ConnectionHandler
	{
		/// <summary>
		/// Creates the handler of the entries of a session add-on.
		/// </summary>
		public SessionConnection(RemoteDesktopManager.AddOn.ISessionAddOn sessionAddOn)
			: base(ConnectionType.Addon, sessionAddOn.AddOnID.ToString(), sessionAddOn.Name, 0, null)
		{
			this.SessionAddOn = sessionAddOn;
		}

		/// <summary>
		/// Add-on that opens the entries.
		/// </summary>
		public RemoteDesktopManager.AddOn.ISessionAddOn SessionAddOn { get; private set; }

		/// <summary>Gets whether the add-on opens entries in an external program.</summary>
		public override bool SupportOpen
		{
			get { return SessionAddOn.SupportExternal; }
		}

		/// <summary>
		/// Starts the session of an entry through its add-on, with the add-on settings the entry keeps.
		/// </summary>
		protected internal override System.Diagnostics.Process StartClient(Daldevel.RemoteDesktopManager.Business.Connection connection, ConnectionOpenContext context)
		{
			return SessionAddOn.ConnectExternal(connection.AddOn == null ? null : connection.AddOn.Properties);
		}
	}
}
