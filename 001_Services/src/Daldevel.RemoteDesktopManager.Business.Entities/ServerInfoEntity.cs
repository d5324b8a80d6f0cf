namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// A value the server keeps for an item, by section and key.
	/// </summary>
	[Serializable]
	public class ServerInfoEntity
	{
		/// <summary>Gets or sets the item.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the section.</summary>
		public string Section { get; set; }

		/// <summary>Gets or sets the key.</summary>
		public string Key { get; set; }

		/// <summary>Gets or sets the value.</summary>
		public string Value { get; set; }
	}
}
