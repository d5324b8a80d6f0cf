namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// An installer customized with the online service.
	/// </summary>
	[Serializable]
	public class RDMOCustomInstaller
	{
		/// <summary>Gets or sets the identifier.</summary>
		public string ID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>Gets or sets the version of the product.</summary>
		public string Version { get; set; }

		/// <summary>Gets or sets when it was made.</summary>
		public DateTime CreationDate { get; set; }

		/// <summary>Gets or sets a value indicating whether it installs the password vault manager.</summary>
		public bool IsPvm { get; set; }
	}
}
