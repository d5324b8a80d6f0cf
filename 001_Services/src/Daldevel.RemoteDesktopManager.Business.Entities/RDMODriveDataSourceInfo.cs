namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A drive (file) data source of the online account.
	/// </summary>
	[Serializable]
	public class RDMODriveDataSourceInfo
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the file of the data source.</summary>
		public string FileName { get; set; }

		/// <summary>Gets or sets the date of the last change.</summary>
		public DateTime ModifiedDate { get; set; }
	}
}
