using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// Which data source and repository the program works in: the current repository, the repositories the
	/// user can see, the file that lists the data sources, and whether the program stays offline.
	/// </summary>
	public static class ConnectionIdentity
	{
		#region Fields

		/// <summary>The empty identifier, stored for "no repository".</summary>
		public static readonly Guid EmptyGuid = Guid.Empty;

		/// <summary>The identifier of the shared templates' repository.</summary>
		public static readonly Guid Shared = new Guid("00000000-0000-0000-0000-000000000001");

		private static RepositoryEntity[] repositories;
		private static RepositoryEntity currentRepository;
		private static Guid? currentDataSourceId;

		#endregion

		#region Properties

		/// <summary>Gets the file that lists the data sources of this user.</summary>
		public static string DataSourcesFileName
		{
			get
			{
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Daldevel", "RemoteDesktopManager");
				return Path.Combine(folder, "DataSources.xml");
			}
		}

		/// <summary>Gets or sets whether the program stays offline after an error rather than asking.</summary>
		public static bool KeepOfflineMode { get; set; }

		/// <summary>Gets the repositories the user can see.</summary>
		public static RepositoryEntity[] Repositories
		{
			get
			{
				if (repositories == null)
				{
					repositories = CurrentUser2.Repositories ?? new RepositoryEntity[0];
				}
				return repositories;
			}
		}

		/// <summary>Gets the identifier of the current repository (empty for the default one).</summary>
		public static string RepositoryID
		{
			get { return currentRepository == null ? string.Empty : currentRepository.ID.ToString(); }
		}

		/// <summary>Gets the name of the current repository (empty for the default one).</summary>
		public static string RepositoryName
		{
			get { return currentRepository == null ? string.Empty : currentRepository.Name ?? string.Empty; }
		}

		/// <summary>Gets the identifier of the current repository (empty for the default one).</summary>
		public static Guid RepositoryId
		{
			get { return currentRepository == null ? Guid.Empty : currentRepository.ID; }
		}

		/// <summary>Gets the identifier of the data source the current repository belongs to.</summary>
		public static Guid ParentId
		{
			get
			{
				if (currentDataSourceId.HasValue)
				{
					return currentDataSourceId.Value;
				}
				var dataSource = ConnectionService2.CurrentDataSource;
				return dataSource == null ? Guid.Empty : dataSource.ID;
			}
		}

		/// <summary>Gets the path of the current repository: its data source's name, then its own name.</summary>
		public static string RepositoryPath
		{
			get
			{
				var dataSource = ConnectionService2.CurrentDataSource;
				string dataSourceName = dataSource == null ? string.Empty : dataSource.Name ?? string.Empty;
				return IsBlank(RepositoryName) ? dataSourceName : dataSourceName + "\\" + RepositoryName;
			}
		}

		/// <summary>Gets whether the current repository can't be changed (its data source is read-only).</summary>
		public static bool IsReadOnly
		{
			get
			{
				var dataSource = ConnectionService2.CurrentDataSource;
				return dataSource == null || dataSource.IsReadOnly;
			}
		}

		#endregion

		#region Methods

		/// <summary>Gets whether a text is empty or only blanks.</summary>
		public static bool IsBlank(string value)
		{
			return string.IsNullOrEmpty(value) || value.Trim().Length == 0;
		}

		/// <summary>Reloads the repositories the user can see.</summary>
		public static void RefreshRepositories(bool reloadUser)
		{
			if (reloadUser)
			{
				CurrentUser2.Refresh();
			}
			repositories = null;
		}

		/// <summary>Gets the name of a repository (empty when unknown).</summary>
		public static string GetRepositoryName(Guid repositoryId)
		{
			RepositoryEntity repository = Repositories.FirstOrDefault(r => r != null && r.ID == repositoryId);
			return repository == null ? string.Empty : repository.Name ?? string.Empty;
		}

		/// <summary>Gets whether the user can see a repository, by name (the default repository always).</summary>
		public static bool IsRepositoryAccessible(string repositoryName)
		{
			if (IsBlank(repositoryName))
			{
				return true;
			}
			return Repositories.Any(r => r != null && string.Equals(r.Name, repositoryName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Gets whether a repository with this identifier is among repositories.</summary>
		public static bool RepositoryExists(string repositoryId, RepositoryEntity[] list)
		{
			Guid id;
			if (list == null || !Guid.TryParse(repositoryId, out id))
			{
				return false;
			}
			return list.Any(r => r != null && r.ID == id);
		}

		/// <summary>Gets whether another repository (not the one with this identifier) has this name.</summary>
		public static bool RepositoryNameExists(string name, string repositoryId, RepositoryEntity[] list)
		{
			if (list == null || IsBlank(name))
			{
				return false;
			}
			return list.Any(r => r != null && string.Equals(r.Name, name.Trim(), StringComparison.OrdinalIgnoreCase) && !string.Equals(r.ID.ToString(), repositoryId, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Makes a repository the current one (null for the default one).</summary>
		public static void SetRepository(RepositoryEntity repository)
		{
			currentRepository = repository;
		}

		/// <summary>Makes a data source the current one; its repositories are read again.</summary>
		public static void SetCurrent(Guid dataSourceId)
		{
			currentDataSourceId = dataSourceId;
			currentRepository = null;
			repositories = null;
		}

		/// <summary>Gets whether a data source of a data sources file is the current one.</summary>
		public static bool IsCurrentDataSource(string dataSourceId, string dataSourcesFileName)
		{
			if (!string.Equals(dataSourcesFileName, DataSourcesFileName, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			Guid id;
			if (!Guid.TryParse(dataSourceId, out id))
			{
				return false;
			}
			if (currentDataSourceId.HasValue)
			{
				return currentDataSourceId.Value == id;
			}
			return string.Equals(DataSourceManager.CurrentDataSourceId, dataSourceId, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Forgets the current data source, repository and repositories.</summary>
		public static void ResetState()
		{
			currentDataSourceId = null;
			currentRepository = null;
			repositories = null;
			KeepOfflineMode = false;
		}

		/// <summary>Gets whether the user may work in a repository (the default one always) of a data source (the current one when none is given).</summary>
		public static bool CheckPermission(Guid id, Guid? parentId)
		{
			if (parentId.HasValue && parentId.Value != ParentId)
			{
				return false;
			}
			return id == EmptyGuid || Repositories.Any(r => r != null && r.ID == id);
		}

		/// <summary>Gets every repository of the current data source.</summary>
		public static RepositoryEntity[] GetAllEntities()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			var all = dataSource == null || dataSource.Security == null ? null : dataSource.Security.GetRepositories(true);
			return all ?? new RepositoryEntity[0];
		}

		/// <summary>Gets whether the current data source has a repository with this identifier.</summary>
		public static bool ExistsEntity(Guid id)
		{
			return RepositoryExists(id.ToString(), GetAllEntities());
		}

		/// <summary>Stores a password under a name as a credential entry of the current data source (updated when one has the name).</summary>
		public static bool StoreCredential(string name, string value, ISecurityFacade security)
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || dataSource.IsReadOnly || IsBlank(name))
			{
				return false;
			}

			var entry = dataSource.GetConnections().FirstOrDefault(c => c.ConnectionType == ConnectionType.Credential && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
				?? new Connection { Name = name, ConnectionType = ConnectionType.Credential };
			entry.Credentials.Password = value;
			return dataSource.SaveConnections(new[] { entry });
		}

		/// <summary>Saves a repository of the current data source.</summary>
		public static SaveDataRowResult SaveEntity(RepositoryEntity entity)
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || dataSource.Security == null || entity == null)
			{
				return SaveDataRowResult.Error;
			}
			var result = dataSource.Security.SaveRepository(entity);
			RefreshRepositories(false);
			return result;
		}

		#endregion
	}
}
