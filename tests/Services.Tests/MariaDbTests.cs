using System;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using MySql.Data.MySqlClient;
using Xunit;
using Xunit.Abstractions;

namespace Services.Tests
{
	/// <summary>
	/// The MariaDB data source and its database features, against the server named by RDM_TEST_MYSQL.
	/// </summary>
	[Collection("Program")]
	public class MariaDbTests
	{
		private readonly ProgramFixture program;
		private readonly ITestOutputHelper output;

		public MariaDbTests(ProgramFixture program, ITestOutputHelper output)
		{
			this.program = program;
			this.output = output;
		}

		private static MySqlConnectionStringBuilder Server()
		{
			return MariaDbServer.Get()?.Settings;
		}

		private static MariaDBConnectionDataSource NewDataSource()
		{
			var server = Server();
			if (server == null) return null;
			return new MariaDBConnectionDataSource
			{
				Name = "MariaDB",
				Host = server.Server,
				Port = (int)server.Port,
				User = server.UserID,
				Password = server.Password,
				Database = "rdmtest_" + Guid.NewGuid().ToString("N").Substring(0, 12)
			};
		}

		[Fact]
		public void CreatesTheDatabaseAndConnectsToIt()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;

			MySqlSchemaExporter.CreateDatabase(dataSource.Database, Server().ConnectionString);

			Assert.True(MySqlSchemaExporter.DatabaseExists(dataSource.Database, Server().ConnectionString));
			Assert.Equal(string.Empty, MySqlSchemaExporter.TestConnection(dataSource.ConnectionString));
			Assert.Equal(string.Empty, MySQLConnectionDataSource.ReadVersion(dataSource.ConnectionString));
		}

		[Fact]
		public void WrongPasswordIsReported()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;
			MySqlSchemaExporter.CreateDatabase(dataSource.Database, Server().ConnectionString);
			dataSource.Password = "not-the-password";

			Assert.Contains("Access denied", MySqlSchemaExporter.TestConnection(dataSource.ConnectionString));
		}

		[Fact]
		public void MissingDatabaseIsReported()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;

			Assert.False(MySqlSchemaExporter.DatabaseExists(dataSource.Database, Server().ConnectionString));
			Assert.Contains("Unknown database", MySqlSchemaExporter.TestConnection(dataSource.ConnectionString));
		}

		[Fact]
		public void ExportsTheSchema()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;
			MySqlSchemaExporter.CreateDatabase(dataSource.Database, Server().ConnectionString);
			MySqlSchemaExporter.ExecuteNonQuery2("CREATE TABLE tbl_version (Name varchar(500), Value varchar(500))", dataSource.ConnectionString);

			string schema = MySqlSchemaExporter.ExportSchemaXml(dataSource.ConnectionString);

			Assert.Contains("<DaldevelDatabaseSchema", schema);
			Assert.Contains("tbl_version", schema);
		}

		[Fact]
		public void Explore()
		{
			program.Run("/bogus");
			var ds = NewDataSource();
			if (ds == null) return;
			var server = Server();
			MySqlSchemaExporter.CreateDatabase(ds.Database, server.ConnectionString);
			output.WriteLine("test: " + MySqlSchemaExporter.TestConnection(ds.ConnectionString));
			output.WriteLine("version: " + ds.DatabaseVersion);
			try { output.WriteLine("upgrade: " + ds.UpgradeDatabase(true)); } catch (Exception ex) { output.WriteLine(ex.ToString()); }
			output.WriteLine("version: " + ds.DatabaseVersion);
			var entry = new Connection { Name = "server01", ConnectionType = ConnectionType.SSHShell, Host = "server01" };
			try { output.WriteLine("save: " + ds.SaveConnection(entry)); } catch (Exception ex) { output.WriteLine(ex.ToString()); }
			try { output.WriteLine("load: " + ds.GetConnections().Length); } catch (Exception ex) { output.WriteLine(ex.ToString()); }
			try { output.WriteLine("schema: " + MySqlSchemaExporter.ExportSchemaXml(ds.ConnectionString)); } catch (Exception ex) { output.WriteLine(ex.ToString()); }
		}
	}
}
