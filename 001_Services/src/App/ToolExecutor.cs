using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Runs a session tool against the host of an entry.
	/// </summary>
	public abstract class ToolExecutor
	{
		/// <summary>
		/// Runs the tool against the new entry's host (the old entry's when the new one has none).
		/// </summary>
		public ToolExecuteResult Execute(Connection oldConnection, Connection newConnection)
		{
			Connection target = newConnection;
			if (target == null || string.IsNullOrEmpty(target.Host))
			{
				target = oldConnection;
			}
			if (target == null || string.IsNullOrEmpty(target.Host))
			{
				return new ToolExecuteResult(false, "No host to run the tool against.");
			}
			try
			{
				return Run(target);
			}
			catch (Exception ex)
			{
				return new ToolExecuteResult(false, ex.Message);
			}
		}

		/// <summary>Runs the tool against an entry's host.</summary>
		protected abstract ToolExecuteResult Run(Connection target);

		/// <summary>A tool that runs a program and returns what it printed.</summary>
		internal sealed class Command : ToolExecutor
		{
			private readonly string program;
			private readonly Func<Connection, string> arguments;

			public Command(string program, Func<Connection, string> arguments)
			{
				this.program = program;
				this.arguments = arguments;
			}

			protected override ToolExecuteResult Run(Connection target)
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(program, arguments(target))
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true
				};
				Process process = ClientLauncher.Launch(startInfo);
				if (process == null)
				{
					return new ToolExecuteResult(false, "Unable to start " + program + ".");
				}
				using (process)
				{
					Task<string> output = process.StandardOutput.ReadToEndAsync();
					Task<string> error = process.StandardError.ReadToEndAsync();
					if (!process.WaitForExit(120000))
					{
						process.Kill();
						return new ToolExecuteResult(false, output.Result + "The tool did not finish in time.");
					}
					return new ToolExecuteResult(process.ExitCode == 0, output.Result + error.Result);
				}
			}
		}

		/// <summary>A tool that pings a host.</summary>
		internal sealed class PingHost : ToolExecutor
		{
			private readonly int count;

			public PingHost(int count)
			{
				this.count = count;
			}

			protected override ToolExecuteResult Run(Connection target)
			{
				StringBuilder output = new StringBuilder();
				int replies = 0;
				using (Ping ping = new Ping())
				{
					for (int i = 0; i < count; i++)
					{
						PingReply reply = ping.Send(target.Host, 2000);
						if (reply != null && reply.Status == IPStatus.Success)
						{
							replies++;
							output.AppendLine(string.Format("Reply from {0}: time={1}ms", reply.Address, reply.RoundtripTime));
						}
						else
						{
							output.AppendLine("Request timed out.");
						}
					}
				}
				output.AppendLine(string.Format("{0} sent, {1} received.", count, replies));
				return new ToolExecuteResult(replies > 0, output.ToString());
			}
		}

		/// <summary>A tool that tries TCP ports of a host.</summary>
		internal sealed class PortScan : ToolExecutor
		{
			private readonly int[] ports;

			public PortScan(int[] ports)
			{
				this.ports = ports;
			}

			protected override ToolExecuteResult Run(Connection target)
			{
				StringBuilder output = new StringBuilder();
				bool anyOpen = false;
				foreach (int port in ports)
				{
					bool open = IsOpen(target.Host, port, 1000);
					anyOpen |= open;
					output.AppendLine(string.Format("{0}/tcp {1}", port, open ? "open" : "closed"));
				}
				return new ToolExecuteResult(anyOpen, output.ToString());
			}

			internal static bool IsOpen(string host, int port, int timeout)
			{
				using (TcpClient client = new TcpClient())
				{
					try
					{
						Task connect = client.ConnectAsync(host, port);
						return connect.Wait(timeout) && client.Connected;
					}
					catch (AggregateException)
					{
						return false;
					}
					catch (SocketException)
					{
						return false;
					}
				}
			}
		}

		/// <summary>A tool that finds the answering machines of a host's /24 network.</summary>
		internal sealed class IpScan : ToolExecutor
		{
			protected override ToolExecuteResult Run(Connection target)
			{
				IPAddress address;
				if (!IPAddress.TryParse(target.Host, out address))
				{
					IPAddress[] addresses = Dns.GetHostAddresses(target.Host);
					address = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork);
				}
				if (address == null || address.AddressFamily != AddressFamily.InterNetwork)
				{
					return new ToolExecuteResult(false, "The host has no IPv4 address.");
				}
				byte[] bytes = address.GetAddressBytes();
				List<Task<PingReply>> pings = new List<Task<PingReply>>();
				List<Ping> pingers = new List<Ping>();
				for (int i = 1; i < 255; i++)
				{
					Ping ping = new Ping();
					pingers.Add(ping);
					pings.Add(ping.SendPingAsync(new IPAddress(new[] { bytes[0], bytes[1], bytes[2], (byte)i }), 1000));
				}
				StringBuilder output = new StringBuilder();
				int found = 0;
				foreach (Task<PingReply> task in pings)
				{
					try
					{
						if (task.Result.Status == IPStatus.Success)
						{
							found++;
							output.AppendLine(task.Result.Address.ToString());
						}
					}
					catch (AggregateException)
					{
					}
				}
				pingers.ForEach(p => p.Dispose());
				output.AppendLine(string.Format("{0} host(s) answered.", found));
				return new ToolExecuteResult(found > 0, output.ToString());
			}
		}
	}
}
