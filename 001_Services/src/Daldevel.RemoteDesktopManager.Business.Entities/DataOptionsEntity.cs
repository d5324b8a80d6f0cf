namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// What the server is asked to send with the data source settings.
	/// </summary>
	[Serializable]
	public class DataOptionsEntity
	{
		/// <summary>Gets or sets the identifier of the entries cache the client has.</summary>
		public string ConnectionCacheID { get; set; }

		/// <summary>Gets or sets the version of the entries the client has.</summary>
		public byte[] Version { get; set; }

		/// <summary>Gets or sets the repository.</summary>
		public string RepositoryID { get; set; }
	}
}
