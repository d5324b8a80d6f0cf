namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A template of customized installer.
	/// </summary>
	[Serializable]
	public class RDMOCustomInstallerTemplate
	{
		/// <summary>Gets or sets the identifier.</summary>
		public string ID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }
	}
}
