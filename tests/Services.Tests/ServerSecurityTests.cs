using App;
using Daldevel.RemoteDesktopManager;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// A server's user administration over its SQL Server data source. Its user jobs run on SQL Server, which
	/// is not here; the data source's users reach it for the kinds of accounts they may log on with.
	/// </summary>
	[Collection("Program")]
	public class ServerSecurityTests
	{
		private readonly ProgramFixture program;

		public ServerSecurityTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void DataSourceUsersLogOnWithTheAccountsTheServerAllows()
		{
			program.Run("/bogus");
			var configuration = new Configuration { AuthenticationWithDomain = true, AuthenticationWithDatabase = true };

			using (var facade = new SecurityDataSourceFacade(configuration))
			{
				Assert.Equal(new[] { ServerUserType.Domain, ServerUserType.DatabaseOnly }, facade.DataSource.Security.GetServerUserTypes());
			}
		}

		private sealed class Configuration : IServerConfiguration
		{
			public string ConnectionString => "Data Source=127.0.0.1;Initial Catalog=rdms";
			public bool IsSqlAzure => false;
			public string PhysicalPath => null;
			public string WebConfigDirectory => null;
			public string WebUrl => null;
			public string ServerUrl => null;
			public string Version => null;
			public bool IsLicenseActive => false;
			public int MaxUserCount => -1;
			public bool AllowLoginEmail => false;
			public bool AuthenticationWithDomain { get; set; }
			public bool AuthenticationWithMembership => false;
			public bool AuthenticationWithLocalMachine => false;
			public bool AuthenticationWithDatabase { get; set; }
			public bool AuthenticationWithAzureAD => false;
			public ServerSecurityProviderConfiguration ServerSecurityProviderConfiguration => null;
			public bool EmailEnabled => false;
			public string EmailHost => null;
			public int EmailPort => 25;
			public bool EmailEnableSSL => false;
			public string EmailUserName => null;
			public string EmailPassword => null;
			public string EmailSendAs => null;
		}
	}
}
