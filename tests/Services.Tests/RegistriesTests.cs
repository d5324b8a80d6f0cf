using System;
using System.IO;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Results;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The families of entry types registered at the start, the session tools' provider and the report registry.
	/// </summary>
	[Collection("Program")]
	public class RegistriesTests
	{
		private readonly ProgramFixture program;

		public RegistriesTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
		}

		[Fact]
		public void SessionToolsAreFoundThroughTheirProvider()
		{
			var tools = ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<SessionToolConnectionType, SessionToolConnectionTypeDescriptor>>();

			Assert.IsType<SessionToolProvider>(tools);
			Assert.Equal(ToolRegistry.AllTools.Length, tools.Handlers.Length);
			Assert.Equal("Ping (20 times)", ((ISessionTool)tools).GetToolConnection(SessionToolConnectionType.PingHost, "Continuous").Name);
		}

		[Fact]
		public void StartRegistersTheFamiliesOfEntryTypes()
		{
			var sessions = ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<ConnectionType, ConnectionHandler>>();

			Assert.IsType<GenericConnectionTypeAdapter>(sessions);
			Assert.NotEmpty(sessions.Handlers);
			Assert.Equal(ConnectionHandlerRegistry.Handlers, sessions.Handlers);
			Assert.IsType<CredentialResolverProxy>(ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<CredentialResolverConnectionType, CredentialItem>>());
		}

		[Fact]
		public void ReportIsWrittenWithItsStyleSheet()
		{
			var dataSource = new XmlConnectionDataSource { Name = "Report", FileName = Path.Combine(program.Home, Guid.NewGuid().ToString("N") + ".xml") };
			ConnectionService2.CurrentDataSource = dataSource;
			dataSource.SaveConnection(new Connection { Name = "rep01", ConnectionType = ConnectionType.RemoteDesktop, Url = "rep01.example.com" });
			IdentityInfo report = ReportRegistry.FindReport(ReportRegistry.AllReports[0].ReportID);
			string css = Path.Combine(program.Home, "report.css");
			File.WriteAllText(css, "body { color: #123456; }");
			OptionManager.CurrentOption.ReportsArray = new[] { new ViewerReport { ReportID = report.ReportID, CssFilename = css } };
			report.Folder = program.Home;

			Assert.True(report.InstallOrUpdate());

			string html = File.ReadAllText(report.FileName);
			Assert.Contains("<style>body { color: #123456; }</style>", html);
			Assert.Contains("<span class=\"Name\">rep01</span>", html);
			Assert.Null(ReportRegistry.FindReport(Guid.NewGuid()));
		}
	}
}
