using System;
using System.Collections.Generic;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Network Manager VPN VPN type.
	/// </summary>
	public sealed class VPNAddOnElementRasDialer : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementRasDialer()
			: base(VPNApplication.AddOn, "RasDial", "Network Manager VPN")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("nmcli", "connection", "up", "id", VpnName(c)), (name, c) => Command("nmcli", "connection", "down", "id", name));
		}

		/// <summary>Gets the VPN profiles Network Manager knows.</summary>
		public override VpnItem[] GetAllVpnItems()
		{
			List<VpnItem> items = new List<VpnItem>();
			ProcessStartInfo startInfo = Command("nmcli", "-t", "-f", "NAME,TYPE", "connection", "show");
			startInfo.RedirectStandardOutput = true;
			Process process = ClientLauncher.Launch(startInfo);
			if (process == null)
			{
				return items.ToArray();
			}
			using (process)
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit(10000);
				foreach (string line in output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = line.LastIndexOf(':');
					if (colon > 0 && line.Substring(colon + 1).Trim() == "vpn")
					{
						items.Add(new VpnItem(Application, ApplicationSubType, line.Substring(0, colon)));
					}
				}
			}
			return items.ToArray();
		}
	}
}
