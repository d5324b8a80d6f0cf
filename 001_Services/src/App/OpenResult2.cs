using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// An opened VPN: the VPN application that opened it, its name, the entries it serves and how sessions
	/// reach their hosts through it.
	/// </summary>
	public class OpenResult2
	{
		/// <summary>
		/// Initializes an opened VPN.
		/// </summary>
		public OpenResult2(VPNApplication application, string applicationSubType, string name, Connection vpnConnection, bool opened)
		{
			Application = application;
			ApplicationSubType = applicationSubType ?? string.Empty;
			Name = name;
			VPNConnection = vpnConnection;
			Owner = vpnConnection;
			Opened = opened;
			ForceLocalhost = DefaultBoolean.Default;
		}

		/// <summary>Gets the VPN application.</summary>
		public VPNApplication Application { get; private set; }

		/// <summary>Gets the sub type of the VPN application.</summary>
		public string ApplicationSubType { get; private set; }

		/// <summary>Gets the name of the VPN (its profile or server).</summary>
		public string Name { get; private set; }

		/// <summary>Gets whether the VPN was opened.</summary>
		public bool Opened { get; private set; }

		/// <summary>Gets or sets whether the VPN was already up (nothing was opened).</summary>
		public bool Ready { get; set; }

		/// <summary>Gets or sets the entry that holds the VPN settings.</summary>
		public Connection VPNConnection { get; set; }

		/// <summary>Gets or sets the entry the VPN was opened for.</summary>
		public Connection Owner { get; set; }

		/// <summary>Gets or sets the local port forwarded through the VPN (0 for none).</summary>
		public int DynamicPort { get; set; }

		/// <summary>Gets or sets whether sessions connect to localhost through the VPN.</summary>
		public DefaultBoolean ForceLocalhost { get; set; }

		/// <summary>Gets when the VPN closes: the entry's setting.</summary>
		public VPNCloseMode CloseMode
		{
			get { return VPNConnection == null || VPNConnection.VPN == null ? default(VPNCloseMode) : VPNConnection.VPN.CloseMode; }
		}

		/// <summary>Gets or sets the process of the VPN client, when it runs as one.</summary>
		internal System.Diagnostics.Process Process { get; set; }
	}
}
