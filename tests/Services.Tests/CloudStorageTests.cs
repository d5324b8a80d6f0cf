using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using App;
using Daldevel.GoogleDriveServer;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Files and entries kept in cloud storage: Azure Blob (Azurite, named by RDM_TEST_AZURITE), Amazon S3
	/// (a local S3 server and its bucket, named by RDM_TEST_S3) and Google Drive (the stand-in Drive server).
	/// </summary>
	[Collection("Program")]
	public class CloudStorageTests
	{
		private const string AzuriteKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

		private readonly ProgramFixture program;

		public CloudStorageTests(ProgramFixture program)
		{
			this.program = program;
		}

		/// <summary>Runs an action; returns what it wrote to the log (standard error).</summary>
		private static string Errors(Action action)
		{
			TextWriter previous = Console.Error;
			var errors = new StringWriter();
			Console.SetError(errors);
			try { action(); }
			finally { Console.SetError(previous); }
			return errors.ToString();
		}

		private static Connection NewEntry(string name)
		{
			return new Connection { Name = name, ConnectionType = ConnectionType.SSHShell, Host = name };
		}

		private static S3ConnectionDataSource NewS3DataSource(string accessKeyId)
		{
			string server = Environment.GetEnvironmentVariable("RDM_TEST_S3");
			if (string.IsNullOrEmpty(server)) return null;
			var address = new Uri(server);
			return new S3ConnectionDataSource
			{
				Name = "S3",
				S3Provider = S3ProviderType.S3Compliant,
				ServiceURL = address.GetLeftPart(UriPartial.Authority),
				BucketName = address.AbsolutePath.Trim('/'),
				KeyName = Guid.NewGuid().ToString("N") + ".json",
				AccessKeyId = accessKeyId,
				SecretAccessKey = "S3RVER"
			};
		}

		/// <summary>Starts a Drive server that knows the refresh token "drive-token" and points the Drive client at it.</summary>
		private GoogleDriveServer StartDrive()
		{
			var server = new GoogleDriveServer(Path.Combine(program.Home, "drive-" + Guid.NewGuid().ToString("N")), "drive-token");
			GoogleDriveClient.ApiBaseAddress = server.Address;
			return server;
		}

		private static GoogleDriveConnectionDataSource NewDriveDataSource(string fileName, string refreshToken)
		{
			return new GoogleDriveConnectionDataSource { Name = "Drive", Filename = fileName, GoogleDriveConnection = { RefreshToken = refreshToken } };
		}

		[Fact]
		public void BlobsAreStoredListedReadBackAndDeletedWithTheAccountKey()
		{
			string azurite = Environment.GetEnvironmentVariable("RDM_TEST_AZURITE");
			if (string.IsNullOrEmpty(azurite)) return;
			var server = new Uri(azurite);
			string account = server.AbsolutePath.Trim('/'), container = "rdm" + Guid.NewGuid().ToString("N");
			program.Run("/bogus");
			IWebProxy previous = WebRequest.DefaultWebProxy;
			var proxy = OptionManager.CurrentOption.DefaultProxy;
			proxy.ProxySettingType = ProxySettingType.Custom;
			proxy.Address = server.Host;
			proxy.Port = server.Port;
			OptionManager.SaveOptions(false);
			OptionManager.ApplyRuntimeSettings();
			try
			{
				var creds = new BlobStorageHelper.StorageAccountSettings(account, AzuriteKey, false, false);
				Assert.True(BlobStorageHelper.TestConnection(creds));
				string file = Path.Combine(program.Home, "a.txt");
				File.WriteAllText(file, "first");
				Assert.True(BlobStorageHelper.UploadFile(creds, container, file, "a.txt"));
				Assert.True(BlobStorageHelper.UploadBytes(creds, container, "b.txt", Encoding.UTF8.GetBytes("second")));
				Assert.True(BlobStorageHelper.UploadStream(creds, container, "docs/c.txt", new MemoryStream(Encoding.UTF8.GetBytes("third"))));
				Assert.True(BlobStorageHelper.CreateDirectory(creds, container, "empty"));

				var again = new BlobStorageHelper.StorageAccountSettings(account, AzuriteKey, false, false);
				Assert.Equal(new[] { "a.txt", "b.txt" }, BlobStorageHelper.ListBlockBlobs(again, container).Select(b => b.Name));
				Assert.Equal(new[] { "docs/", "empty/" }, BlobStorageHelper.ListDirectories(again, container).Select(d => d.Prefix));
				Assert.Equal("third", Encoding.UTF8.GetString(BlobStorageHelper.DownloadBlobBytes(again, container, "docs/c.txt")));
				Assert.True(BlobStorageHelper.DeleteBlob(again, container, "a.txt"));
				Assert.Null(BlobStorageHelper.DownloadBlobBytes(again, container, "a.txt"));
				Assert.Null(BlobStorageHelper.DownloadBlobBytes(again, "missing" + container, "b.txt"));
				Assert.False(BlobStorageHelper.TestConnection(new BlobStorageHelper.StorageAccountSettings(account, Convert.ToBase64String(new byte[64]), false, false)));
				Assert.True(BlobStorageHelper.DeleteContainer(again, container));
			}
			finally
			{
				OptionManager.CurrentOption.DefaultProxy.ProxySettingType = ProxySettingType.NoProxy;
				OptionManager.SaveOptions(false);
				WebRequest.DefaultWebProxy = previous;
			}
		}

		[Fact]
		public void ConsoleCommandLoadsTheEntriesSavedInAnS3Bucket()
		{
			var dataSource = NewS3DataSource("S3RVER");
			if (dataSource == null) return;
			Connection first = NewEntry("s3-01"), second = NewEntry("s3-02"), third = NewEntry("s3-03");
			foreach (var entry in new[] { first, second, third, NewEntry("s3-gone") })
				dataSource.SaveConnection(entry);
			dataSource.DeleteConnection(dataSource.LoadConnections().Single(c => c.Name == "s3-gone"));
			program.Run("/bogus");
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());

			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.Equal(new[] { "s3-01", "s3-02", "s3-03" }, ConnectionService2.AllConnections2.Select(c => c.Name).OrderBy(n => n));
			Assert.Equal(0, exitCode);
		}

		[Fact]
		public void S3ReportsWrongCredentialsAMissingBucketAndAMissingFile()
		{
			var wrong = NewS3DataSource("NOT-A-KEY");
			if (wrong == null) return;
			var noBucket = NewS3DataSource("S3RVER");
			noBucket.BucketName = "missing-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var noFile = NewS3DataSource("S3RVER");

			Assert.Contains(Messages.PleaseCheckTheProvidedAWSCredentials, Errors(() => Assert.Empty(wrong.LoadConnections())));
			Assert.Contains(Messages.S3BucketNotFound, Errors(() => Assert.Empty(noBucket.LoadConnections())));
			Assert.Empty(noFile.LoadConnections());
		}

		[Fact]
		public void ConsoleCommandLoadsTheEntriesSavedOnGoogleDrive()
		{
			using (StartDrive())
			{
				var dataSource = NewDriveDataSource("RDM/entries.json", "drive-token");
				Assert.True(dataSource.Connect());
				Connection first = NewEntry("drive-01"), second = NewEntry("drive-02"), third = NewEntry("drive-03"), gone = NewEntry("drive-gone");
				foreach (var entry in new[] { first, second, third, gone })
					Assert.True(dataSource.SaveConnection(entry));
				Assert.True(dataSource.DeleteConnection(gone));
				program.Run("/bogus");
				OptionManager.CurrentOption.DataSourceList.Add(dataSource);
				OptionManager.SaveOptions(true);

				var (exitCode, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());

				Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
				Assert.Equal(new[] { "drive-01", "drive-02", "drive-03" }, ConnectionService2.AllConnections2.Select(c => c.Name).OrderBy(n => n));
				Assert.Equal(0, exitCode);
			}
		}

		[Fact]
		public void GoogleDriveRefusesAWrongTokenAndFindsNoEntriesInAMissingFile()
		{
			using (StartDrive())
			{
				var dataSource = NewDriveDataSource("RDM/missing.json", "not-the-token");
				Assert.False(dataSource.Connect());
				dataSource.GoogleDriveConnection.RefreshToken = "drive-token";

				Assert.True(dataSource.Connect());
				Assert.Empty(dataSource.LoadConnections());
				dataSource.Filename = null;
				Assert.Throws<DataSourceException>(() => dataSource.LoadConnections());
			}
		}
	}
}
