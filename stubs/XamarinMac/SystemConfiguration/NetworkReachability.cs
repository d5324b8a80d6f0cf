// Stand-in for macOS SystemConfiguration: reachability of an address from the host's network interfaces.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SystemConfiguration
{
	/// <summary>
	/// Whether an address can be reached with the current network configuration.
	/// </summary>
	public class NetworkReachability : IDisposable
	{
		readonly IPAddress address;

		public NetworkReachability(IPAddress ip)
		{
			if (ip == null)
				throw new ArgumentNullException("ip");
			address = ip;
		}

		/// <summary>
		/// The reachability flags: a loopback address is always reachable; any other address (IPAddress.Any
		/// meaning "the network") when a network interface other than loopback is up with an address of its
		/// family.
		/// </summary>
		public bool TryGetFlags(out NetworkReachabilityFlags flags)
		{
			flags = 0;
			if (IPAddress.IsLoopback(address))
			{
				flags = NetworkReachabilityFlags.Reachable;
				return true;
			}
			try
			{
				var family = address.AddressFamily;
				var up = NetworkInterface.GetAllNetworkInterfaces()
					.Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					.Any(nic => nic.GetIPProperties().UnicastAddresses.Any(unicast => unicast.Address.AddressFamily == family || family == AddressFamily.Unspecified));
				if (up)
					flags = NetworkReachabilityFlags.Reachable;
				return true;
			}
			catch (NetworkInformationException)
			{
				return false;
			}
		}

		/// <inheritdoc/>
		public void Dispose()
		{
		}
	}
}
