using System;

namespace RemoteDesktopManager.AddOn.VPNAddOn
{
	/// <summary>
	/// The parameters of a Cisco AnyConnect VPN entry, kept as XML in the entry.
	/// </summary>
	[Serializable]
	public class CiscoAnyConnectVPNConfiguration
	{
		/// <summary>Initializes a configuration with the client's usual window layout.</summary>
		public CiscoAnyConnectVPNConfiguration()
		{
			HostWindowIndex = 1;
			CredentialsWindowIndex = 1;
			ConnectAnywayWindowIndex = 1;
			ConnectionTimeout = 30;
		}

		/// <summary>Gets or sets the VPN server.</summary>
		public string Host { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the domain.</summary>
		public string Domain { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }

		/// <summary>Gets or sets the group chosen in the client.</summary>
		public string Group { get; set; }

		/// <summary>Gets or sets the seconds to wait for the connection.</summary>
		public int ConnectionTimeout { get; set; }

		/// <summary>Gets or sets whether the "Connect Anyway" confirmation is answered.</summary>
		public bool ConnectAnywayConfirmation { get; set; }

		/// <summary>Gets or sets the index of the window holding the host field.</summary>
		public int HostWindowIndex { get; set; }

		/// <summary>Gets or sets the index of the window holding the credential fields.</summary>
		public int CredentialsWindowIndex { get; set; }

		/// <summary>Gets or sets the index of the "Connect Anyway" window.</summary>
		public int ConnectAnywayWindowIndex { get; set; }

		/// <summary>Reads a configuration from its XML.</summary>
		public static CiscoAnyConnectVPNConfiguration FromXml(string xml)
		{
			return AddOnConfigurationSerializer.FromXml<CiscoAnyConnectVPNConfiguration>(xml);
		}

		/// <summary>Writes the configuration as XML.</summary>
		public string ToXml()
		{
			return AddOnConfigurationSerializer.ToXml(this);
		}
	}
}
