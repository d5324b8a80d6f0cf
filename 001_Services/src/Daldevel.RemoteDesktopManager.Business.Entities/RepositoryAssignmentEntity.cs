namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Whether a user or role may use a repository.
	/// </summary>
	[Serializable]
	public class RepositoryAssignmentEntity
	{
		/// <summary>Gets or sets the repository.</summary>
		public Guid RepositoryID { get; set; }

		/// <summary>Gets or sets the user or role.</summary>
		public Guid PrincipalID { get; set; }

		/// <summary>Gets or sets a value indicating whether the repository is assigned.</summary>
		public bool IsAssigned { get; set; }
	}
}
