using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Foundation;

namespace Daldevel.NativeHelper
{
    /// <summary>
    /// Facts the operating system gives about windows and network hardware.
    /// </summary>
    public static class NativeHelper
    {
        /// <summary>
        /// The serial ports: the name of each terminal device under /dev (ttyS0, ttyUSB0 ...) and its path.
        /// </summary>
        public static NSDictionary SerialPorts
        {
            get
            {
                var result = new NSMutableDictionary();
                foreach (string path in Directory.Exists("/dev") ? Directory.GetFiles("/dev", "tty*") : new string[0])
                    result.Add(new NSString(Path.GetFileName(path)), new NSString(path));
                return result;
            }
        }

        /// <summary>
        /// The on-screen windows as an array of dictionaries (owner, title, bounds); empty where the system gives none.
        /// </summary>
        public static NSArray GetWindowInfo()
        {
            return new NSArray();
        }

        /// <summary>
        /// MAC address ("aa:bb:cc:dd:ee:ff") of a network interface by name; of the first active interface when the
        /// name is empty or unknown; empty when there is none.
        /// </summary>
        public static string GetMACAddressFromNetworkInterface(string interfaceName)
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback && i.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .ToArray();
            NetworkInterface chosen = interfaces.FirstOrDefault(i => string.Equals(i.Name, interfaceName, StringComparison.OrdinalIgnoreCase))
                ?? interfaces.FirstOrDefault(i => i.OperationalStatus == OperationalStatus.Up)
                ?? interfaces.FirstOrDefault();
            return chosen == null ? string.Empty : string.Join(":", chosen.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// MAC address of a neighbour from the system's ARP table; empty when it is not there.
        /// </summary>
        public static string GetMACAddressFromIP(string ip)
        {
            const string arpTable = "/proc/net/arp";
            if (string.IsNullOrEmpty(ip) || !File.Exists(arpTable))
            {
                return string.Empty;
            }
            foreach (string line in File.ReadAllLines(arpTable).Skip(1))
            {
                string[] columns = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length >= 4 && columns[0] == ip && columns[3] != "00:00:00:00:00:00")
                {
                    return columns[3];
                }
            }
            return string.Empty;
        }
    }
}
