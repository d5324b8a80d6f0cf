using App;
using Daldevel.RemoteDesktopManager;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Database connection strings of entries (B2/B3): the server and database read and set through the
	/// connection strings facade, and the data providers and data sources it names.
	/// </summary>
	public class ConnectionStringTests
	{
		private readonly IConnectionStrings strings = new ConnectionStringFacade();

		[Fact]
		public void ServerOfAConnectionStringIsSetAndItsDatabaseKept()
		{
			string moved = strings.BuildConnectionString("Server=db01;Database=crm;User Id=sa", strings.ProviderKeys, "db02", ConnectionStringDataProviderType.DataProviderMSSQL);

			Assert.Equal("db02", ConnectionStringHelper.GetFirstConnectionStringValue(moved, strings.ProviderKeys));
			Assert.Equal("crm", ConnectionStringHelper.GetFirstConnectionStringValue(moved, strings.SourceKeys));
		}

		[Fact]
		public void AnAbsentKeyIsAddedUnderTheProvidersDefaultKey()
		{
			string odbc = strings.BuildConnectionString("Data Source=db01", strings.SourceKeys, "crm", ConnectionStringDataProviderType.DataProviderODBC);
			string created = strings.BuildConnectionString(string.Empty, strings.ProviderKeys, "db01", ConnectionStringDataProviderType.DataProviderMSSQL);

			Assert.Equal("crm", ConnectionStringHelper.GetFirstConnectionStringValue(odbc, new[] { "Initial Catalog" }));
			Assert.Equal("db01", ConnectionStringHelper.GetFirstConnectionStringValue(created, new[] { "Server" }));
			Assert.Equal(string.Empty, strings.BuildConnectionString("Server=db01", strings.SourceKeys, "crm", ConnectionStringDataProviderType.DataProviderCustom));
		}

		[Fact]
		public void ProvidersAndSourcesAreNamedAndParsedBack()
		{
			string oracle = strings.GetProviderName(ConnectionStringDataProviderType.DataProviderOracle);
			string access = strings.GetSourceName(ConnectionStringDataSourceType.DataSourceAccess);

			Assert.Contains(oracle, strings.ProviderNames);
			Assert.Equal(ConnectionStringDataProviderType.DataProviderOracle, strings.ParseProviderType(oracle));
			Assert.Equal(ConnectionStringDataSourceType.DataSourceAccess, strings.ParseSourceType(access));
			Assert.Equal(new[] { strings.GetProviderName(ConnectionStringDataProviderType.DataProviderOLEDB) }, strings.GetSourceNames(ConnectionStringDataSourceType.DataSourceAccess));
		}

		[Fact]
		public void AnUnknownProviderOrSourceFallsBack()
		{
			Assert.Equal(ConnectionStringDataProviderType.DataProviderMSSQL, strings.ParseProviderType("Unknown provider"));
			Assert.Equal(ConnectionStringDataSourceType.DataSourceMSSQL, strings.ParseSourceType("Unknown source"));
			Assert.Empty(strings.GetSourceNames(ConnectionStringDataSourceType.DataSourceCustom));
		}
	}
}
