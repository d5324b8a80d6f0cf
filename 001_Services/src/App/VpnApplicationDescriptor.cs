using System;
using System.Collections.Generic;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Base of the VPN types: the VPN application and sub type, its images, whether it forwards a local port,
	/// and the client that opens it.
	/// </summary>
	public abstract class VpnApplicationDescriptor : ApplicationGroup, IAddOnConnection
	{
		private readonly Dictionary<Guid, int> preferredPorts = new Dictionary<Guid, int>();

		/// <summary>
		/// Initializes a descriptor for a VPN application and sub type.
		/// </summary>
		protected VpnApplicationDescriptor(VPNApplication application, string subType, string name)
			: base(application, subType, name)
		{
			Application = application;
		}

		/// <summary>Gets the VPN application.</summary>
		public VPNApplication Application { get; private set; }

		/// <summary>Gets the sub type of the VPN application.</summary>
		public string ApplicationSubType
		{
			get { return SubTypeValue; }
		}

		/// <summary>Gets the VPN application (the key of its images).</summary>
		public VPNApplication ConnectionType
		{
			get { return Application; }
		}

		/// <summary>Gets the sub type served (empty for the plain application).</summary>
		public string ConnectionSubType
		{
			get { return SubTypeValue; }
		}

		/// <summary>Gets whether the VPN type was brought by an add-on.</summary>
		public bool GetAddOnFlag
		{
			get { return IsAddOn; }
		}

		/// <summary>Gets whether the VPN forwards a local port to the session's host.</summary>
		public virtual bool PreferredPort
		{
			get { return false; }
		}

		/// <summary>Gets the large image.</summary>
		public virtual ImageResource LargeImage
		{
			get { return GetImage(null); }
		}

		/// <summary>Gets the small image.</summary>
		public virtual ImageResource SmallImage
		{
			get { return GetSmallIcon(null); }
		}

		/// <summary>Gets whether the VPN of an entry is open (its client runs), so the program can close it.</summary>
		public virtual bool CanDisconnect(Connection connection)
		{
			return connection != null && connection.VPN != null && VpnClient.IsRunning(connection.VPN);
		}

		/// <summary>Gets the VPN profiles the application knows on this machine.</summary>
		public virtual VpnItem[] GetAllVpnItems()
		{
			return new VpnItem[0];
		}

		/// <summary>Creates the client that opens the VPNs of the type (null when it has none).</summary>
		public abstract VpnClient GetVPNClient();

		/// <summary>Remembers the local port the VPN forwards for an entry.</summary>
		public virtual void SetPreferredPort(Connection connection, int port)
		{
			if (connection == null)
			{
				return;
			}
			lock (preferredPorts)
			{
				preferredPorts[connection.ID] = port;
			}
		}

		/// <summary>Gets the local port remembered for an entry (0 for none).</summary>
		internal int GetPreferredPort(Connection connection)
		{
			int port;
			lock (preferredPorts)
			{
				return connection != null && preferredPorts.TryGetValue(connection.ID, out port) ? port : 0;
			}
		}

		/// <summary>Builds a command line whose arguments are quoted as needed.</summary>
		protected static ProcessStartInfo Command(string program, params string[] arguments)
		{
			List<string> quoted = new List<string>();
			foreach (string argument in arguments)
			{
				if (!string.IsNullOrEmpty(argument))
				{
					quoted.Add(ClientLauncher.QuoteArgument(argument));
				}
			}
			return new ProcessStartInfo(program, string.Join(" ", quoted)) { UseShellExecute = false };
		}

		/// <summary>Gets the VPN server or profile of an entry.</summary>
		protected static string VpnName(Connection connection)
		{
			return connection == null || connection.VPN == null ? string.Empty : connection.VPN.VPNName ?? string.Empty;
		}

		/// <summary>Gets the user name the VPN uses: the entry's.</summary>
		protected static string VpnUser(Connection connection)
		{
			return connection == null ? string.Empty : connection.HostUserName ?? string.Empty;
		}
	}
}
