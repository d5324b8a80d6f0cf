using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The current repository of the current data source, and its repositories.
	/// </summary>
	public interface IRepositoryAccess
	{
		/// <summary>Gets the name of the current repository.</summary>
		string RepositoryName { get; }

		/// <summary>Gets the identifier of the current repository.</summary>
		Guid RepositoryId { get; }

		/// <summary>Gets whether the current repository can't be changed.</summary>
		bool IsReadOnly { get; }

		/// <summary>Gets the identifier of the data source of the current repository.</summary>
		Guid ParentId { get; }

		/// <summary>Gets the path of the current repository.</summary>
		string RepositoryPath { get; }

		/// <summary>Gets whether the user may work in a repository.</summary>
		bool CheckPermission(Guid id, Guid? parentId);

		/// <summary>Gets every repository.</summary>
		RepositoryEntity[] GetAllEntities();

		/// <summary>Gets whether a repository exists.</summary>
		bool ExistsEntity(Guid id);

		/// <summary>Stores a password under a name.</summary>
		bool StoreCredential(string name, string value, ISecurityFacade security);

		/// <summary>Saves a repository.</summary>
		SaveDataRowResult SaveEntity(RepositoryEntity entity);
	}
}
