using System.Net;

namespace Daldevel.Utils
{
    /// <summary>
    /// What a Wake-on-LAN magic packet is sent to.
    /// </summary>
    public class SendMagicPacketParameters
    {
        /// <summary>The 6 bytes of the MAC address to wake.</summary>
        public byte[] MacAddress { get; set; }

        /// <summary>Broadcast address the packet goes to.</summary>
        public IPAddress BroadcastIPAddress { get; set; }

        /// <summary>UDP port (usually 7 or 9).</summary>
        public int Port { get; set; }
    }
}
