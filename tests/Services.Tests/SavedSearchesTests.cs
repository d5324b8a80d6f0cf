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
	/// Saved searches, kept in the options, exported, imported and run on the loaded entries.
	/// </summary>
	[Collection("Program")]
	public class SavedSearchesTests
	{
		private readonly ProgramFixture program;

		public SavedSearchesTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
		}

		private static SearchItemParameters WebSearch()
		{
			var parameters = new SearchItemParameters();
			parameters.Data.Add(new SearchItemData { SearchItemType = SearchItemType.Group, Value = "web" });
			return parameters;
		}

		[Fact]
		public void SavedSearchIsExportedImportedAndRunOnTheLoadedEntries()
		{
			var dataSource = new XmlConnectionDataSource { Name = "search", FileName = Path.Combine(program.Home, "search.xml") };
			Connection web = new Connection { Name = "web01", ConnectionType = ConnectionType.SSHShell, Host = "web01", Group = "Web" };
			dataSource.SaveConnection(web);
			dataSource.SaveConnection(new Connection { Name = "db01", ConnectionType = ConnectionType.SSHShell, Host = "db01", Group = "Databases" });
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);
			program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());
			ISearchProvider searches = new SearchAdapter();
			string file = Path.Combine(program.Home, "searches.xml");

			searches.Query(WebSearch(), "web servers", "all web servers");
			searches.ExecuteSearches(file, OptionManager.CurrentOption.SavedSearchItemParametersArray);
			OptionManager.CurrentOption.SavedSearchItemParametersList.Clear();
			Assert.False(searches.IsSearchActive("web servers"));
			searches.Cancel(file);

			Assert.True(searches.IsSearchActive("web servers"));
			SearchItemParameters saved = OptionManager.CurrentOption.SavedSearchItemParametersList.Single(s => s.Name == "web servers");
			Assert.Equal("all web servers", saved.Description);
			Assert.Equal(new[] { web.ID }, searches.FindConnections(saved).Select(c => c.ID).ToArray());
		}

		[Fact]
		public void SavedSearchWithoutCriteriaMatchesNothingAndAnUnknownNameIsNotUpdated()
		{
			ISearchProvider searches = new SearchAdapter();
			searches.Query(WebSearch(), "kept", null);

			Assert.Empty(searches.FindConnections(new SearchItemParameters()));
			Assert.Null(searches.MergeSearch(new SearchItemParameters { Name = "missing" }, WebSearch(), "renamed", null).Name);
			Assert.Equal("renamed", searches.MergeSearch(new SearchItemParameters { Name = "kept" }, WebSearch(), "renamed", "new").Name);
			Assert.True(searches.IsSearchActive("renamed"));
		}
	}
}
