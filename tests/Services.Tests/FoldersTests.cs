using System;
using System.IO;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The folder type provider, as the entry-type registry hands it out, over the entries of an XML data source.
	/// </summary>
	[Collection("Program")]
	public class FoldersTests
	{
		private readonly ProgramFixture program;

		public FoldersTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void FolderProviderFindsTheEntriesOfAFolderAndItsSubFolders()
		{
			program.Run("/bogus");
			string folder = Path.Combine(program.Home, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var dataSource = new XmlConnectionDataSource { Name = "Folders", FileName = Path.Combine(folder, "entries.xml") };
			dataSource.SaveConnection(new Connection { Name = "web", ConnectionType = ConnectionType.WebBrowser, Group = "Servers" });
			dataSource.SaveConnection(new Connection { Name = "ssh", ConnectionType = ConnectionType.SSHShell, Group = "Servers\\Linux" });
			dataSource.SaveConnection(new Connection { Name = "other", ConnectionType = ConnectionType.SSHShell, Group = "Desktops" });
			ConnectionService2.CurrentDataSource = dataSource;

			var provider = (GroupConnectionTypeProvider)ConnectionTypeRegistry.GetInstance(typeof(ConnectionTypeFactory<GroupConnectionType, GroupConnectionTypeDescriptor>));

			Assert.Equal(new[] { "web" }, provider.FindConnections("Servers", false).Select(c => c.Name).ToArray());
			Assert.Equal(new[] { "ssh", "web" }, provider.FindConnections("\\Servers\\", true).Select(c => c.Name).OrderBy(n => n).ToArray());
			Assert.Equal(new[] { "Servers", "Servers\\Linux" }, provider.GetGroupNames("Servers\\Linux"));
			Assert.False(provider.IsValidGroupName("Servers\\\\Linux"));
		}
	}
}
