using System;
using System.Net;
using System.Net.Sockets;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
	/// <summary>
	/// Actions run on the machine of an entry through the <see cref="ConnectionActionRunner"/>.
	/// </summary>
	public static class ConnectionActions
	{
		/// <summary>
		/// Sends a Wake-on-LAN magic packet (six 0xFF bytes, then the MAC address sixteen times) as a UDP
		/// broadcast.
		/// </summary>
		public static object SendMagicPacket(Connection connection, SendMagicPacketParameters parameters)
		{
			if (parameters == null || parameters.MacAddress == null || parameters.MacAddress.Length != 6)
			{
				throw new ArgumentException("A magic packet needs a 6-byte MAC address.", "parameters");
			}
			byte[] packet = new byte[6 + 16 * 6];
			for (int i = 0; i < 6; i++)
			{
				packet[i] = 0xFF;
			}
			for (int i = 0; i < 16; i++)
			{
				Buffer.BlockCopy(parameters.MacAddress, 0, packet, 6 + i * 6, 6);
			}
			IPAddress address = parameters.BroadcastIPAddress ?? IPAddress.Broadcast;
			int port = parameters.Port > 0 ? parameters.Port : 9;
			using (UdpClient client = new UdpClient())
			{
				client.EnableBroadcast = true;
				client.Send(packet, packet.Length, new IPEndPoint(address, port));
			}
			return packet.Length;
		}
	}
}
