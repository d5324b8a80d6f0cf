namespace Daldevel.RemoteDesktopManager.Business
{
	using System;

	/// <summary>
	/// State of an entry with its repository, comment and who set it.
	/// </summary>
	[Serializable]
	public class ConnectionStateInformationDetail : ConnectionStateInformation
	{
		/// <summary>Gets or sets the repository of the entry.</summary>
		public Guid RepositoryID { get; set; }

		/// <summary>Gets or sets the comment given with the state.</summary>
		public string Comment { get; set; }

		/// <summary>Gets or sets when the state was set.</summary>
		public DateTime CreationDate { get; set; }

		/// <summary>Gets or sets the user who set the state.</summary>
		public string CreationUsername { get; set; }

		/// <summary>Gets or sets the operating system user who set the state.</summary>
		public string CreationLoggedUserName { get; set; }
	}
}
