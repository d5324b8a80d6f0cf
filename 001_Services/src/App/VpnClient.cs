using System;
using System.Collections.Generic;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Opens and closes the VPNs of one VPN application by running its command-line client.
	/// </summary>
	public class VpnClient
	{
		private readonly Func<Connection, ProcessStartInfo> connect;
		private readonly Func<string, Connection, ProcessStartInfo> disconnect;
		private readonly Dictionary<string, Process> running = new Dictionary<string, Process>(StringComparer.OrdinalIgnoreCase);
		private static readonly List<VpnClient> clients = new List<VpnClient>();

		/// <summary>
		/// Initializes a client.
		/// </summary>
		/// <param name="application">The VPN application.</param>
		/// <param name="applicationSubType">Its sub type.</param>
		/// <param name="connect">Builds the command that opens the VPN of an entry.</param>
		/// <param name="disconnect">Builds the command that closes a VPN (null when closing ends the client's process).</param>
		public VpnClient(VPNApplication application, string applicationSubType, Func<Connection, ProcessStartInfo> connect, Func<string, Connection, ProcessStartInfo> disconnect)
		{
			Application = application;
			ApplicationSubType = applicationSubType ?? string.Empty;
			this.connect = connect;
			this.disconnect = disconnect;
			lock (clients)
			{
				clients.Add(this);
			}
		}

		/// <summary>Gets the VPN application.</summary>
		public VPNApplication Application { get; private set; }

		/// <summary>Gets the sub type of the VPN application.</summary>
		public string ApplicationSubType { get; private set; }

		/// <summary>
		/// Opens the VPN of an entry; returns null when the client could not be started.
		/// </summary>
		public virtual OpenResult2 Open(Connection connection)
		{
			if (connection == null || connection.VPN == null)
			{
				return null;
			}
			string name = connection.VPN.VPNName;
			if (string.IsNullOrEmpty(name) && connect != null)
			{
				Logger.Log(string.Format("The VPN of {0} names no server or profile.", connection.Name));
				return new OpenResult2(Application, ApplicationSubType, name, connection, false);
			}
			lock (running)
			{
				Process existing;
				if (!string.IsNullOrEmpty(name) && running.TryGetValue(name, out existing) && !HasExited(existing))
				{
					return new OpenResult2(Application, ApplicationSubType, name, connection, true) { Ready = true, Process = existing };
				}
			}
			ProcessStartInfo startInfo = connect(connection);
			Process process = ClientLauncher.Launch(startInfo);
			if (process == null)
			{
				return new OpenResult2(Application, ApplicationSubType, name, connection, false);
			}
			if (!string.IsNullOrEmpty(name))
			{
				lock (running)
				{
					running[name] = process;
				}
			}
			return new OpenResult2(Application, ApplicationSubType, name, connection, true) { Process = process };
		}

		/// <summary>
		/// Closes a VPN: runs the client's disconnect command, else ends the client's process.
		/// </summary>
		public virtual bool DisconnectVPN(string vpnName, Connection connection)
		{
			if (disconnect != null)
			{
				Process process = ClientLauncher.Launch(disconnect(vpnName, connection));
				if (process == null)
				{
					return false;
				}
				process.WaitForExit(30000);
				Forget(vpnName);
				return true;
			}
			Process client;
			lock (running)
			{
				if (string.IsNullOrEmpty(vpnName) || !running.TryGetValue(vpnName, out client))
				{
					return false;
				}
			}
			try
			{
				if (!HasExited(client))
				{
					client.Kill();
				}
			}
			catch (InvalidOperationException)
			{
			}
			Forget(vpnName);
			return true;
		}

		/// <summary>Gets whether the VPN of a name was opened by this client and still runs.</summary>
		internal bool IsRunning(string vpnName)
		{
			lock (running)
			{
				Process process;
				return !string.IsNullOrEmpty(vpnName) && running.TryGetValue(vpnName, out process) && !HasExited(process);
			}
		}

		/// <summary>Gets whether a VPN was opened by a client of its application and still runs.</summary>
		internal static bool IsRunning(VPNConnection vpn)
		{
			lock (clients)
			{
				return clients.Exists(c => c.Application == vpn.Application && c.ApplicationSubType == (vpn.ApplicationSubType ?? string.Empty) && c.IsRunning(vpn.VPNName));
			}
		}

		private void Forget(string vpnName)
		{
			if (string.IsNullOrEmpty(vpnName))
			{
				return;
			}
			lock (running)
			{
				running.Remove(vpnName);
			}
		}

		private static bool HasExited(Process process)
		{
			try
			{
				return process.HasExited;
			}
			catch (InvalidOperationException)
			{
				return true;
			}
		}
	}
}
