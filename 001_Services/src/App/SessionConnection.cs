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
	}
}
