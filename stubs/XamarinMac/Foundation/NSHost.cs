// Stand-in for macOS Foundation: a host resolved through the system's name resolution.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Foundation
{
	/// <summary>
	/// A host on the network.
	/// </summary>
	public class NSHost : NSObject
	{
		NSHost(string name, string[] addresses)
		{
			Name = name;
			Addresses = addresses;
		}

		/// <summary>
		/// Resolves a host name; a name that does not resolve gives a host without addresses; an address is its own host (the
		/// unspecified address 0.0.0.0 included, as on macOS).
		/// </summary>
		public static NSHost FromName(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			string[] addresses;
			IPAddress literal;
			if (IPAddress.TryParse(name, out literal))
				return new NSHost(name, new[] { literal.ToString() });
			try
			{
				addresses = Dns.GetHostAddresses(name).OrderBy(address => address.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).Select(address => address.ToString()).ToArray();
			}
			catch (SocketException)
			{
				addresses = new string[0];
			}
			return new NSHost(name, addresses);
		}

		/// <summary>
		/// The host name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// All addresses of the host.
		/// </summary>
		public string[] Addresses { get; private set; }

		/// <summary>
		/// The first address (IPv4 first); null when the host has none.
		/// </summary>
		public string Address
		{
			get { return Addresses.Length > 0 ? Addresses[0] : null; }
		}
	}
}
