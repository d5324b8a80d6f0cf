using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Converters and batch actions run through the batch-action registry on entries of an XML data source,
	/// and the tool registry.
	/// </summary>
	[Collection("Program")]
	public class BatchActionTests
	{
		private readonly ProgramFixture program;

		public BatchActionTests(ProgramFixture program)
		{
			this.program = program;
		}

		/// <summary>Makes an XML data source in a folder of its own holding <paramref name="entry"/>, and makes it the current one.</summary>
		private XmlConnectionDataSource UseDataSource(Connection entry)
		{
			program.Run("/bogus");
			string folder = Path.Combine(program.Home, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var dataSource = new XmlConnectionDataSource { Name = "Batch", FileName = Path.Combine(folder, "entries.xml") };
			Assert.NotNull(dataSource.SaveConnection(entry));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			ConnectionService2.CurrentDataSource = dataSource;
			return dataSource;
		}

		/// <summary>Reads <paramref name="entry"/> back from the file of <paramref name="dataSource"/>.</summary>
		private static Connection Saved(XmlConnectionDataSource dataSource, Connection entry)
		{
			var reader = new XmlConnectionDataSource { FileName = dataSource.FileName };
			return reader.GetConnections().Single(c => c.ID == entry.ID);
		}

		private static T Action<T>() where T : BatchActionBase
		{
			return BatchActionRegistry.BatchActions.OfType<T>().Single();
		}

		private static TerminalConnection Terminal()
		{
			return new TerminalConnection
			{
				Host = "server01",
				HostPort = 2222,
				Username = "admin",
				Password = "secret",
				Font = "Menlo",
				FontSize = 13,
				Encoding = TerminalEncoding.UTF8,
				PortForwards = new[] { new PortForward { Mode = PortForwardMode.Local, SourcePort = 8080, Destination = "web", DestinationPort = 80 } }
			};
		}

		[Fact]
		public void RegistryListsTheActionsAndSkipsAnEntryOfTheWrongType()
		{
			var entry = new Connection { Name = "web", ConnectionType = ConnectionType.WebBrowser, Host = "intranet" };
			var dataSource = UseDataSource(entry);

			Assert.Equal(8, BatchActionRegistry.BatchActions.Length);
			var result = BatchActionRegistry.ExecuteBatchAction(Action<ConvertSshToITermAction>(), entry, new BatchActionContext());

			Assert.Equal(BatchActionResultStatus.Failed, result.Status);
			Assert.Equal(Messages.BatchActionCouldNotBeExecuted, result.Message);
			Assert.Equal(entry.ID, result.ConnectionId);
			Assert.Equal(ConnectionType.WebBrowser, Saved(dataSource, entry).ConnectionType);
		}

		[Fact]
		public void SshEntryBecomesAnITermEntry()
		{
			var entry = new Connection { Name = "ssh", ConnectionType = ConnectionType.SSHShell, Host = "server01", HostPort = 2222, Terminal = Terminal() };
			var dataSource = UseDataSource(entry);

			var result = BatchActionRegistry.ExecuteBatchAction(Action<ConvertSshToITermAction>(), entry, new BatchActionContext());

			Assert.Equal(BatchActionResultStatus.Success, result.Status);
			Connection saved = Saved(dataSource, entry);
			Assert.Equal(ConnectionType.ITerm, saved.ConnectionType);
			Assert.Equal("admin", saved.ITerm.UserName);
			Assert.Equal("Menlo", saved.ITerm.FontName);
			Assert.Equal(new[] { "4L8080=80" }, saved.ITerm.PortForwardings);
			Assert.Equal("server01", saved.Host);
		}

		[Fact]
		public void SavedSshEntryWithoutPortForwardsBecomesAnITermEntry()
		{
			var entry = new Connection { Name = "ssh", ConnectionType = ConnectionType.SshShell, Host = "server01", HostPort = 2222 };
			var dataSource = UseDataSource(entry);

			var result = BatchActionRegistry.ExecuteBatchAction(Action<ConvertSshToITermAction>(), Saved(dataSource, entry), new BatchActionContext());

			Assert.Equal(BatchActionResultStatus.Success, result.Status);
			Assert.Equal(ConnectionType.ITerm, Saved(dataSource, entry).ConnectionType);
			Assert.Empty(Saved(dataSource, entry).ITerm.PortForwardings);
		}

		[Fact]
		public void TerminalEntryBecomesAPuttyEntryOfTheChosenProtocol()
		{
			var entry = new Connection { Name = "telnet", ConnectionType = ConnectionType.Telnet, Host = "server01", Terminal = Terminal() };
			var dataSource = UseDataSource(entry);
			var action = Action<ConvertTerminalToPuttyRebexAction>();
			BatchActionContext context;
			TextReader stdin = Console.In;
			Console.SetIn(new StringReader("2\n"));
			try
			{
				context = action.CreateContext(new[] { entry });
			}
			finally
			{
				Console.SetIn(stdin);
			}

			var result = BatchActionRegistry.ExecuteBatchAction(action, entry, context);

			Assert.Equal(BatchActionResultStatus.Ok, result.Status);
			Connection saved = Saved(dataSource, entry);
			Assert.Equal(ConnectionType.Putty, saved.ConnectionType);
			Assert.Equal(3, saved.SubMode);
			Assert.Equal("admin", saved.Putty.LoginName);
			Assert.Equal(2222, saved.Putty.Port);
			Assert.Equal(new[] { "8080:web:80" }, saved.Putty.PortFowardingArray);
			Assert.True(Action<ConvertPuttyRebexToTerminalAction2>().CanRun(saved, null));
		}

		[Fact]
		public void CancelledConversionLeavesTheEntry()
		{
			var entry = new Connection { Name = "telnet", ConnectionType = ConnectionType.Telnet, Host = "server01", Terminal = Terminal() };
			var dataSource = UseDataSource(entry);
			var action = Action<ConvertTerminalToPuttyRebexAction>();
			BatchActionContext context;
			TextReader stdin = Console.In;
			Console.SetIn(new StringReader(string.Empty));
			try
			{
				context = action.CreateContext(new Connection[0]);
			}
			finally
			{
				Console.SetIn(stdin);
			}

			var result = BatchActionRegistry.ExecuteBatchAction(action, entry, context);

			Assert.Null(context);
			Assert.Equal(BatchActionResultStatus.Pending, result.Status);
			Assert.Equal(ConnectionType.Telnet, Saved(dataSource, entry).ConnectionType);
		}

		[Fact]
		public void PuttyEntryBecomesATerminalEntryKeepingUtf8()
		{
			var putty = ConnectionConverters.ToPuttyConnection(Terminal());
			var entry = new Connection { Name = "putty", ConnectionType = ConnectionType.PuttyRebex, Host = "server01", Putty = putty };
			var dataSource = UseDataSource(entry);

			var result = BatchActionRegistry.ExecuteBatchAction(Action<ConvertPuttyRebexToTerminalAction2>(), entry,
				new DaldevelTerminalBatchContext { ConnectionType = BatchActionDaldevelTerminalConnectionType.SSH2 });

			Assert.Equal(BatchActionResultStatus.Success, result.Status);
			Connection saved = Saved(dataSource, entry);
			Assert.Equal(ConnectionType.ExternalAppSSH, saved.ConnectionType);
			Assert.True(Action<ConvertSshToITermAction>().CanRun(saved, null));
			Assert.Equal("admin", saved.Terminal.Username);
			Assert.Equal(2222, saved.Terminal.HostPort);
			Assert.Equal(TerminalEncoding.UTF8, saved.Terminal.Encoding);
			Assert.Equal(8080, saved.Terminal.PortForwards.Single().SourcePort);
		}

		[Fact]
		public void ITermEntryBecomesATerminalEntry()
		{
			var entry = new Connection { Name = "iterm", ConnectionType = ConnectionType.ITerm, Host = "server01", HostPort = 22 };
			entry.ITerm.UserName = "admin";
			entry.ITerm.FontName = "Monaco";
			entry.ITerm.PortForwardings = new[] { "4L8080=80" };
			var dataSource = UseDataSource(entry);

			var result = BatchActionRegistry.ExecuteBatchAction(Action<ConvertPuttyRebexToTerminalAction>(), entry,
				new DaldevelTerminalBatchContext { ConnectionType = BatchActionDaldevelTerminalConnectionType.Telnet });

			Assert.Equal(BatchActionResultStatus.Ok, result.Status);
			Connection saved = Saved(dataSource, entry);
			Assert.Equal(ConnectionType.Telnet, saved.ConnectionType);
			Assert.Equal("admin", saved.Terminal.Username);
			Assert.Equal("Monaco", saved.Terminal.Font);
			Assert.Equal(PortForwardMode.Local, saved.Terminal.PortForwards.Single().Mode);
			Assert.Equal(80, saved.Terminal.PortForwards.Single().DestinationPort);
		}

		[Fact]
		public void MacAddressOfTheLocalHostIsSaved()
		{
			string expected = NetworkInterface.GetAllNetworkInterfaces()
				.Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback && i.GetPhysicalAddress().GetAddressBytes().Length == 6)
				.OrderBy(i => i.OperationalStatus == OperationalStatus.Up ? 0 : 1)
				.Select(i => string.Join(":", i.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2"))))
				.FirstOrDefault();
			var entry = new Connection { Name = "local", ConnectionType = ConnectionType.RdpConnection, Host = "0.0.0.0" };
			var dataSource = UseDataSource(entry);

			var result = BatchActionRegistry.ExecuteBatchAction(Action<DetectMacAddressesAction>(), entry, new BatchActionContext());

			Assert.NotNull(expected);
			Assert.Equal(BatchActionResultStatus.Success, result.Status);
			Assert.Equal(expected, Saved(dataSource, entry).MetaInformation.MAC);
		}

		[Fact]
		public void HostWithoutMacAddressIsReported()
		{
			var entry = new Connection { Name = "loopback", ConnectionType = ConnectionType.RdpConnection, Host = "localhost" };
			var dataSource = UseDataSource(entry);

			var result = BatchActionRegistry.ExecuteBatchAction(Action<DetectMacAddressesAction>(), entry, new BatchActionContext());

			Assert.Equal(BatchActionResultStatus.Error, result.Status);
			Assert.Equal(Messages.MacAddressCouldNotBeDetected, result.Message);
			Assert.True(string.IsNullOrEmpty(Saved(dataSource, entry).MetaInformation.MAC));
		}

		[Fact]
		public void ToolRegistryFindsAndRunsATool()
		{
			var entry = new Connection { Name = "ping", ConnectionType = ConnectionType.ToolConnection, Host = "127.0.0.1" };
			entry.Tools.ConnectionType = SessionToolConnectionType.PingHost;
			entry.Tools.ConnectionSubType = "continuous";

			Assert.Equal(15, ToolRegistry.AllTools.Length);
			Assert.Equal("Ping (20 times)", ToolRegistry.FindTool(SessionToolConnectionType.PingHost, "Continuous").Name);
			entry.Tools.ConnectionSubType = string.Empty;
			ToolExecuteResult result = ToolRegistry.ExecuteTool(entry, entry);

			Assert.True(result.Success, result.Output);
			Assert.Contains("4 sent, 4 received.", result.Output);
		}

		[Fact]
		public void UnknownToolIsNotRun()
		{
			var entry = new Connection { Name = "tool", ConnectionType = ConnectionType.ToolConnection, Host = "127.0.0.1" };
			entry.Tools.ConnectionType = SessionToolConnectionType.PingHost;
			entry.Tools.ConnectionSubType = "nothing";

			Assert.False(ToolRegistry.HasTool(SessionToolConnectionType.PingHost, "nothing"));
			Assert.Null(ToolRegistry.ExecuteTool(entry, entry));
		}
	}
}
